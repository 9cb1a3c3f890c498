/*
 * Fires the animator's Use trigger when an object tagged Player enters the trigger volume.
 */
using UnityEngine;
using UniRx;

public class Checkpoint : MonoBehaviour
{
	[SerializeField] private Animator thisAnimator;

	void OnTriggerEnter(Collider other)
    {
		if (other.CompareTag("Player"))
		{
			thisAnimator.SetTrigger("Use");
		}
	}
}
