/*
 * Shows ads through one scene-level controller. On Start it initializes the ad SDK with a list of
 * mediated networks and loads plugins for the banner, interstitial and rewarded units. Once the
 * SDK reports it is initialized, it requests interstitial and rewarded ads and shows the banner,
 * as the GameSettings flags allow. Interstitials are gated by a play-time timer that Update
 * accumulates and ShowInterstitial resets, with the rule chosen by InterstitialType; Awake,
 * OnApplicationPause and each shown interstitial change that type. A rewarded callback is stored
 * on show and runs on close only if the reward event came first, and failed loads are retried
 * after three seconds.
 */
using System;
using UnityEngine;

public class AdsController : MonoBehaviour {

    /// <summary>
    /// Awake sets this to the most recently awakened controller, so it is null for any caller that
    /// runs before that Awake.
    /// </summary>
    public static AdsController Instance { get; private set; }

    /// <summary>
    /// Each array holds one unit. The plugin loaders in InitializeSdk take the whole array, while
    /// every request, show and query uses index 0.
    /// </summary>
    private readonly string[] _bannerAdUnits = { "YOUR_BANNER_AD_UNIT_ID" };
    private readonly string[] _interstitialAdUnits = { "YOUR_INTERSTITIAL_AD_UNIT_ID" };
    private readonly string[] _rewardedVideoAdUnits = { "YOUR_REWARDED_VIDEO_AD_UNIT_ID" };

    /// <summary>
    /// Seconds counted by Update while timerEnabled is true, and counting starts immediately.
    /// ShowInterstitial compares it with the delay for the current type and resets it only when an
    /// interstitial is actually shown.
    /// </summary>
    private float timeElapsed = 0;
    private bool timerEnabled = true;
    /// <summary>
    /// Time.realtimeSinceStartup at the last pause, used on resume to measure how long the app was
    /// in the background.
    /// </summary>
    private float pauseTime = 0;

    /// <summary>
    /// A backdrop behind the banner. It is shown when a banner loads and hidden on load failure or
    /// RemoveBanner.
    /// </summary>
    [SerializeField] private GameObject bannerBack;

    /// <summary>
    /// Chooses the rule in ShowInterstitial. Awake sets it, a long background pause switches it to
    /// UserReturn, and every shown interstitial resets it to Regular.
    /// </summary>
    private InterstitialType interstitialType;

    /// <summary>
    /// The callback from the latest successful ShowRewarded call. The close event runs it at most
    /// once and then clears it.
    /// </summary>
    private event Action onRewardedSuccessful;
    /// <summary>
    /// The reward event sets this, and the close event reads and clears it, so a reward is paid
    /// only if it arrived before the close.
    /// </summary>
    private bool rewardReceived;

    /// <summary>
    /// Raised on every rewarded load, including the reloads that follow each close or failure.
    /// </summary>
    public event Action OnRewardedLoaded;

    /// <summary>
    /// Asks the SDK on each read instead of caching, so it reflects consumption by ShowRewarded
    /// straight away.
    /// </summary>
    public bool IsRewardedLoaded { get { return MoPubAndroid.HasRewardedVideo(_rewardedVideoAdUnits[0]); } }
    public bool IsRewardedPlaying { get; private set; }

    #region Unity UI events
    private void Awake()
    {
        Debug.Log("Ads Controller Awake");
        //set instance
        Instance = this;

        // For example, GamesPlayed 0 gives Regular, so the remote AdDelay applies. GamesPlayed 3
        // gives FreshBoot, so the first check uses the 10-second rule.
        if (GameData.Instance.GamesPlayed > 0)
        {
          interstitialType = InterstitialType.FreshBoot;
        }
        else
        {
          interstitialType = InterstitialType.Regular;
        }

        IsRewardedPlaying = false;
    }

    private void Start()
    {
        Debug.Log("Ads Controller Start");
        // The consent UI reports completion through OnConsentDialogShown, which warns, persists
        // the shown flag and may start analytics.
        GdprUI.OnConsentDialogShownEvent += OnConsentDialogShown;

        InitializeSdk();
    }

    private void OnConsentDialogShown()
    {
        Debug.Log("OnConsentDialogShown");
        Debug.Log("AdvertisingConsent: " + GameData.Instance.AdvertisingConsent);
        // The warning check runs before the flag is saved, and analytics start only after saving.
        CheckConsents();
        GameData.Instance.ConsentDialogShown = true;
        GameData.Instance.Save();
        ApplyAnalyticsConsent();
    }

    private void CheckConsents()
    {
        Debug.Log("CheckConsents");
        // Either missing consent triggers the warning; for example, advertising true and analytics
        // false still shows it.
        if (!GameData.Instance.AdvertisingConsent || !GameData.Instance.AnalyticsConsent)
        {
            GdprWarning.Instance.Show();
        }
    }

    private void ApplyAnalyticsConsent() {
        Debug.Log("AnalyticsConsent: " + GameData.Instance.AnalyticsConsent);
        // This is called both after SDK initialization and after the consent dialog, so the three
        // calls below can run more than once in a session; without consent nothing happens.
        if (GameData.Instance.AnalyticsConsent)
        {
            GameAnalyticsSDK.GameAnalytics.SetEnabledEventSubmission(GameData.Instance.AnalyticsConsent);
            TenjinApp.Instance.Connect();
            Fabric.Runtime.Fabric.Initialize();
        }
    }

    void Update()
    {
        if (timerEnabled)
        {
            // Time.deltaTime follows Time.timeScale, so this timer slows or halts when the game's
            // time scale is reduced.
            timeElapsed += Time.deltaTime;
        }
    }

    /// <summary>
    /// Resumes counting without resetting, so time spent while stopped never counts toward the
    /// delay.
    /// </summary>
    public void StartTimer()
    {
        timerEnabled = true;
    }

    public void StopTimer()
    {
        timerEnabled = false;
    }
    #endregion

    private void InitializeSdk()
    {
        Debug.Log("InitializeSdk Ads Controller");
        //initialize
        var initialAdUnit = _bannerAdUnits[0];
        MoPubAndroid.InitializeSdk(new MoPubBase.SdkConfiguration
        {
            AdUnitId = initialAdUnit,
            LogLevel = MoPubBase.LogLevel.MPLogLevelInfo,
            MediatedNetworks = new MoPubBase.MediatedNetwork[]
            {
                new MoPubBase.SupportedNetwork.AdMob(),
                new MoPubBase.SupportedNetwork.Tapjoy(),
                new MoPubBase.SupportedNetwork.AppLovin(),
                new MoPubBase.SupportedNetwork.AdColony(),
                new MoPubBase.SupportedNetwork.Chartboost(),
                new MoPubBase.SupportedNetwork.Facebook(),
                new MoPubBase.SupportedNetwork.IronSource(),
                new MoPubBase.SupportedNetwork.OnebyAOL(),
                new MoPubBase.SupportedNetwork.Unity(),
                new MoPubBase.SupportedNetwork.Vungle()
            }
        });
        // Plugins are loaded here, but no ad is requested until OnSdkInitializedEvent fires.
        MoPubAndroid.LoadBannerPluginsForAdUnits(_bannerAdUnits);
        MoPubAndroid.LoadInterstitialPluginsForAdUnits(_interstitialAdUnits);
        MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(_rewardedVideoAdUnits);
    }

    private void LoadInterstitial()
    {
        Debug.Log("LoadInterstitial");
        // This only requests an ad. It runs at SDK init, on dismissal and three seconds after a
        // failure, and ShowInterstitial displays the ad once it is ready.
        MoPubAndroid.RequestInterstitialAd(_interstitialAdUnits[0], string.Empty, string.Empty);
    }

    private void LoadRewardedAd()
    {
        Debug.Log("LoadRewardedAd");
        // Runs at SDK init, after every close and three seconds after each failure, so a video is
        // normally being fetched or ready.
        MoPubAndroid.RequestRewardedVideo(_rewardedVideoAdUnits[0],
            null,
            null,
            null,
            99999d,
            99999d,
            null);
    }

    public void ShowBanner()
    {
        // With NoAds set, the banner is neither created nor shown, and bannerBack is left
        // unchanged.
        if(!GameManager.Instance.NoAds) {
            MoPubAndroid.CreateBanner(_bannerAdUnits[0], MoPubBase.AdPosition.BottomCenter);
            MoPubAndroid.ShowBanner(_bannerAdUnits[0], /* show */ true);
        }
    }

    public void ShowRewarded(Action onSuccessful)
    {
        Debug.Log("ShowRewarded");
        // If the SDK isn't ready or no video is loaded, nothing happens: the callback is never
        // stored or called, and IsRewardedPlaying stays false.
        if (MoPubAndroid.IsSdkInitialized && MoPubAndroid.HasRewardedVideo(_rewardedVideoAdUnits[0]))
        {
            // This replaces any earlier pending callback.
            onRewardedSuccessful = onSuccessful;
            IsRewardedPlaying = true;
            MoPubAndroid.ShowRewardedVideo(_rewardedVideoAdUnits[0], null);
        }
    }

    public void ShowInterstitial()
    {
        Debug.Log("ShowInterstitial");
        Debug.Log("InterstitialType: " + interstitialType);
        // If any of these three checks fails, the method returns with the timer and type
        // untouched.
        if (MoPubAndroid.IsSdkInitialized && MoPubAndroid.IsInterstitialReady(_interstitialAdUnits[0]) && !GameManager.Instance.NoAds)
        {
            bool flag = false;

            switch (interstitialType)
            {
                case InterstitialType.Regular:
                    // For example, with AdDelay 30 and timeElapsed 25 nothing shows and the timer
                    // keeps running; a call at 31 shows the ad and resets the timer.
                    if (timeElapsed >= RemoteConfig.Instance.AdDelay)
                    {
                        flag = true;
                    }
                    break;
                case InterstitialType.FreshBoot:
                    // This shows after 10 seconds of timer, or at once when SessionCrashed equals
                    // 2, whatever the timer reads.
                    if (timeElapsed >= 10f || GameManager.Instance.SessionCrashed == 2)
                    {
                        flag = true;
                    }
                    break;
                case InterstitialType.UserReturn:
                    // UserReturn ignores the timer entirely.
                    flag = true;
                    break;
            }
            Debug.Log("ShowInterstitial with flag = " + flag);
            
            if (flag)
            {
                // The reset and the type change happen only when an ad is shown. For example, if
                // UserReturn is set but no interstitial is ready, the type stays UserReturn and
                // the next successful call skips the wait.
                timeElapsed = 0f;
                MoPubAndroid.ShowInterstitialAd(_interstitialAdUnits[0]);
                interstitialType = InterstitialType.Regular;
            }
        }
    }

    public void RemoveBanner()
    {
        //destroy the banner
        MoPubAndroid.DestroyBanner(_bannerAdUnits[0]);
        bannerBack.SetActive(false);
    }

    void OnApplicationPause(bool pause)
    {
        Debug.Log("OnApplicationPause: " + pause);
        Debug.Log("pauseTime: " + pauseTime);
        Debug.Log("realtimeSinceStartup: " + Time.realtimeSinceStartup);
        if (!pause)
        {
            // Realtime ignores timeScale. For example, a pause at 100 s and a resume at 170 s give
            // 70 s, which meets the 60-second rule.
            float timeSpentInBackground = Time.realtimeSinceStartup - pauseTime;
            // FreshBoot is left alone here, so a resume cannot override the first-launch rule.
            if (interstitialType != InterstitialType.FreshBoot && GameSettings.Instance.UserReturnIntersitital && timeSpentInBackground >= 60f)
            {
                interstitialType = InterstitialType.UserReturn;
                ShowInterstitial();
            }
        }
        else
        {
            pauseTime = Time.realtimeSinceStartup;
        }
    }

    void OnEnable()
    {
        Debug.Log("AdsController OnEnable");
        //attach listeners
        MoPubManager.OnSdkInitializedEvent += OnSdkInitializedEvent;
        MoPubManager.OnConsentStatusChangedEvent += OnConsentStatusChangedEvent;
        MoPubManager.OnConsentDialogLoadedEvent += OnConsentDialogLoadedEvent;
        MoPubManager.OnConsentDialogFailedEvent += OnConsentDialogFailedEvent;
        MoPubManager.OnConsentDialogShownEvent += OnConsentDialogShownEvent;

        MoPubManager.OnAdLoadedEvent += OnAdLoadedEvent;
        MoPubManager.OnAdFailedEvent += OnAdFailedEvent;

        MoPubManager.OnInterstitialLoadedEvent += OnInterstitialLoadedEvent;
        MoPubManager.OnInterstitialFailedEvent += OnInterstitialFailedEvent;
        MoPubManager.OnInterstitialDismissedEvent += OnInterstitialDismissedEvent;

        MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoLoadedEvent;
        MoPubManager.OnRewardedVideoFailedEvent += OnRewardedVideoFailedEvent;
        MoPubManager.OnRewardedVideoFailedToPlayEvent += OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent += OnRewardedVideoClosedEvent;
    }

    void OnDisable()
    {
        Debug.Log("AdsController OnDisable");
        //remove listeners
        MoPubManager.OnSdkInitializedEvent -= OnSdkInitializedEvent;
        MoPubManager.OnConsentStatusChangedEvent -= OnConsentStatusChangedEvent;
        MoPubManager.OnConsentDialogLoadedEvent -= OnConsentDialogLoadedEvent;
        MoPubManager.OnConsentDialogFailedEvent -= OnConsentDialogFailedEvent;
        MoPubManager.OnConsentDialogShownEvent -= OnConsentDialogShownEvent;

        MoPubManager.OnAdLoadedEvent -= OnAdLoadedEvent;
        MoPubManager.OnAdFailedEvent -= OnAdFailedEvent;

        MoPubManager.OnInterstitialLoadedEvent -= OnInterstitialLoadedEvent;
        MoPubManager.OnInterstitialFailedEvent -= OnInterstitialFailedEvent;
        MoPubManager.OnInterstitialDismissedEvent -= OnInterstitialDismissedEvent;

        MoPubManager.OnRewardedVideoLoadedEvent -= OnRewardedVideoLoadedEvent;
        MoPubManager.OnRewardedVideoFailedEvent -= OnRewardedVideoFailedEvent;
        MoPubManager.OnRewardedVideoFailedToPlayEvent -= OnRewardedVideoFailedToPlayEvent;
        MoPubManager.OnRewardedVideoReceivedRewardEvent -= OnRewardedVideoReceivedRewardEvent;
        MoPubManager.OnRewardedVideoClosedEvent -= OnRewardedVideoClosedEvent;
    }

    #region MoPub Events
    //sdk events
    private void OnSdkInitializedEvent(string adUnitId)
    {
        MoPubSDKLog("Mopub Sdk Initialized");
        //INIT INTERSTITIAL
        if (GameSettings.Instance.InterstitialEnabled)
        {
            // These flags are read only here, so a unit disabled at init is never requested.
            LoadInterstitial();
        }
        //INIT REWARDED
        if (GameSettings.Instance.RewardedEnabled) {
            LoadRewardedAd();
        }
        //BANNER
        if(GameSettings.Instance.BannerEnabled)
        {
            ShowBanner();
        }
        // Consent is applied again here because the dialog path may not have run.
        ApplyAnalyticsConsent();
    }

    private void OnConsentStatusChangedEvent(MoPubBase.Consent.Status oldStatus, MoPubBase.Consent.Status newStatus, bool canCollectPersonalInfo)
    {
        MoPubSDKLog("newStatus:" + newStatus + " canCollectPersonalInfo:" + canCollectPersonalInfo);
    }
    private void OnConsentDialogLoadedEvent()
    {
        MoPubSDKLog("ConsentDialogLoaded");
    }
    private void OnConsentDialogFailedEvent(string err)
    {
        MoPubSDKLog("OnConsentDialogFailedEvent:" + err);
    }
    private void OnConsentDialogShownEvent()
    {
        MoPubSDKLog("OnConsentDialogShownEvent");
    }

    private void OnAdLoadedEvent(string adUnitId, float height)
    {
        MoPubSDKLog("BannerLoaded: " + adUnitId + " height=" + height);

        // The backdrop appears only for a loaded banner with NoAds off and BannerBackEnabled on.
        if (!GameManager.Instance.NoAds && GameSettings.Instance.BannerBackEnabled)
        {
            bannerBack.SetActive(true);
        }
    }

    private void OnAdFailedEvent(string adUnitId, string error)
    {
        MoPubSDKLog("AdFailed: " + error);
        bannerBack.SetActive(false);
    }

    //interstitial
    private void OnInterstitialLoadedEvent(string adUnitId)
    {
        MoPubSDKLog("OnInterstitialLoadedEvent: " + adUnitId);
    }
    private void OnInterstitialFailedEvent(string adUnitId, string error)
    {
        MoPubSDKLog("load interstitial: " + adUnitId + " Error: " + error);
        Debug.Log(String.Format("OnRewardedAdFailedEvent: {0} {1}", adUnitId, error));
        IsRewardedPlaying = false;
        // Invoke finds the method by its string name, so renaming LoadInterstitial breaks this
        // retry without a compile error. Repeated failures keep retrying every three seconds.
        Invoke("LoadInterstitial", 3f);
    }
    private void OnInterstitialDismissedEvent(string adUnitId)
    {
        MoPubSDKLog("AdDismissed: " + adUnitId);
        // Fetches the next interstitial so one is ready for the following ShowInterstitial.
        LoadInterstitial();
    }

    //rewarded
    private void OnRewardedVideoLoadedEvent(string adUnitId)
    {
        var availableRewards = MoPubAndroid.GetAvailableRewards(adUnitId);
        MoPubSDKLog("Rewarded loaded: " + adUnitId + " LoadAvailableRewards: " + availableRewards);

        // The event is null until something subscribes.
        if (OnRewardedLoaded != null)
        {
            OnRewardedLoaded();
        }
    }
    private void OnRewardedVideoFailedEvent(string adUnitId, string error)
    {
        MoPubSDKLog("adUnitId: " + adUnitId + " load rewarded video: " + error);
        Debug.Log(String.Format("OnRewardedAdFailedEvent: {0} {1}", adUnitId, error));
        IsRewardedPlaying = false;
        // Same name-based retry as for interstitials, repeating every three seconds while loads
        // fail.
        Invoke("LoadRewardedAd", 3f);
    }
    private void OnRewardedVideoFailedToPlayEvent(string adUnitId, string error)
    {
        MoPubSDKLog("adUnitId: " + adUnitId + " play rewarded video: " + error);
        Debug.Log(String.Format("OnRewardedAdFailedEvent: {0} {1}", adUnitId, error));
        IsRewardedPlaying = false;
        // A playback failure also triggers a fresh request, and the stored callback stays pending.
        Invoke("LoadRewardedAd", 3f);
    }
    private void OnRewardedVideoReceivedRewardEvent(string adUnitId, string label, float amount)
    {
        MoPubSDKLog("OnRewardedVideoReceivedRewardEvent: " + adUnitId);
        // The reward is only flagged here; the callback waits for the close event.
        rewardReceived = true;
    }
    private void OnRewardedVideoClosedEvent(string adUnitId)
    {
        MoPubSDKLog("OnRewardedVideoClosedEvent: " + adUnitId);
        // Fires on every close; the reward is granted only when the video was watched through.
        if (rewardReceived && onRewardedSuccessful != null)
        {
            onRewardedSuccessful();
        }
        // Cleared whether or not the reward was paid, so an old callback cannot fire for a later
        // video.
        onRewardedSuccessful = null;
        rewardReceived = false;
        IsRewardedPlaying = false;
        // Requests the next video immediately so IsRewardedLoaded can become true again.
        LoadRewardedAd();
    }
    #endregion

    private void MoPubSDKLog(string logs)
    {
        Debug.Log("MoPubSDKLog: " + logs);
    }


    /// <summary>
    /// Regular waits for the remote AdDelay, FreshBoot waits 10 seconds or the crash condition, and
    /// UserReturn shows without waiting.
    /// </summary>
    private enum InterstitialType {
        Regular = 0,
        FreshBoot,
        UserReturn
    }
}
