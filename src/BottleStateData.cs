/*
 * Serializable per-bottle progress record: an unlock flag and an ad counter, starting locked at
 * zero.
 */
using UnityEngine;


[System.Serializable]
public class BottleStateData
{
	public EBottleType bottleType;
	public bool isUnlocked = false;
	public int adsShowed = 0;
}
