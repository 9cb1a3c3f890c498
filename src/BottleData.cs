/*
 * Serializable settings entry that ties a bottle type to its prefab, its group and a flag.
 */
using UnityEngine;


[System.Serializable]
public class BottleData
{
	public EBottleType bottleType;
	public GameObject bottlePrefab;
	public EBottleGroupType groupType;
	public bool isInstagram;
}
