// Stand-in for UnityEngine.PlayerPrefs: a key/value map kept in one file in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Loads the JSON file once into cache; clearing cache, as setting Host.DataPath does, forces a
    /// reload.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, string> cache;

        static string FilePath
        {
            get { return Path.Combine(Host.DataPath, "PlayerPrefs.json"); }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (cache == null)
                    cache = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                return cache;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string v) ? v : defaultValue;
        }

        // Written through to the file at once, so a save survives a restart.
        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }
}
