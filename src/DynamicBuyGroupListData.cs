using System.Collections.Generic;

/// <summary>
/// One shop page: its group and bottles. onRefresh is set only while a cell view shows the page.
/// </summary>
public class DynamicBuyGroupListData
{
    public EBottleGroupType bottleGroupType;
    public List<BottleData> BottleDataList;
    public System.Action<EBottleType> onRefresh;

    public void Refresh(EBottleType bottleType)
    {
        if (onRefresh != null)
        {
            onRefresh(bottleType);
        }
    }
}
