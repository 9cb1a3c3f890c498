/*
 * Ends the level through GamePlayControl.Instance when a collider tagged Player enters this
 * trigger.
 */
using UnityEngine;

public class Finish : MonoBehaviour
{
	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag("Player"))
		{
			GamePlayControl.Instance.FinishLevel();
		}
	}
}
