/*
 * Drives the paged bottle shop: it builds up to four pages of bottle data, serves them to an
 * EnhancedScroller as its delegate, and keeps the title bar and page dots in step with the visible
 * page. UpdateList fills curItemsData before the scroller reloads. After that, snapping updates
 * currentCellIndsex, which the unlock helpers read to choose from the visible page. Bottle clicks
 * from each cell and page changes reach listeners through onBottleClick and onScrolled, and
 * UpdateBottle passes a changed bottle type to every page's data so that bound cells can redraw
 * it.
 */
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

public class DynamicBuyItemsListPanel : MonoBehaviour, IEnhancedScrollerDelegate
{
    [SerializeField]
    private Image listTitleImage;
    [SerializeField]
    private Text listTitleText;
    [SerializeField]
    protected EnhancedScroller scroller;
    [SerializeField]
    protected DynamicBuyGroupListView itemPrefab;
    [SerializeField]
    private List<Image> scrollPageDots;

    [SerializeField]
    private List<ScrollTitleData> titlesData;

    public System.Action<BottleData> onBottleClick;
    public System.Action<EBottleGroupType> onScrolled;
    public EBottleGroupType currentBottleGroupType = EBottleGroupType.ForCurrency;

    protected List<DynamicBuyGroupListData> curItemsData = new List<DynamicBuyGroupListData>();

    /// <summary>
    /// Width of one page, read from the prefab in Awake; every page reports this same size to the
    /// scroller.
    /// </summary>
    private float cellSize = 500f;

    /// <summary>
    /// Index of the page in view; the unlock helpers index curItemsData with it, and UpdatePageDots
    /// highlights the dot at this position.
    /// </summary>
    private int currentCellIndsex = 0;

    [System.Serializable]
    class ScrollTitleData
    {
        public EBottleGroupType bottleGroupType;
        public Color color;
        public Color textColor;
        public string titleStr;
    }

    void Awake()
    {
        cellSize = itemPrefab.GetComponent<RectTransform>().rect.width;
    }

    void Start()
    {
        scroller.Delegate = this;
        scroller.scrollerSnapped += ScrollerSnappedDelegate;
        UpdatePageDots();

        // Without the VIP page the list has one page fewer, so the last dot is hidden.
        if (!GameSettings.Instance.VipReminderEnabled)
        {
            var image = scrollPageDots[scrollPageDots.Count - 1];
            image.enabled = false;
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// Chooses uniformly among the current page's bottles that are still locked and are not
    /// Instagram bottles; with 3 such bottles, Random.Range(0, 3) yields 0, 1 or 2. It does not
    /// check the page's group type, which CanGetRandomBottleForUnlock does.
    /// </summary>
    public EBottleType GetRandomBottleForUnlock()
    {
        var curData = curItemsData[currentCellIndsex];

        var fixedForAddsBottles = new List<BottleData>();
        foreach (var bottle in curData.BottleDataList)
        {
            if (!GameData.Instance.IsBottleUnlocked(bottle.bottleType))
            {
                if (!bottle.isInstagram)
                    fixedForAddsBottles.Add(bottle);
            }
        }

        // NONE means nothing is left to unlock on this page.
        if (fixedForAddsBottles.Count == 0)
            return EBottleType.NONE;

        int rndIdx = UnityEngine.Random.Range(0, fixedForAddsBottles.Count);

        return fixedForAddsBottles[rndIdx].bottleType;
    }

    /// <summary>
    /// True only on a ForCurrency page that still has at least one locked bottle that is not an
    /// Instagram bottle.
    /// </summary>
    public bool CanGetRandomBottleForUnlock()
    {
        var curData = curItemsData[currentCellIndsex];

        if (curData.bottleGroupType != EBottleGroupType.ForCurrency)
            return false;
        
        int count = 0;
        foreach (var bottle in curData.BottleDataList)
        {
            if (!GameData.Instance.IsBottleUnlocked(bottle.bottleType))
            {
                if (!bottle.isInstagram)
                    count++;
            }
        }

        return count > 0;
    }
    
    public void UpdateBottle(EBottleType bottleType)
    {
        foreach(var data in curItemsData)
        {
            data.Refresh(bottleType);
        }
    }
    
    /// <summary>
    /// The cell view is cast to DynamicBuyGroupListView, the only cell type GetCellView creates.
    /// </summary>
    public void ScrollerSnappedDelegate(EnhancedScroller scroller, int cellIndex, int dataIndex, EnhancedScrollerCellView cellView)
    {
        var cv = cellView as DynamicBuyGroupListView;
        currentBottleGroupType = cv.BuyGroupListData.bottleGroupType;
        currentCellIndsex = cellView.cellIndex;
        UpdatePageDots();
        UpdateTitle(cv.BuyGroupListData.bottleGroupType);

        if (onScrolled != null)
        {
            onScrolled(cv.BuyGroupListData.bottleGroupType);
        }
    }

    /// <summary>
    /// The currency list needs at least 18 entries: the first nine become page 0 and the next nine
    /// page 1, and GetRange throws if fewer exist. The ads list and, when VIP is enabled, the
    /// premium list are used whole as pages 2 and 3.
    /// </summary>
    public void UpdateList(List<BottleData> forCurrencyBottleDataList, List<BottleData> forAdsBottleDataList, List<BottleData> premiumBottleDataList)
    {
        curItemsData.Clear();

        DynamicBuyGroupListData item = new DynamicBuyGroupListData();
        item.bottleGroupType = EBottleGroupType.ForCurrency;
        item.BottleDataList = forCurrencyBottleDataList.GetRange(0, 9);
        curItemsData.Add(item);

        DynamicBuyGroupListData item2 = new DynamicBuyGroupListData();
        item2.bottleGroupType = EBottleGroupType.ForCurrency;
        item2.BottleDataList = forCurrencyBottleDataList.GetRange(9, 9);
        curItemsData.Add(item2);

        DynamicBuyGroupListData item3 = new DynamicBuyGroupListData();
        item3.bottleGroupType = EBottleGroupType.ForAds;
        item3.BottleDataList = forAdsBottleDataList;
        curItemsData.Add(item3);

        if (GameSettings.Instance.VipReminderEnabled)
        {
            DynamicBuyGroupListData item4 = new DynamicBuyGroupListData();
            item4.bottleGroupType = EBottleGroupType.Premium;
            item4.BottleDataList = premiumBottleDataList;
            curItemsData.Add(item4);
        }

        scroller.ReloadData();

        // One-time flag: it is cleared and saved before the VIP jump, so the jump to the VIP page
        // happens only once.
        if (GameData.Instance.IsNeedShowShopVip)
        {
            GameData.Instance.IsNeedShowShopVip = false;
            GameData.Instance.Save();
            StartCoroutine(AfterStart());
        }
        else
        {
            currentCellIndsex = 0;
            UpdatePageDots();
            UpdateTitle(EBottleGroupType.ForCurrency);
            this.currentBottleGroupType = EBottleGroupType.ForCurrency;
            if (onScrolled != null)
            {
                onScrolled(EBottleGroupType.ForCurrency);
            }
        }
    }

    System.Collections.IEnumerator AfterStart()
    {
        // The jump is delayed by two end-of-frame waits after ReloadData has run.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        // Data index 3 is the Premium page, which UpdateList adds only when VIP is enabled; the
        // index, dots, title and listeners are then set by hand to match it.
        scroller.JumpToDataIndex(3, 0.5f, 0.5f);
        currentCellIndsex = 3;
        UpdatePageDots();
        UpdateTitle(EBottleGroupType.Premium);
        if (onScrolled != null)
        {
            onScrolled(EBottleGroupType.Premium);
        }
    }

    /// <summary>
    /// The dot at currentCellIndsex is drawn opaque and all others at 35% alpha; with index 2 and
    /// four dots, dot 2 gets alpha 1 and dots 0, 1 and 3 get 0.35.
    /// </summary>
    void UpdatePageDots()
    {
        for (int i = 0; i < scrollPageDots.Count; i++)
        {
            var col = scrollPageDots[i].color;
            if (currentCellIndsex == i)
            {
                col.a = 1f;
                scrollPageDots[i].color = col;
            }
            else
            {
                col.a = 0.35f;
                scrollPageDots[i].color = col;
            }
        }
    }

    void UpdateTitle(EBottleGroupType bottleGroupType)
    {
        // Expects a titlesData entry for this group type; the first match is used.
        var titleData = titlesData.Find(x => x.bottleGroupType == bottleGroupType);
        listTitleImage.color = titleData.color;
        listTitleText.color = titleData.textColor;
        listTitleText.text = titleData.titleStr;
    }

    void OnBottleClick(BottleData bottleData)
    {
        Debug.Log("[DynamicBuyItemsListPanel::OnBottleClick] " + bottleData.bottleType.ToString() + " " + bottleData.groupType.ToString());

        if (onBottleClick != null)
        {
            onBottleClick(bottleData);
        }
    }
    
    #region scroller delegate methods

    public EnhancedScrollerCellView GetCellView(EnhancedScroller scroller, int dataIndex, int cellIndex)
    {
        // The scroller returns a recycled or new instance of the prefab, which is rebound to the
        // page at dataIndex on every call.
        DynamicBuyGroupListView cellView = scroller.GetCellView(itemPrefab) as DynamicBuyGroupListView;
        cellView.name = "Cell " + dataIndex.ToString();
        cellView.UpdateByData(curItemsData[dataIndex]);
        cellView.onBottleClick = OnBottleClick;

        return cellView;
    }

    public float GetCellViewSize(EnhancedScroller scroller, int dataIndex)
    {
        return cellSize;
    }

    public int GetNumberOfCells(EnhancedScroller scroller)
    {
        return curItemsData.Count;
    }
    

    #endregion
}
