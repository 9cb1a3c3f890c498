// Stand-in for the MoPub ad SDK (ad service, not rebuilt): every request fills on a later frame; a shown ad is logged and used up.
using System.Collections.Generic;
using UnityEngine;

public static class MoPubAndroid
{
    private static readonly HashSet<string> ready = new HashSet<string>();
    private static readonly HashSet<string> banners = new HashSet<string>();
    private static readonly List<string> shown = new List<string>();

    static MoPubAndroid()
    {
        PlayerLoop.Resetting += () => { IsSdkInitialized = false; ClosesRewardedEarly = false; ready.Clear(); banners.Clear(); shown.Clear(); };
    }

    public static bool IsSdkInitialized { get; private set; }

    // Set by a test: the player closes each rewarded video before its end, so no reward comes.
    public static bool ClosesRewardedEarly { get; set; }

    // The kinds of ad shown so far, in order: "banner", "interstitial", "rewarded".
    public static IReadOnlyList<string> Shown { get { return shown; } }

    public static void InitializeSdk(MoPubBase.SdkConfiguration config)
    {
        Debug.Log("MoPub: initialising with " + config.MediatedNetworks.Length + " mediated networks");
        PlayerLoop.Schedule(() =>
        {
            IsSdkInitialized = true;
            MoPubManager.SdkInitialized(config.AdUnitId);
        });
    }

    public static void LoadBannerPluginsForAdUnits(string[] adUnitIds) { }
    public static void LoadInterstitialPluginsForAdUnits(string[] adUnitIds) { }
    public static void LoadRewardedVideoPluginsForAdUnits(string[] adUnitIds) { }

    public static void CreateBanner(string adUnitId, MoPubBase.AdPosition position)
    {
        Debug.Log("MoPub: banner " + adUnitId + " at " + position);
        banners.Add(adUnitId);
        // A phone banner is 50 dp high, reported in pixels.
        PlayerLoop.Schedule(() => { if (banners.Contains(adUnitId)) MoPubManager.AdLoaded(adUnitId, 50f * Screen.dpi / 160f); });
    }

    public static void ShowBanner(string adUnitId, bool shouldShow)
    {
        Debug.Log("MoPub: banner " + adUnitId + (shouldShow ? " shown" : " hidden"));
        if (shouldShow && banners.Contains(adUnitId))
        {
            shown.Add("banner");
        }
    }

    public static void DestroyBanner(string adUnitId)
    {
        Debug.Log("MoPub: banner " + adUnitId + " destroyed");
        banners.Remove(adUnitId);
    }

    public static void RequestInterstitialAd(string adUnitId, string keywords, string userDataKeywords)
    {
        PlayerLoop.Schedule(() =>
        {
            ready.Add(adUnitId);
            MoPubManager.InterstitialLoaded(adUnitId);
        });
    }

    public static bool IsInterstitialReady(string adUnitId)
    {
        return ready.Contains(adUnitId);
    }

    public static void ShowInterstitialAd(string adUnitId)
    {
        if (Show("interstitial", adUnitId))
        {
            PlayerLoop.Schedule(() => MoPubManager.InterstitialDismissed(adUnitId));
        }
    }

    public static void RequestRewardedVideo(string adUnitId, object mediationSettings, string keywords, string userDataKeywords,
        double latitude, double longitude, string customerId)
    {
        PlayerLoop.Schedule(() =>
        {
            ready.Add(adUnitId);
            MoPubManager.RewardedVideoLoaded(adUnitId);
        });
    }

    public static bool HasRewardedVideo(string adUnitId)
    {
        return ready.Contains(adUnitId);
    }

    public static List<MoPubBase.Reward> GetAvailableRewards(string adUnitId)
    {
        return new List<MoPubBase.Reward>();
    }

    // Next frame the player has watched the whole video (the reward event, then the closed one), or closed it early.
    public static void ShowRewardedVideo(string adUnitId, string customData)
    {
        if (Show("rewarded", adUnitId))
        {
            bool watched = !ClosesRewardedEarly;
            PlayerLoop.Schedule(() =>
            {
                if (watched)
                {
                    // No reward is set up for the unit (GetAvailableRewards lists none): no label, no amount.
                    MoPubManager.RewardedVideoReceivedReward(adUnitId, "", 0f);
                }
                MoPubManager.RewardedVideoClosed(adUnitId);
            });
        }
    }

    private static bool Show(string kind, string adUnitId)
    {
        if (!ready.Remove(adUnitId))
        {
            Debug.Log("MoPub: no " + kind + " ad ready for " + adUnitId);
            return false;
        }
        Debug.Log("MoPub: showing " + kind + " ad " + adUnitId);
        shown.Add(kind);
        return true;
    }
}
