/// <summary>
/// Kind of shop page, stored per page in DynamicBuyGroupListData.bottleGroupType.
/// </summary>
public enum EBottleGroupType
{
	ForCurrency,
	ForAds,
	Premium,
	Unknown
}
