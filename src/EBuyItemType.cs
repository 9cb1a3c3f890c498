/// <summary>
/// Kinds of bought item; there are exactly two, RemoveAds and VipAccess.
/// </summary>
public enum EBuyItemType
{
	RemoveAds,
	VipAccess
}
