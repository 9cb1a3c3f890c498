// Stand-in for Firebase Remote Config (the remote config server, not rebuilt): no server here, so the values are the defaults.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.RemoteConfig
{
    public struct ConfigValue
    {
        private readonly string value;

        public ConfigValue(string value) { this.value = value; }

        public string StringValue { get { return value ?? string.Empty; } }

        public long LongValue
        {
            get
            {
                long result;
                return long.TryParse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
            }
        }
    }

    // Fetch callbacks run on thread-pool threads (plain ContinueWith), hence the lock.
    public static class FirebaseRemoteConfig
    {
        private static readonly Dictionary<string, string> defaults = new Dictionary<string, string>();

        static FirebaseRemoteConfig()
        {
            PlayerLoop.Resetting += () => { lock (defaults) defaults.Clear(); };
        }

        public static IEnumerable<string> Keys
        {
            get { lock (defaults) return new List<string>(defaults.Keys); }
        }

        public static void SetDefaults(IDictionary<string, object> values)
        {
            lock (defaults)
            {
                defaults.Clear();
                foreach (var pair in values)
                {
                    defaults[pair.Key] = Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
                }
            }
        }

        public static ConfigValue GetValue(string key)
        {
            string value;
            lock (defaults) defaults.TryGetValue(key, out value);
            return new ConfigValue(value);
        }

        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            return Task.CompletedTask;
        }

        // Nothing was fetched, so nothing is activated and the defaults stay in force.
        public static bool ActivateFetched()
        {
            return false;
        }
    }
}
