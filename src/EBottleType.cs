/// <summary>
/// BottleDefault is 0, so a fresh save's current bottle is the default one. NONE means no bottle.
/// </summary>
public enum EBottleType
{
	NONE = -1,
	BottleDefault = 0,
	Bottle1,
	Bottle2,
	Bottle3,
	Bottle4,
	Bottle5,
	Bottle6,
	Bottle7,
	Bottle8,
	Bottle9,
	Bottle10,
	Bottle11,
	Bottle12,
	Bottle13,
	Bottle14,
	Bottle15,
	Bottle16,
	Bottle17,
	BottleAds1,
	BottleAds2,
	BottleAds3,
	BottlePremium1,
	BottlePremium2,
	BottlePremium3
}
