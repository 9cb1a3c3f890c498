/*
 * On start, initializes one of its movers: a random one when several are assigned, otherwise the
 * first.
 */
using System;
using UnityEngine;

public class ShelfObject : MonoBehaviour
{
	public Mode 				mode;
	[SerializeField]
	private GenericInteractive[] movers;

	public enum Mode
	{
		Static,
		HorizontalMove,
		VerticalMove,
		BreakRight
	}

	private void Start ()
	{
		if (movers.Length > 1) {
			// The int Range overload excludes the upper bound, so the index stays within the
			// array.
			movers [UnityEngine.Random.Range (0, movers.Length)].Init ();
		} else {
			movers [0].Init ();
		}
	}

	public void ColliderTrigger ()
	{
	}

}
