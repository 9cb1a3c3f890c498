/// <summary>
/// The game's feature switches: every feature on, the no-ads override off.
/// </summary>
public class GameSettings
{
    /// <summary>
    /// Filled on the first read of Instance, and every later read returns that same object.
    /// </summary>
    static GameSettings _instance;

    public static GameSettings Instance
    {
        get
        {
            // Made lazily, so the defaults below hold until code changes the public fields on this
            // one shared object.
            if (_instance == null)
            {
                _instance = new GameSettings();
            }

            return _instance;
        }
    }

    public bool ReviveEnabled = true;
    public bool NoAdsEnabled = false;
    public bool VipModeEnabled = true;
    public bool LevelOverRewardEnabled = true;
    public bool VipReminderEnabled = true;
    public bool InterstitialEnabled = true;
    public bool RewardedEnabled = true;
    public bool BannerEnabled = true;
    public bool BannerBackEnabled = true;
    public bool UserReturnIntersitital = true;
}
