/*
 * Offers the VIP subscription. It fills the store price into the button caption and the legal
 * description when shown, and runs the purchase behind the waiting overlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class VipReminderScreen : WindowUI
{
    #region Fields

    [SerializeField]
    private Text subscribeBtnSubText;

    [SerializeField]
    private Text descriptionMainText;

    [SerializeField]
    private IAPSettings iapSettings;
    
    /// <summary>
    /// Format templates whose {0} placeholder receives the price in OnShowBegin.
    /// </summary>
    private string subTextStr = "3 DAY FREE TRIAL, THEN {0} PER WEEK";
    private string descriptionMainTextStr = "VIP Access offers a weekly subscription for {0} after a 3 day free trial. Upon purchase of this subscription, you will immediately receive: 3 rare bottles, 200% gems earned, exclusive VIP game mode and remove all ads. Any unused portion of a free trial period, if offered, will be forfeited when the user purchases a subscription to that publication, where applicable. This is an auto-renewable subscription. The payment is charged to your Google Play account after purchase confirmation. Your subscription is renewed unless you turn it off at least 24 hours before the period ends. Your account will be charged for renewal as well.\n\nThe prices are set for United States customers.Pricing in other countries may vary and actual charges may be converted to your local currency.\n\nSee below links for more information.";

    #endregion

    #region Public Methods

    public void OnStartForFreeBtnClick()
    {
        Debug.Log("[VipReminderScreen::OnStartForFreeBtnClick]");

        // The overlay stays up until OnVipBuyCallback hides it, whatever the purchase outcome.
        UIManager.ShowWaitingScreen();

        IAPManager.Instance.BuyProduct(iapSettings.GetBuyItemData(EBuyItemType.VipAccess), OnVipBuyCallback);
    }

    public void OnCloseBtnClick()
    {
        GoBack();
    }

    public void OnPrivacyPolicyClick()
    {
        Application.OpenURL(Constants.PRIVACY_POLICY_URL);
    }

    public void OnSubscriptionTermsClick()
    {
        Application.OpenURL(Constants.SUBSCRIPTION_TERMS_URL);
    }

    #endregion

    #region Private Methods

    private void OnVipBuyCallback(bool isSuccess)
    {
        // The overlay is hidden on both success and failure. Only success pops this screen off the
        // UIManager stack.
        UIManager.HideWaitingScreen();

        if (isSuccess)
        {
            GoBack();
        }
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Replaces the base hook without calling it, so the inspector's showBegin event does not fire
    /// for this screen.
    /// </summary>
    protected override void OnShowBegin()
    {
        string vipPrice = IAPManager.Instance.GetPriceProduct(EBuyItemType.VipAccess);

        // Falls back to a constant price when the store returns null or an empty string.
        if (string.IsNullOrEmpty(vipPrice))
        {
            vipPrice = Constants.VIP_DEFAULT_PRICE;
        }

        subscribeBtnSubText.text = string.Format(subTextStr, vipPrice);
        descriptionMainText.text = string.Format(descriptionMainTextStr, vipPrice);
    }

    #endregion
}
