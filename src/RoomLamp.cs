/*
 * Turns the lamp on, with the lit material and a one-shot sound, the first time the player
 * collides while it is off, and switches it back off on disable so each enable starts dark.
 */
using UnityEngine;

public class RoomLamp : MonoBehaviour
{
	[SerializeField]
	private Light 				lampLight;
	[SerializeField]
	private MeshRenderer 		lampMesh;
	[SerializeField]
	private Material 			lampOffMat;
	[SerializeField]
	private Material 			lampOnMat;

	private void OnCollisionEnter (Collision collision)
	{
		if (collision.gameObject.CompareTag ("Player") && !lampLight.enabled) {
			lampLight.enabled = true;
			// sharedMaterial swaps the asset reference without creating a material instance.
			lampMesh.sharedMaterial = lampOnMat;
			DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget ("light_on");
		}
	}

	private void OnDisable ()
	{
		lampLight.enabled = false;
		lampMesh.sharedMaterial = lampOffMat;
	}

}
