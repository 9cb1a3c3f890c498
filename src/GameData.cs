/*
 * Holds the player's persistent progress and settings as one lazily loaded singleton, stored as a
 * single JSON string in PlayerPrefs. Instance loads or creates the object on first access.
 * Mutators change fields and raise events, but only some of them call Save, so callers of the
 * others must save themselves. The bottlesStates list keeps one entry per EBottleType value,
 * holding the unlock flag and ad count, and is topped up on load when enum values are missing from
 * it.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

public class GameData {
    public int Gems;
    public int CurrentLevel;
    public int GamesPlayed;
    public bool FirstTimePurchased;
    public int LastMaxReward;
    public bool PremiumMode;
    public bool ConsentDialogShown;
    public bool AnalyticsConsent;
    public bool AdvertisingConsent;

    private EBottleType currentBottle;

    static string version = "001";
    /// <summary>
    /// The PlayerPrefs key includes version, so changing it makes the game ignore saves written
    /// under the old key and start fresh.
    /// </summary>
    static string blockName = typeof(GameData).FullName + "_save_v" + version;
    
    public List<BottleStateData> bottlesStates;

    private void Init() {
        Gems = 0;
        LastDailyActivity = DateTime.Now;
        isDailyUpdateNeeded = true;
        OfflineLevel = 1;

        InitBottlesStates();
    }

    /// <summary>
    /// Rebuilds the list with one entry per EBottleType value, in enum order, with only
    /// BottleDefault unlocked.
    /// </summary>
    void InitBottlesStates() {
        bottlesStates = new List<BottleStateData>();

        foreach (var bottleType in Enum.GetValues(typeof(EBottleType)))
        {
            BottleStateData data = new BottleStateData();

            data.bottleType = (EBottleType) bottleType;

            if (data.bottleType == EBottleType.BottleDefault) {
                data.isUnlocked = true;
            }

            bottlesStates.Add(data);
        }
    }


    #region OLD_Bottles_Debug
    
    /// <summary>
    /// Appends an entry for each enum value missing from a loaded list, locked except
    /// BottleDefault, so saves made before a bottle type existed gain it; existing entries are
    /// untouched.
    /// </summary>
    void CheckBottlesStates() {
        if (bottlesStates == null) {
            return;
        }
        
        foreach (var bottleType in Enum.GetValues(typeof(EBottleType)))
        {
            if (bottlesStates.Find(x => x.bottleType == (EBottleType) bottleType ) == null) {
                BottleStateData data = new BottleStateData();

                data.bottleType = (EBottleType) bottleType;

                if (data.bottleType == EBottleType.BottleDefault) {
                    data.isUnlocked = true;
                }

                bottlesStates.Add(data);
            }
        }
    }
    #endregion



    private bool soundIsOn = true;
    public bool vibroIsOn = true;
    public DateTime LastDailyActivity = DateTime.Now;
    public bool isDailyUpdateNeeded = true;
    public event Action OnSoundStateChanged;
    public event Action OnCurrentBottleChanged;
    public event Action<int> OnAddGems;
    public event Action<int> OnDeductGems;
    public event Action<int> OnChangeGems;
    public event Action OnDisableAds;
    public event Action<bool> OnChangeVip;
    public event Action<bool> OnVipModeChanged;
    public int OfflineLevel = 1;

    protected GameData() {
    }

    public EBottleType CurrentBottle
    {
        get => currentBottle;
        set
        {
            currentBottle = value;
            OnCurrentBottleChanged?.Invoke();
        }
    }

    static GameData _instance;

    public static GameData Instance {
        get {
            if (_instance == null) {
                _instance = LoadOrCreate();
            }

            return _instance;
        }
    }

    public bool IsSubscriptionPaid { get; set; }
    
    public bool NoAds { get; set; }
    
    public bool IsVip { get; set; }
    
    public bool IsNeedShowShopVip { get; set; }
    
    private bool vipModeEnabled;
    public bool VipModeEnabled
    {
        get => vipModeEnabled;
        set
        {
            vipModeEnabled = value;
            OnVipModeChanged?.Invoke(vipModeEnabled);
        }
    }
    
    public bool SoundIsOn {
        get => soundIsOn;
        set {
            soundIsOn = value;
            OnSoundStateChanged?.Invoke();
        }
    }

    /// <summary>
    /// Swaps in a new initialized instance and saves it; handlers subscribed to the previous
    /// instance's events stay attached to that previous object.
    /// </summary>
    public void Reset() {
        _instance = new GameData();
        _instance.Init();
        _instance.Save();
    }
    
    public void Save() {
        // Newtonsoft writes public fields and public properties, so the private backing fields are
        // stored through CurrentBottle, SoundIsOn and VipModeEnabled.
        string dataString = JsonConvert.SerializeObject(this);
        PlayerPrefs.SetString(blockName, dataString);
    }

    static void ProcessData(GameData data) {
    }

    static GameData LoadOrCreate() {
        // With a null default, a missing key yields null and skips straight to creating fresh
        // data.
        string dataString = PlayerPrefs.GetString(blockName, null);

        if (dataString != null) {
            try {
                GameData data = JsonConvert.DeserializeObject<GameData>(dataString);

                // Covers stored JSON that parses to null; the object is rebuilt with Init and
                // saved.
                if (data == null) {
                    data = new GameData();
                    data.Init();
                    data.Save();
                }

                if (data.bottlesStates == null) {
                    data.InitBottlesStates();
                } else {
                    data.CheckBottlesStates();
                }

                ProcessData(data);

                return data;
            } catch (Exception e) {
                Debug.LogException(e);
            }
        }

        // Fresh data is not passed through Init, so it keeps the field initializers: OfflineLevel
        // 1, sound and vibration on, and the current time as last activity.
        GameData freshData = new GameData();

        if (freshData.bottlesStates == null) {
            freshData.InitBottlesStates();
        }
        
        freshData.Save();
        return freshData;
    }

    public BottleStateData GetBottleStateData(EBottleType bottleType) {
        return bottlesStates.Find(x => x.bottleType == bottleType);
    }

    public bool IsBottleUnlocked(EBottleType bottleType) {
        BottleStateData data = bottlesStates.Find(x => x.bottleType == bottleType);
        
        return data != null && data.isUnlocked;
    }

    /// <summary>
    /// An existing entry takes the value as given; a missing one is added, with BottleDefault
    /// forced unlocked. Nothing is saved here.
    /// </summary>
    public void SetIsUnlockedBottle(EBottleType bottleType, bool isUnlocked) {
        BottleStateData data = bottlesStates.Find(x => x.bottleType == bottleType);
        
        if (data != null) {
            data.isUnlocked = isUnlocked;        
        } else {
            data = new BottleStateData();
            data.bottleType = bottleType;
            data.isUnlocked = isUnlocked;

            if (data.bottleType == EBottleType.BottleDefault) {
                data.isUnlocked = true;
            }

            bottlesStates.Add(data);
        }
    }

    public void AllUnlockedBottle(bool isUnlocked) {
        foreach (var bottleState in bottlesStates)
        {
            bottleState.isUnlocked = isUnlocked;        
        }
    }

    /// <summary>
    /// Returns the bottle's new ad count, or 0 when it has no entry; not saved here.
    /// </summary>
    public int IncreaseShowedAdsBottle(EBottleType bottleType) {
        BottleStateData data = bottlesStates.Find(x => x.bottleType == bottleType);

        if (data != null) {
            data.adsShowed++;

            return data.adsShowed;
        }

        return 0;
    }
    
    public void DisableAds() {
        NoAds = true;

        OnDisableAds?.Invoke();
    }

    /// <summary>
    /// Returns early when already VIP, so the events fire once per change. NoAds is left as is,
    /// because GameManager.NoAds already treats IsVip as no ads.
    /// </summary>
    public void EnableVip()
    {
        if (IsVip)
        {
            return;
        }
        
        IsVip = true;
        
        SetIsUnlockedBottle(EBottleType.BottlePremium1, true);
        SetIsUnlockedBottle(EBottleType.BottlePremium2, true);
        SetIsUnlockedBottle(EBottleType.BottlePremium3, true);
        
        OnChangeVip?.Invoke(IsVip);
        OnDisableAds?.Invoke();
    }

    public void DisableVip()
    {
        if (!IsVip)
        {
            return;
        }
        
        IsVip = false;
        // Setting the property raises OnVipModeChanged(false).
        VipModeEnabled = false;

        // With a paid subscription, the premium bottles stay unlocked and ads stay off. Otherwise
        // they are relocked, and a premium current bottle falls back to BottleDefault, which
        // raises OnCurrentBottleChanged.
        if (IsSubscriptionPaid)
        {
            NoAds = true;
        }
        else
        {
            SetIsUnlockedBottle(EBottleType.BottlePremium1, false);
            SetIsUnlockedBottle(EBottleType.BottlePremium2, false);
            SetIsUnlockedBottle(EBottleType.BottlePremium3, false);

            if (IsCurrentBottlePremium())
            {
                CurrentBottle = EBottleType.BottleDefault;
            }
        }
        
        AdsController.Instance.ShowBanner();

        OnChangeVip?.Invoke(IsVip);
    }

    private bool IsCurrentBottlePremium()
    {
        return  currentBottle == EBottleType.BottlePremium1 || currentBottle == EBottleType.BottlePremium2 ||
                currentBottle == EBottleType.BottlePremium3;
    }

    public void AddGems(int amountToAdd) {
        // Zero or negative amounts return without saving or raising events.
        if (amountToAdd <= 0) {
            return;
        }

        Gems += amountToAdd;
        // Saved before the events fire, so handlers read the updated Gems. For example, 40 gems
        // plus 25 raises OnAddGems(25) and then OnChangeGems(65).
        Save();
        
        OnAddGems?.Invoke(amountToAdd);
        OnChangeGems?.Invoke(Gems);
    }

    public bool DeductGems(int amountToDeduct) {
        // An insufficient balance returns false and changes nothing; an exact match leaves 0 and
        // succeeds.
        if (amountToDeduct > Gems) {
            return false;
        }
        
        Gems -= amountToDeduct;
        Save();
        
        OnDeductGems?.Invoke(amountToDeduct);
        OnChangeGems?.Invoke(Gems);

        return true;
    }

    public void UpdateLastActivityTime() {
        // Stamps the activity time only once, until IsDailyUpdateNeeded(true) re-arms the flag.
        if (isDailyUpdateNeeded) {
            LastDailyActivity = DateTime.Now;
            isDailyUpdateNeeded = false;
            Save();
        }
    } 

    public void IsDailyUpdateNeeded(bool isNeeded) {
        isDailyUpdateNeeded = isNeeded;
        Save();
    }
}
