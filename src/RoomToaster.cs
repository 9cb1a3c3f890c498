/*
 * When the player enters the trigger, both toasts become physical and get an upward impulse and a
 * slight spin, then move to the Default layer once both have started falling. Disabling returns
 * them to kinematic on the IgnoreCollision layer; their positions are not restored here.
 */
using UnityEngine;
using System.Collections;

public class RoomToaster : MonoBehaviour
{
	[SerializeField]
	private Rigidbody	firstToast;
	[SerializeField]
	private Rigidbody	secondToast;

	private void OnTriggerEnter (Collider other)
	{
		if (other.CompareTag ("Player")) {
			// Each player entry starts another coroutine and applies another impulse.
			StartCoroutine (TriggerToasts ());
		}
	}

	private IEnumerator TriggerToasts ()
	{
		// Toasts must be non-kinematic before the impulses, since forces have no effect on
		// kinematic bodies.
		firstToast.isKinematic = false;
		secondToast.isKinematic = false;
		firstToast.AddForce (new Vector3 (0f, 5f, 0f), ForceMode.Impulse);
		secondToast.AddForce (new Vector3 (0f, 5f, 0f), ForceMode.Impulse);
		firstToast.AddTorque (new Vector3 (-0.01f, 0f, 0f), ForceMode.Impulse);
		secondToast.AddTorque (new Vector3 (-0.01f, 0f, 0f), ForceMode.Impulse);

		// Waits until both toasts are falling.
		while ((firstToast.velocity.y >= 0f) || (secondToast.velocity.y >= 0f)) {
			yield return null;
		}

		firstToast.gameObject.layer = LayerMask.NameToLayer ("Default");
		secondToast.gameObject.layer = LayerMask.NameToLayer ("Default");
	}

	private void OnDisable ()
	{
		firstToast.isKinematic = true;
		secondToast.isKinematic = true;
		firstToast.gameObject.layer = LayerMask.NameToLayer ("IgnoreCollision");
		secondToast.gameObject.layer = LayerMask.NameToLayer ("IgnoreCollision");
	}

}
