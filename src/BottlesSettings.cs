/*
 * Asset listing regular and premium bottles, looked up by bottle type.
 */
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu (fileName = "BottlesSettings", menuName = "Create bottles settings")]
public class BottlesSettings : ScriptableObject
{
	public List<BottleData> bottleList;
	public List<BottleData> premiumBottleList;


	/// <summary>
	/// Searches the regular list first and falls back to the premium list, returning null when
	/// neither contains the type.
	/// </summary>
	public BottleData GetBottleData(EBottleType type)
	{
		var bottleData = bottleList.Find(x => x.bottleType == type);
		if (bottleData == null)
		{
			bottleData = premiumBottleList.Find(x => x.bottleType == type);
		}
		return bottleData;
	}

	/// <summary>
	/// Only the regular list is searched, so a type found only in the premium list reports Unknown.
	/// </summary>
	public EBottleGroupType GetBottleGroupType(EBottleType type)
	{
		var bottleData = bottleList.Find(x => x.bottleType == type);
		if (bottleData != null)
		{
			return bottleData.groupType;
		}
		return EBottleGroupType.Unknown;
	}

	/// <summary>
	/// Returns true when there are no currency bottles at all.
	/// </summary>
	public bool IsAllBottleForMoneyUnlocked()
	{ 
		var bottleDatas = bottleList.FindAll(x => x.groupType == EBottleGroupType.ForCurrency);
		foreach (var bd in bottleDatas)
		{
			if (!GameData.Instance.IsBottleUnlocked(bd.bottleType))
			{
				return false;
			}
		}
		return true;
	}
}
