/// <summary>
/// Screens passed to UIManager.ShowScreen, as MainMenuScreen does for the shop.
/// </summary>
public enum EScreenType
{
	MainMenuScreen,
	GameOverScreen,
	SecondChanceScreen,
	VipReminderScreen,
	WaitingScreen,
	ShopScreen
}
