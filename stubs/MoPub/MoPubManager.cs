// Stand-in for the MoPub ad SDK (ad service, not rebuilt): the SDK's callbacks, raised by MoPubAndroid on later frames.
using System;
using UnityEngine;

public static class MoPubManager
{
    public static event Action<string> OnSdkInitializedEvent;
    /// <summary>
    /// The consent events and the failure events are never raised here; the SDK raises them when
    /// consent changes or an ad fails.
    /// </summary>
    public static event Action<MoPubBase.Consent.Status, MoPubBase.Consent.Status, bool> OnConsentStatusChangedEvent;
    public static event Action OnConsentDialogLoadedEvent;
    public static event Action<string> OnConsentDialogFailedEvent;
    public static event Action OnConsentDialogShownEvent;
    public static event Action<string, float> OnAdLoadedEvent;
    public static event Action<string, string> OnAdFailedEvent;
    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string, string> OnInterstitialFailedEvent;
    public static event Action<string> OnInterstitialDismissedEvent;
    public static event Action<string> OnRewardedVideoLoadedEvent;
    public static event Action<string, string> OnRewardedVideoFailedEvent;
    public static event Action<string, string> OnRewardedVideoFailedToPlayEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action<string> OnRewardedVideoClosedEvent;

    static MoPubManager()
    {
        PlayerLoop.Resetting += () =>
        {
            OnSdkInitializedEvent = null;
            OnConsentStatusChangedEvent = null;
            OnConsentDialogLoadedEvent = null;
            OnConsentDialogFailedEvent = null;
            OnConsentDialogShownEvent = null;
            OnAdLoadedEvent = null;
            OnAdFailedEvent = null;
            OnInterstitialLoadedEvent = null;
            OnInterstitialFailedEvent = null;
            OnInterstitialDismissedEvent = null;
            OnRewardedVideoLoadedEvent = null;
            OnRewardedVideoFailedEvent = null;
            OnRewardedVideoFailedToPlayEvent = null;
            OnRewardedVideoReceivedRewardEvent = null;
            OnRewardedVideoClosedEvent = null;
        };
    }

    internal static void SdkInitialized(string adUnitId) { OnSdkInitializedEvent?.Invoke(adUnitId); }
    internal static void AdLoaded(string adUnitId, float height) { OnAdLoadedEvent?.Invoke(adUnitId, height); }
    internal static void InterstitialLoaded(string adUnitId) { OnInterstitialLoadedEvent?.Invoke(adUnitId); }
    internal static void InterstitialDismissed(string adUnitId) { OnInterstitialDismissedEvent?.Invoke(adUnitId); }
    internal static void RewardedVideoLoaded(string adUnitId) { OnRewardedVideoLoadedEvent?.Invoke(adUnitId); }
    internal static void RewardedVideoReceivedReward(string adUnitId, string label, float amount) { OnRewardedVideoReceivedRewardEvent?.Invoke(adUnitId, label, amount); }
    internal static void RewardedVideoClosed(string adUnitId) { OnRewardedVideoClosedEvent?.Invoke(adUnitId); }
}
