/*
 * Plays the particle emitter on each collision and stops it after timeToTurnOn milliseconds.
 */
using UnityEngine;
using UniRx;
using System;

/// <summary>
/// Скрипт для "Леденцовой машины"
/// </summary>
public class CandyMachine : MonoBehaviour
{
	[SerializeField] private ParticleSystem emitter;
	[SerializeField] private int timeToTurnOn = 5000;
	private void OnCollisionEnter(Collision collision)
	{
		Debug.Log("Candy collider....");
		emitter.Play();
		// Every hit schedules its own stop, so an earlier timer can stop emission that a later hit
		// restarted.
		Observable.Timer(TimeSpan.FromMilliseconds(timeToTurnOn)).Subscribe(_ =>
		{
			// Unity's null check skips the stop if the emitter was destroyed before the timer
			// fired.
			if (null != emitter)
			{
				emitter.Stop();
			}
		});
	}
}
