// Stand-in for the Unity engine (no engine on this machine): PlayerPrefs written through to a JSON file.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string path;

        static PlayerPrefs()
        {
            PlayerLoop.Resetting += () => values = null;
        }

        // The file named by PLAYERPREFS_PATH, else playerprefs.json in the working folder; read once after each reset.
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    path = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH");
                    if (string.IsNullOrEmpty(path))
                        path = "playerprefs.json";
                    values = File.Exists(path)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static string GetString(string key, string defaultValue)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }
}
