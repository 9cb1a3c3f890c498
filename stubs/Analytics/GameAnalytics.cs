// Stand-in for the GameAnalytics SDK (analytics service, not rebuilt): logs the events the game sends while submission is on.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAProgressionStatus { Start, Complete, Fail }

    public static class GameAnalytics
    {
        private static readonly List<string> sent = new List<string>();
        private static bool submission = true;

        static GameAnalytics()
        {
            PlayerLoop.Resetting += () => { sent.Clear(); submission = true; };
        }

        // The events sent so far, e.g. "Start:Level-3".
        public static IReadOnlyList<string> Sent { get { return sent; } }

        public static void SetEnabledEventSubmission(bool flag)
        {
            submission = flag;
            Debug.Log("GameAnalytics: event submission " + (flag ? "on" : "off"));
        }

        public static void Initialize()
        {
            Debug.Log("GameAnalytics: initialised");
        }

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01)
        {
            if (submission)
            {
                sent.Add(progressionStatus + ":" + progression01);
                Debug.Log("GameAnalytics: progression " + progressionStatus + " " + progression01);
            }
        }
    }
}
