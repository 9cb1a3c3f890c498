using UnityEngine;

public class MainMenuScreen : WindowUI
{
    /// <summary>
    /// The shop covers the menu; ShopScreen.OnCloseBtnClick goes back and shows the title again.
    /// </summary>
    public void OnShopBtnClick()
    {
        GameTitle.Instance.Hide(false);
        UIManager.ShowScreen(EScreenType.ShopScreen);
    }

    /// <summary>
    /// Without VIP the button offers it, as a premium bottle in the shop does.
    /// </summary>
    public void OnVipModeBtnClick()
    {
        if (!GameData.Instance.IsVip)
        {
            UIManager.ShowScreen(EScreenType.VipReminderScreen);
            return;
        }
        GameData.Instance.VipModeEnabled = !GameData.Instance.VipModeEnabled;
        GameData.Instance.Save();
    }
}
