/*
 * Shows one page of shop bottles inside an EnhancedScroller cell, using either the regular or the
 * VIP container depending on the page's group type. UpdateByData binds a data page and detaches
 * the previous page's onRefresh callback. RefreshCellView then rebuilds one ShopBottleItemView per
 * bottle from the prefab. Item clicks are forwarded through onBottleClick, and the page's
 * onRefresh hook redraws just the item for a given bottle type.
 */
using EnhancedUI.EnhancedScroller;
using UnityEngine;

public class DynamicBuyGroupListView : EnhancedScrollerCellView
{
    [SerializeField]
    private Transform bottlesRoot;
    [SerializeField]
    private Transform bottlesVipRoot;
    [SerializeField]
    private ShopBottleItemView bottleItemViewPrefab;

    public System.Action<BottleData> onBottleClick;

    /// <summary>
    /// Page currently bound to this cell; it stays null until the first UpdateByData, and while it
    /// is null RefreshCellView does nothing.
    /// </summary>
    DynamicBuyGroupListData buyGroupListData;
    
    public DynamicBuyGroupListData BuyGroupListData => buyGroupListData;
    
    System.Collections.Generic.List<ShopBottleItemView> bottleItems =
        new System.Collections.Generic.List<ShopBottleItemView>();

    void Start()
    {

    }

    void Update()
    {

    }

    public virtual void UpdateByData(DynamicBuyGroupListData data)
    {
        // The cell is reused for other pages, so the old page's hook is cleared before rebinding;
        // otherwise refreshes of that page would still reach this cell.
        if (bottleItems != null && this.buyGroupListData != null)
        {
            this.buyGroupListData.onRefresh = null;
        }

        this.buyGroupListData = data;

        if (buyGroupListData.bottleGroupType == EBottleGroupType.Premium)
        {
            bottlesRoot.gameObject.SetActive(false);
            bottlesVipRoot.gameObject.SetActive(true);
        }
        else
        {
            bottlesRoot.gameObject.SetActive(true);
            bottlesVipRoot.gameObject.SetActive(false);
        }
        
        RefreshCellView();
    }

    public override void RefreshCellView()
    {
        if (buyGroupListData == null)
            return;

        buyGroupListData.onRefresh = OnDataRefreshed;

        Transform itemsRoot = bottlesRoot;
        if (buyGroupListData.bottleGroupType == EBottleGroupType.Premium)
        {
            itemsRoot = bottlesVipRoot;
        }
        
        // Every earlier item is destroyed and replaced, so each refresh instantiates one view per
        // bottle in the page.
        foreach (var bottle in bottleItems)
        {
            Destroy(bottle.gameObject);
        }

        bottleItems.Clear();

        foreach (var bottleData in buyGroupListData.BottleDataList)
        {
            ShopBottleItemView currItemView =
                Instantiate(bottleItemViewPrefab, itemsRoot, false).GetComponent<ShopBottleItemView>();

            currItemView.transform.SetParent(itemsRoot);
            currItemView.Init(bottleData);
            currItemView.onClick = OnBottleItemClick;
            bottleItems.Add(currItemView);
        }
    }

    void OnBottleItemClick(BottleData bottleData)
    {
        if (onBottleClick != null)
        {
            onBottleClick(bottleData);
        }
    }

    void OnDataRefreshed(EBottleType bottleType)
    {
        // Only the first item with that bottle type is redrawn.
        var bottleItem = bottleItems.Find(x => x.BottleData.bottleType == bottleType);
        if (bottleItem != null)
            bottleItem.UpdateView(false);
    }
}
