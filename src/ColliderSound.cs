/*
 * Plays the configured sound when an object tagged Player collides with this object.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

/// <summary>
/// Звук при столкновении
/// </summary>
public class ColliderSound : MonoBehaviour
{
	[SerializeField] private string soundOnCollide;

	private void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.CompareTag("Player"))
		{
			MasterAudio.PlaySoundAndForget(soundOnCollide);
		}
	}
}
