/*
 * Sends level start, complete and fail events to the analytics SDK, tagged "Level-" plus the
 * current level, and logs Facebook app events at two fixed level values. Initialize runs
 * automatically, with event submission enabled only when analytics consent is stored.
 */
using Facebook.Unity;
using UnityEngine;

public class AppAnalytics
{
  /// <summary>
  /// With no argument Unity calls this after the first scene loads, so GameData.Instance must be
  /// usable by then.
  /// </summary>
  [RuntimeInitializeOnLoadMethod()]
  public static void Initialize() {
    Debug.Log("Init App Analytics");
    GameAnalyticsSDK.GameAnalytics.SetEnabledEventSubmission(GameData.Instance.AnalyticsConsent);
    GameAnalyticsSDK.GameAnalytics.Initialize();
    FB.Init(delegate () {
      Debug.Log("Facebook init completed");
    });
  }

  public static void LevelStart() {
    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "Level-" + GameData.Instance.CurrentLevel);
  }

  public static void LevelFinish() {
    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Complete, "Level-" + GameData.Instance.CurrentLevel);
    // For example, CurrentLevel 24 logs Level_25_Completed, and 49 logs Level_50_Completed.
    if(GameData.Instance.CurrentLevel == 24) {
      LogFacebookEvent("Level_25_Completed");
    }
    if (GameData.Instance.CurrentLevel == 49) {
      LogFacebookEvent("Level_50_Completed");
    }
  }

  private static void LogFacebookEvent(string logEvent) {
    Debug.Log("LogFacebookEvent: " + logEvent);
    // Events sent before FB.Init completes are dropped, not queued.
    if(FB.IsInitialized) {
      FB.LogAppEvent(logEvent);
    }
  }

  public static void LevelFailed() {
    GameAnalyticsSDK.GameAnalytics.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Fail, "Level-" + GameData.Instance.CurrentLevel);
  }
}
