/*
 * Records local position and rotation at Awake and, on disable, restores whichever are flagged and
 * optionally clears the rigidbody's linear velocity.
 */
using UnityEngine;

public class RoomObjectResetter : MonoBehaviour
{
	[SerializeField]
	private bool		resetPosition;
	[SerializeField]
	private bool		resetRotation;
	[SerializeField]
	private bool		resetRigidbody;
	[SerializeField]
	private Rigidbody	thisRigidbody;

	private Vector3		initialPosition;
	private Quaternion	initialRotation;

	private void Awake ()
	{
		initialPosition = transform.localPosition;
		initialRotation = transform.localRotation;
	}

	private void OnDisable ()
	{
		if (resetPosition) {
			transform.localPosition = initialPosition;
		}

		if (resetRotation) {
			transform.localRotation = initialRotation;
		}

		if (resetRigidbody && null != thisRigidbody) {
			// Vector2.zero converts to a zero Vector3, so all three axes are cleared; angular
			// velocity is left unchanged.
			thisRigidbody.velocity = Vector2.zero;
		}
	}

}
