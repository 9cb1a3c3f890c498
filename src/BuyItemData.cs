/*
 * Serializable description of a purchasable item with separate store identifiers per platform.
 */
using UnityEngine;


[System.Serializable]
public class BuyItemData
{
	public EBuyItemType buyItemType;
	public string ingameID;
	public string androidId;
	public string iosId;
	public bool isConsumable;
	public bool isSubscription;
	public string description;
	/// <summary>
	/// Always returns androidId, whatever the platform.
	/// </summary>
	public string CurrentStoreId
	{
		get
		{
			return androidId;
		}
	}
}
