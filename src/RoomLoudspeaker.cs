/*
 * On every collision with the player, fires the loudspeaker animation trigger and asks GameManager
 * to play its loudspeaker effect.
 */
using UnityEngine;

public class RoomLoudspeaker : MonoBehaviour
{
	[SerializeField]
	private Animator		thisAnimator;

	private void OnCollisionEnter (Collision collision)
	{
		if (collision.gameObject.CompareTag ("Player")) {
			thisAnimator.SetTrigger ("Loudspeaker");
			GameManager.Instance.PlayLoudspeaker ();
		}
	}

}
