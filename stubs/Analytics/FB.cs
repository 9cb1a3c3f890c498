// Stand-in for the Facebook SDK (analytics service, not rebuilt): logs the app events the game sends.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        private static readonly List<string> sent = new List<string>();

        static FB()
        {
            PlayerLoop.Resetting += () => { sent.Clear(); IsInitialized = false; };
        }

        public static bool IsInitialized { get; private set; }

        // The app events sent so far.
        public static IReadOnlyList<string> Sent { get { return sent; } }

        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            Debug.Log("Facebook: initialised");
            onInitComplete();
        }

        public static void LogAppEvent(string logEvent)
        {
            sent.Add(logEvent);
            Debug.Log("Facebook: app event " + logEvent);
        }
    }
}
