// Stand-in for the MoPub ad SDK (ad service, not rebuilt): the configuration and value types the scripts name.
public static class MoPubBase
{
    public enum LogLevel { MPLogLevelInfo }

    public enum AdPosition { BottomCenter }

    public class MediatedNetwork
    {
    }

    public static class SupportedNetwork
    {
        public class AdMob : MediatedNetwork { }
        public class Tapjoy : MediatedNetwork { }
        public class AppLovin : MediatedNetwork { }
        public class AdColony : MediatedNetwork { }
        public class Chartboost : MediatedNetwork { }
        public class Facebook : MediatedNetwork { }
        public class IronSource : MediatedNetwork { }
        public class OnebyAOL : MediatedNetwork { }
        public class Unity : MediatedNetwork { }
        public class Vungle : MediatedNetwork { }
    }

    public struct SdkConfiguration
    {
        public string AdUnitId;
        public LogLevel LogLevel;
        public MediatedNetwork[] MediatedNetworks;
    }

    public static class Consent
    {
        /// <summary>
        /// No values here, unlike the SDK's consent states.
        /// </summary>
        public enum Status { }
    }

    public struct Reward
    {
    }
}
