/*
 * Keeps the horizontal field of view of a reference resolution on any screen by recomputing the
 * vertical FOV once at start.
 */
using UnityEngine;


public class CameraFovAdjuster : MonoBehaviour
{
	[SerializeField] private Camera thisCamera;

	private float hFovRads;

	[SerializeField] private float defaultFov = 60f;//Vertical FOV
	[SerializeField] private float minFov = 60f;
	[SerializeField] private int defaultWidth = 1080;
	[SerializeField] private int defaultHeight = 1920;

	void Start()
	{
		var referenceAspect = (float)defaultWidth / defaultHeight;

		var vFovRads = defaultFov * Mathf.Deg2Rad;

		// A 60 degree vertical FOV at 1080x1920 gives a horizontal FOV of about 36 degrees.
		hFovRads = 2 * Mathf.Atan(Mathf.Tan(vFovRads / 2) * referenceAspect);

		var currentAspect = (float)Screen.width / Screen.height;

		var vNewFovRads = 2 * Mathf.Atan(Mathf.Tan(hFovRads / 2) / currentAspect);

		// On a 1080x2340 screen this gives about 70.3 degrees; wider screens would go lower, so
		// the result is clamped to minFov.
		thisCamera.fieldOfView = Mathf.Max(minFov, vNewFovRads * Mathf.Rad2Deg);
	}
}
