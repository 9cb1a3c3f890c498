/*
 * Shows the on material while the player touches the microwave and the off material once contact
 * ends. Disabling also restores the off material, so the next enable starts off.
 */
using UnityEngine;

public class RoomMicrowave : MonoBehaviour
{
	[SerializeField]
	private MeshRenderer 	microwaveMesh;
	[SerializeField]
	private Material 		microwaveOffMat;
	[SerializeField]
	private Material 		microwaveOnMat;

	private void OnCollisionEnter (Collision collision)
	{
		if (collision.gameObject.CompareTag ("Player")) {
			microwaveMesh.sharedMaterial = microwaveOnMat;
		}
	}

	private void OnCollisionExit (Collision collision)
	{
		if (collision.gameObject.CompareTag ("Player")) {
			microwaveMesh.sharedMaterial = microwaveOffMat;
		}
	}

	private void OnDisable ()
	{
		microwaveMesh.sharedMaterial = microwaveOffMat;
	}

}
