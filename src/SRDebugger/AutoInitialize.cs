/*
 * When settings enable SRDebugger, Unity calls these two hooks on startup: the console service is
 * requested from SRServiceManager before the first scene loads, and SRDebug.Init runs once that
 * scene has loaded.
 */
using SRDebugger.Services;
using SRF.Service;
using UnityEngine;

namespace SRDebugger
{
    public static class AutoInitialize
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        public static void OnLoadBeforeScene()
        {
            if (Settings.Instance.IsEnabled)
            {
                SRServiceManager.GetService<IConsoleService>();
            }
        }

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        public static void OnLoad()
        {
            if (Settings.Instance.IsEnabled)
            {
                SRDebug.Init();
            }
        }
    }
}
