using System;
using System.Collections;
using UnityEngine;

namespace SRDebugger.Internal
{
    /// <summary>
    /// A simple utility to capture screenshots and store them in memory.
    /// </summary>
    public class BugReportScreenshotUtil
    {
        public static byte[] ScreenshotData;

        /// <summary>
        /// Captures a screenshot and stores it in ScreenshotData, upon completion. 
        /// The resulting texture is destroyed.
        /// </summary>
        public static IEnumerator ScreenshotCaptureCo()
        {
            if (ScreenshotData != null)
            {
                UnityEngine.Debug.LogWarning("[SRDebugger] Warning, overriding existing screenshot data.");
            }

			// ReadPixels needs the finished frame, so this must run as a coroutine and wait for
			// end of frame.
			yield return new WaitForEndOfFrame();

			// RGB24 drops alpha. At 1920x1080 the raw buffer is 1920*1080*3 = 6,220,800 bytes
			// before PNG encoding.
			Texture2D tex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
			tex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
			tex.Apply();

			ScreenshotData = tex.EncodeToPNG();

			// Only the PNG bytes are kept; the texture is freed.
			UnityEngine.Object.Destroy(tex);
		}
    }
}
