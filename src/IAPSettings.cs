/*
 * Asset listing the purchasable items, with lookups by item type or by id, used by IAPManager to
 * register products and map store callbacks to items.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "IAPSettings", menuName = "Create IAP settings")]
public class IAPSettings : ScriptableObject
{
    public List<BuyItemData> buyItems;

    public BuyItemData GetBuyItemData(EBuyItemType type)
    {
        return buyItems.Find(x => x.buyItemType == type);
    }

    public BuyItemData GetBuyItemData(string id)
    {
        // Matches either id, and the first hit in list order wins.
        return buyItems.Find(x => x.ingameID == id || x.CurrentStoreId == id);
    }

    public bool IsSubscriptionBuyItem(string id)
    {
        var data = buyItems.Find(x => x.ingameID == id || x.CurrentStoreId == id);
        return data != null && data.isSubscription;
    }
}
