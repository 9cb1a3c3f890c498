using UnityEngine;

public class SafeScreenResizer : MonoBehaviour
{
	[SerializeField]
	private RectTransform	screenRoot;

	private void Start ()
	{
		// Raises the bottom edge by the gap between the top of the safe area and the top of the
		// screen.
		var testHeight2 = Screen.height - Screen.safeArea.yMax;
		var testMinOffset2 = new Vector2 (screenRoot.offsetMin.x, testHeight2);
		screenRoot.offsetMin = testMinOffset2;
	}

}
