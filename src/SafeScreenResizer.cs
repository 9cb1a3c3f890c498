using UnityEngine;

public class SafeScreenResizer : MonoBehaviour
{
	[SerializeField]
	private RectTransform	screenRoot;

	private void Start ()
	{
		// Raises the bottom edge by the gap between the top of the safe area and the top of the
		// screen.
		var topInset = Screen.height - Screen.safeArea.yMax;
		screenRoot.offsetMin = new Vector2 (screenRoot.offsetMin.x, topInset);
	}

}
