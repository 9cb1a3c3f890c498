/*
 * Moves the camera along x to follow a target at a fixed offset. In normal play it only moves
 * forward, so the view never scrolls back; in VIP mode it tracks in both directions. Align snaps
 * it to the target immediately and runs on every enable.
 */
using UnityEngine;
using Zenject;

public class CameraFollow : MonoBehaviour
{
	[SerializeField] private Transform trackingObject;

	[SerializeField] private Vector2 sourceAspect;
	[SerializeField] private Vector3 offset;
	[SerializeField] private bool offsetByAspect = false;

	public static CameraFollow Instance {
		get; private set;
	}

	private void Awake()
	{
		Instance = this;
	}

	private void OnEnable()
	{
		Instance = this;
		Align();
	}

	private void Start()
	{
		if (offsetByAspect)
		{
			// Scales the offset to the screen: with a 9:16 source on a 1080x2340 screen, (16/9) /
			// 2.167 gives 0.82.
			float screenAspect = (float)Screen.height / Screen.width;
			float targetAspect = (sourceAspect.y / sourceAspect.x) / screenAspect;
			offset = offset * targetAspect;
		}
		Debug.Log(offset);
	}

	private void LateUpdate()
	{
		Vector3 desPos = trackingObject.position - offset;

		Vector3 position = transform.position;
		// Runs in LateUpdate, after the target has moved this frame.
		if (position.x < desPos.x || GameManager.Instance.VipModeEnabled) {
			position.x = desPos.x;
		}
		transform.position = position;
	}

	public void Align()
	{
		Vector3 desPos = trackingObject.position - offset;

		Vector3 position = transform.position;
		position.x = desPos.x;
		transform.position = position;
	}
}
