/*
 * Runs the Unity IAP store lifecycle for the game: it registers every configured item with the
 * store, starts purchases, and turns store results into VIP, ad-removal and subscription state in
 * GameData. Awake starts initialization, and once the store calls OnInitialized the controller and
 * extensions are kept and the owned subscription's receipt is checked to keep or clear VIP.
 * BuyProduct keeps one pending callback, which the store later answers through ProcessPurchase or
 * OnPurchaseFailed. Those route to PurchaseSuccess or PurchaseFailed, which invoke the callback
 * and clear it. Purchases are also reported to TenjinApp with price, currency and the Google Play
 * receipt and signature.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class IAPManager : MonoBehaviour, IStoreListener
{
    [SerializeField]
    private IAPSettings iapSettings;

    /// <summary>
    /// Set only in OnInitialized; together with storeExtensions it decides IsInitialized, so every
    /// store call waits for the store's initialization callback.
    /// </summary>
    private IStoreController storeController;
    private IExtensionProvider storeExtensions;
    /// <summary>
    /// Filled from the extension provider in OnInitialized; CheckGoogleSubscription reads the
    /// product JSON dictionary from it.
    /// </summary>
    private IGooglePlayStoreExtensions googlePlayStoreExtensions;
    private IAppleExtensions appleExtensions;

    /// <summary>
    /// The single pending purchase callback: a new BuyProduct replaces it, and PurchaseSuccess or
    /// PurchaseFailed calls it once and then clears it.
    /// </summary>
    private Action<bool> purchaseCallback;

    /// <summary>
    /// Set by GetServerTimeAndCall from the device UTC clock and compared against receipt expiry
    /// dates in CheckAppleReceipts.
    /// </summary>
    private DateTime serverDateTime;

    public static IAPManager Instance { get; private set; }

    private void Awake()
    {
        // Only the first instance becomes Instance; a later one still runs initialization, which
        // returns early once the store controller is set.
        if (Instance == null)
        {
            Instance = this;
        }

        InitializePurchasing();
    }

    public void InitializePurchasing()
    {
        Debug.LogFormat("<color=orange>[IAPManager::InitializePurchasing]</color> Try init buy items");

        if (IsInitialized())
        {
            Debug.LogFormat("<color=orange>[IAPManager::InitializePurchasing]</color> Already initialized");
            return;
        }
        Debug.LogFormat("<color=orange>[IAPManager::InitializePurchasing]</color> Start init buy items");

        // Products are registered under CurrentStoreId, so store callbacks report that id, which
        // IAPSettings lookups accept alongside ingameID.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (var item in iapSettings.buyItems)
        {
            Debug.LogFormat("<color=orange>[IAPManager::InitializePurchasing]</color> Ingame ID: {0},  CurStore ID: {1}, androidID: {2}, iosID: {3}", item.ingameID, item.CurrentStoreId, item.androidId, item.iosId);

            // The subscription flag wins over isConsumable, so an item marked both is registered
            // as a subscription.
            if (item.isSubscription)
            {
                builder.AddProduct(item.CurrentStoreId, ProductType.Subscription);
            }
            else
            {
                builder.AddProduct(item.CurrentStoreId, item.isConsumable ? ProductType.Consumable : ProductType.NonConsumable);
            }
        }
        // Asynchronous: the store answers later through OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return storeController != null && storeExtensions != null;
    }

    public void BuyProduct(BuyItemData item, Action<bool> callback = null)
    {
        // A null item is rejected at once and does not touch the stored callback.
        if (item == null)
        {
            if (callback != null)
            {
                callback(false);
            }
            return;
        }
        // Stored before the checks so that the failure paths below can also report through
        // PurchaseFailed.
        purchaseCallback = callback;

        if (IsInitialized())
        {

            Product product = storeController.products.WithID(item.CurrentStoreId);

            // An unknown id gives null from WithID; both that and an unavailable product end in
            // PurchaseFailed.
            if (product != null && product.availableToPurchase)
            {
                Debug.Log($"<color=orange>[IAPManager::BuyProduct]</color> Purchasing product: '{item.description}'. With storeController: {storeController.ToString()}");

                // The result arrives later through ProcessPurchase or OnPurchaseFailed.
                storeController.InitiatePurchase(product);

            }
            else
            {
                PurchaseFailed(item.ingameID, "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            PurchaseFailed(item.ingameID, "IAP not initialized");
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log($"<color=orange>[IAPManager::RestorePurchases]</color> RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Transaction restore runs only on iOS and macOS players; on other platforms this method
        // just logs.
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("<color=orange>[IAPManager::RestorePurchases]</color> RestorePurchases started ...");


            var apple = storeExtensions.GetExtension<IAppleExtensions>();
            // The lambda only logs the result flag; restored purchases themselves come back
            // through ProcessPurchase, which applies them like new ones.
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("<color=orange>[IAPManager::RestorePurchases]</color> RestorePurchases continuing: " + result +
                    ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log($"<color=orange>[IAPManager::RestorePurchases]</color> RestorePurchases FAIL. Not supported on this platform. Current = {Application.platform}");
        }
    }


    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("<color=orange>[IAPManager::OnInitialized]</color> EnergyIAP OnInitialized: PASS");

        this.storeController = controller;
        this.storeExtensions = extensions;


        // Both store-specific extensions are fetched on every platform before the subscription
        // check runs.
        this.googlePlayStoreExtensions = extensions.GetExtension<IGooglePlayStoreExtensions>();
        this.appleExtensions = extensions.GetExtension<IAppleExtensions>();

        // Runs synchronously, since GetServerTimeAndCall sets serverDateTime and invokes the
        // callback before returning.
        GetServerTimeAndCall(() =>
        {
            CheckSubscription();
        });
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("<color=orange>[IAPManager::OnInitializeFailed]</color> OnInitializeFailed InitializationFailureReason:" + error.ToString());
    }

    public void GetServerTimeAndCall(Action callback)
    {
        // Uses the device's UTC clock, and the callback is called right away, so serverDateTime is
        // already set when it runs.
        serverDateTime = DateTime.UtcNow;

        if (callback != null)
        {
            callback();
        }
    }

    public void CheckSubscription()
    {
        if (!this.IsInitialized())
        {
            Debug.Log("<color=orange>[IAPManager::CheckSubscription]</color> IAP Not initialized.");
            return;
        }

        Product subrProduct = null;
        // Keeps the last product in the store list that has a receipt and is marked as a
        // subscription in IAPSettings; earlier matches are overwritten.
        foreach (var p in this.storeController.products.all)
        {
            if (p.hasReceipt == true)
            {
                if (iapSettings.IsSubscriptionBuyItem(p.definition.id))
                {
                    subrProduct = p;
                }
            }
        }

        if (subrProduct == null)
        {
            Debug.Log("<color=orange>[IAPManager::CheckSubscription]</color> Subscription product is NULL");

            // No owned subscription means VIP is cleared and saved.
            DisableVip();
        }
        else
        {
            // The Google path runs for any store and reads the Google Play extension's product
            // JSON.
            CheckGoogleSubscription(subrProduct);
        }
    }

    private void CheckGoogleSubscription(Product subrProduct)
    {
        if (subrProduct != null)
        {
            // google dictionary
            Dictionary<string, string> introductory_json_dict = googlePlayStoreExtensions.GetProductJSONDictionary();

            if (subrProduct.receipt != null)
            {
                if (subrProduct.definition.type == ProductType.Subscription)
                {
                    if (checkIfProductIsAvailableForSubscriptionManager(subrProduct.receipt))
                    {
                        // The store-specific id keys the dictionary; a missing entry passes null
                        // introductory data to SubscriptionManager.
                        string intro_json = (introductory_json_dict == null || !introductory_json_dict.ContainsKey(subrProduct.definition.storeSpecificId)) ? null : introductory_json_dict[subrProduct.definition.storeSpecificId];
                        SubscriptionManager p = new SubscriptionManager(subrProduct, intro_json);
                        var info = p.getSubscriptionInfo();

                        Debug.Log("<color=orange>[IAPManager::CheckGoogleSubscription]</color> purchase date is: " + info.getPurchaseDate());
                        Debug.Log("<color=orange>[IAPManager::CheckGoogleSubscription]</color> subscription next billing date is: " + info.getExpireDate());
                        Debug.Log("<color=orange>[IAPManager::CheckGoogleSubscription]</color> is subscribed? " + info.isSubscribed().ToString());
                        Debug.Log("<color=orange>[IAPManager::CheckGoogleSubscription]</color> is expired? " + info.isExpired().ToString());
                        Debug.Log("<color=orange>[IAPManager::CheckGoogleSubscription]</color> is cancelled? " + info.isCancelled());
                        Debug.Log("<color=orange>[IAPManager::CheckGoogleSubscription]</color> product is in free trial peroid? " + info.isFreeTrial());

                        // Result is tri-state: only an explicit False clears VIP, so Unsupported
                        // leaves VIP as it is.
                        if (info.isSubscribed() == Result.False)
                        {
                            Debug.Log("<color=orange>[IAPManager::CheckGoogleSubscription]</color> isSubscribed false. DisableVip");
                            DisableVip();
                        }
                        else if (info.isCancelled() == Result.False && info.isFreeTrial() == Result.False)
                        {
                            Debug.Log("<color=orange>[IAPManager::CheckGoogleSubscription]</color> isCancelled false. isFreeTrial false. IsSubscriptionPaid = true");
                            GameData.Instance.IsSubscriptionPaid = true;
                            GameData.Instance.Save();
                        }
                    }
                    else
                    {
                        Debug.Log("<color=orange>[IAPManager::CheckGoogleSubscription]</color> This product is not available for SubscriptionManager class, only products that are purchase by 1.19+ SDK can use this class.");
                    }
                }
                else
                {
                    Debug.Log("<color=orange>[IAPManager::CheckGoogleSubscription]</color> the product is not a subscription product");
                }
            }
            else
            {
                Debug.Log("<color=orange>[IAPManager::CheckGoogleSubscription]</color> the product should have a valid receipt");
            }
        }
    }

    /// <summary>
    /// Same steps as CheckGoogleSubscription, except that introductory data comes from the Apple
    /// extension's introductory price dictionary.
    /// </summary>
    private void CheckAppleSubscription(Product subrProduct)
    {
        if (subrProduct != null)
        {
            // apple dictionary - Introductory information
            Dictionary<string, string> dict = appleExtensions.GetIntroductoryPriceDictionary();

            if (subrProduct.receipt != null)
            {
                if (subrProduct.definition.type == ProductType.Subscription)
                {
                    if (checkIfProductIsAvailableForSubscriptionManager(subrProduct.receipt))
                    {
                        string intro_json = (dict == null || !dict.ContainsKey(subrProduct.definition.storeSpecificId)) ? null : dict[subrProduct.definition.storeSpecificId];
                        SubscriptionManager p = new SubscriptionManager(subrProduct, intro_json);
                        var info = p.getSubscriptionInfo();

                        Debug.Log("<color=orange>[IAPManager::CheckAppleSubscription]</color> purchase date is: " + info.getPurchaseDate());
                        Debug.Log("<color=orange>[IAPManager::CheckAppleSubscription]</color> subscription next billing date is: " + info.getExpireDate());
                        Debug.Log("<color=orange>[IAPManager::CheckAppleSubscription]</color> is subscribed? " + info.isSubscribed().ToString());
                        Debug.Log("<color=orange>[IAPManager::CheckAppleSubscription]</color> is expired? " + info.isExpired().ToString());
                        Debug.Log("<color=orange>[IAPManager::CheckAppleSubscription]</color> is cancelled? " + info.isCancelled());
                        Debug.Log("<color=orange>[IAPManager::CheckAppleSubscription]</color> product is in free trial peroid? " + info.isFreeTrial());

                        if (info.isSubscribed() == Result.False)
                        {
                            Debug.Log("<color=orange>[IAPManager::CheckAppleSubscription]</color> isSubscribed false. DisableVip");
                            DisableVip();
                        }
                        else if (info.isCancelled() == Result.False && info.isFreeTrial() == Result.False)
                        {
                            Debug.Log("<color=orange>[IAPManager::CheckAppleSubscription]</color> isCancelled false. isFreeTrial false. IsSubscriptionPaid = true");
                            GameData.Instance.IsSubscriptionPaid = true;
                            GameData.Instance.Save();
                        }
                    }
                    else
                    {
                        Debug.Log("<color=orange>[IAPManager::CheckAppleSubscription]</color> This product is not available for SubscriptionManager class, only products that are purchase by 1.19+ SDK can use this class.");
                    }
                }
                else
                {
                    Debug.Log("<color=orange>[IAPManager::CheckAppleSubscription]</color> the product is not a subscription product");
                }
            }
            else
            {
                Debug.Log("<color=orange>[IAPManager::CheckAppleSubscription]</color> the product should have a valid receipt");
            }
        }
    }

    /// <summary>
    /// VIP stays when any receipt is in Purchased state; an empty list, or one holding only other
    /// states, clears it.
    /// </summary>
    private void CheckGoogleReceipts(List<GooglePlayReceipt> receipts)
    {
        Debug.Log("<color=orange>[IAPManager::CheckGoogleReceipts]</color> Checking google receipts");

        bool needShow = false;
        foreach (GooglePlayReceipt receipt in receipts)
        {
            if (receipt.purchaseState == GooglePurchaseState.Purchased)
            {
                needShow = true;
                Debug.Log("<color=orange>[IAPManager::CheckGoogleReceipts]</color> Subscription has PURCHASED status");
                break;
            }
        }

        if (!needShow)
        {
            DisableVip();
        }
    }

    private void CheckAppleReceipts(List<AppleInAppPurchaseReceipt> receipts)
    {
        Debug.Log("<color=orange>[IAPManager::CheckAppleReceipts]</color> Checking apple receipts Date now: " + serverDateTime.ToString());

        bool needShow = false;
        // A receipt counts as active when the stored time is before its expiry and its
        // cancellation date still holds DateTime.MinValue.
        foreach (AppleInAppPurchaseReceipt receipt in receipts)
        {
            if (serverDateTime < receipt.subscriptionExpirationDate)
            {
                Debug.Log(string.Format("<color=orange>[IAPManager::CheckAppleReceipts]</color> Server time {0} is less then expiration time {1}", serverDateTime, receipt.subscriptionExpirationDate));

                if (receipt.cancellationDate == System.DateTime.MinValue)
                {
                    Debug.Log(string.Format("<color=orange>[IAPManager::CheckAppleReceipts]</color> Cancellation time {0} is equals min time {1}", receipt.cancellationDate, System.DateTime.MinValue));

                    needShow = true;
                    // The loop stops at the first active receipt, before that receipt's free-trial
                    // check below.
                    break;
                }
            }

            // Runs for each receipt visited, expired or not: a zero free-trial flag marks the
            // subscription paid and saves.
            if (receipt.isFreeTrial == 0)
            {
                GameData.Instance.IsSubscriptionPaid = true;
                GameData.Instance.Save();
            }
        }

        if (!needShow)
        {
            DisableVip();
        }
    }

    /// <summary>
    /// Decides whether SubscriptionManager can read the receipt. The outer receipt JSON must hold
    /// Store and Payload. App Store, Amazon and Mac App Store receipts then pass. Google Play needs
    /// three nested levels: payload with json, that with developerPayload, and that with
    /// is_free_trial and has_introductory_price_trial. Any other store, or a null payload, gives
    /// false.
    /// </summary>
    private bool checkIfProductIsAvailableForSubscriptionManager(string receipt)
    {
        var receipt_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(receipt);
        if (!receipt_wrapper.ContainsKey("Store") || !receipt_wrapper.ContainsKey("Payload"))
        {
            Debug.Log("The product receipt does not contain enough information");
            return false;
        }
        var store = (string)receipt_wrapper["Store"];
        var payload = (string)receipt_wrapper["Payload"];

        if (payload != null)
        {
            switch (store)
            {
                case GooglePlay.Name:
                    {
                        var payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(payload);
                        if (!payload_wrapper.ContainsKey("json"))
                        {
                            Debug.Log("<color=orange>[IAPManager::AvailableForSubscriptionManager]</color>The product receipt does not contain enough information, the 'json' field is missing");
                            return false;
                        }
                        // Each nested field is itself a JSON string, so it is decoded again before
                        // its keys can be checked.
                        var original_json_payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode((string)payload_wrapper["json"]);
                        if (original_json_payload_wrapper == null || !original_json_payload_wrapper.ContainsKey("developerPayload"))
                        {
                            Debug.Log("<color=orange>[IAPManager::AvailableForSubscriptionManager]</color>The product receipt does not contain enough information, the 'developerPayload' field is missing");
                            return false;
                        }
                        var developerPayloadJSON = (string)original_json_payload_wrapper["developerPayload"];
                        var developerPayload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(developerPayloadJSON);
                        if (developerPayload_wrapper == null || !developerPayload_wrapper.ContainsKey("is_free_trial") || !developerPayload_wrapper.ContainsKey("has_introductory_price_trial"))
                        {
                            Debug.Log("<color=orange>[IAPManager::AvailableForSubscriptionManager]</color>The product receipt does not contain enough information, the product is not purchased using 1.19 or later");
                            return false;
                        }
                        return true;
                    }
                case AppleAppStore.Name:
                case AmazonApps.Name:
                case MacAppStore.Name:
                    {
                        return true;
                    }
                default:
                    {
                        return false;
                    }
            }
        }
        else
        {
            return false;
        }
    }

    private void DisableVip()
    {
        GameData.Instance.DisableVip();
        GameData.Instance.Save();
    }

    /// <summary>
    /// Returning Complete tells Unity IAP the transaction is finished, so the store does not
    /// deliver it again; rewards are applied in PurchaseSuccess before that.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.LogFormat("<color=orange>[IAPManager::ProcessPurchase]</color> Purchased product: " + args.purchasedProduct.ToString());

        AnalyticsProcessPurchase(args);

        PurchaseSuccess(args.purchasedProduct);

        return PurchaseProcessingResult.Complete;
    }

    private void AnalyticsProcessPurchase(PurchaseEventArgs purchaseEventArgs)
    {
        decimal price = purchaseEventArgs.purchasedProduct.metadata.localizedPrice;
        double localizedPrice = decimal.ToDouble(price);
        string isoCurrencyCode = purchaseEventArgs.purchasedProduct.metadata.isoCurrencyCode;

        // Reporting is skipped when the receipt cannot be parsed or its payload lacks json or
        // signature, the Google Play payload layout; the purchase itself still succeeds.
        var receipt_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(purchaseEventArgs.purchasedProduct.receipt);

        if (receipt_wrapper == null)
        {
            return;
        }

        var payload = (string)receipt_wrapper["Payload"];
        string productId = purchaseEventArgs.purchasedProduct.definition.id;

        var payload_wrapper = (Dictionary<string, object>)MiniJson.JsonDecode(payload);

        if (payload_wrapper == null || !payload_wrapper.ContainsKey("json") || !payload_wrapper.ContainsKey("signature"))
        {
            return;
        }

        var json = (string)payload_wrapper["json"];
        var signature = (string)payload_wrapper["signature"];

        // Quantity is always 1, and the price is the store's localized price converted from
        // decimal to double.
        CompletedAndroidPurchase(productId, isoCurrencyCode, 1, localizedPrice, json, signature);
    }

    /// <summary>
    /// The Android form passes receipt and signature with no transaction id; the iOS form below
    /// passes a transaction id and receipt with no signature.
    /// </summary>
    static void CompletedAndroidPurchase(string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string Receipt, string Signature)
    {
        TenjinApp.Instance.GetTenjin().Transaction(ProductId, CurrencyCode, Quantity, UnitPrice, null, Receipt, Signature);
    }

    static void CompletedIosPurchase(string ProductId, string CurrencyCode, int Quantity, double UnitPrice, string TransactionId, string Receipt)
    {
        TenjinApp.Instance.GetTenjin().Transaction(ProductId, CurrencyCode, Quantity, UnitPrice, TransactionId, Receipt, null);
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        PurchaseFailed(product.definition.id, string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    private void PurchaseSuccess(Product product)
    {
        string itemId = product.definition.id;
        Debug.Log($"<color=orange>[IAPManager::PurchaseSuccess]</color> Purchase success. Id: {itemId}");

        // The definition id is the registered CurrentStoreId, which GetBuyItemData(string) matches
        // as well as ingameID; an unknown id grants nothing but still reports success.
        var data = iapSettings.GetBuyItemData(product.definition.id);
        if (data != null)
        {
            if (data.buyItemType == EBuyItemType.RemoveAds)
            {
                GameData.Instance.DisableAds();
                GameData.Instance.Save();

                AdsController.Instance.RemoveBanner();
            }
            else if (data.buyItemType == EBuyItemType.VipAccess)
            {
                // The shop VIP screen is flagged only while BottlePremium1 is still locked.
                if (!GameData.Instance.IsBottleUnlocked(EBottleType.BottlePremium1))
                {
                    GameData.Instance.IsNeedShowShopVip = true;
                }

                GameData.Instance.EnableVip();
                GameData.Instance.Save();

                AdsController.Instance.RemoveBanner();
            }
        }

        // Restored purchases arrive here without a BuyProduct call, so there may be no callback to
        // run.
        if (purchaseCallback != null)
        {
            purchaseCallback(true);
            purchaseCallback = null;
        }
    }

    /// <summary>
    /// Logs the reason and answers the pending callback with false, once.
    /// </summary>
    private void PurchaseFailed(string itemId, string failString)
    {
        Debug.Log($"<color=orange>[IAPManager::PurchaseFailed]</color> Purchase failed: {failString}");

        if (purchaseCallback != null)
        {
            purchaseCallback(false);
            purchaseCallback = null;
        }
    }

    /// <summary>
    /// Returns null until the store is initialized; otherwise the first item of that type in
    /// IAPSettings supplies the store id whose localized price string is returned.
    /// </summary>
    public string GetPriceProduct(EBuyItemType productType)
    {
        if (IsInitialized())
        {
            var data = iapSettings.GetBuyItemData(productType);
            return storeController.products.WithID(data.CurrentStoreId).metadata.localizedPriceString;
        }
        return null;
    }
}
