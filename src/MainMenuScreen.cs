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

    public void OnVipModeBtnClick()
    {
        GameData.Instance.VipModeEnabled = !GameData.Instance.VipModeEnabled;
        GameData.Instance.Save();
    }
}
