// Stand-in for the Unity engine: PlayerPrefs, persisted in a file under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Values are loaded once as a JSON map of strings and kept as strings.
    /// </summary>
    public static class PlayerPrefs
    {
        private const string FILE_NAME = "PlayerPrefs.json";
        private static Dictionary<string, string> sValues;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, FILE_NAME); } }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (sValues == null)
                {
                    sValues = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return sValues;
            }
        }

        /// <summary>Drops the cache, so the next access reads the file of the current data path.</summary>
        internal static void Forget() { sValues = null; }

        private static void Set(string key, string value)
        {
            Values[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            // The file is written on every Set, where Unity writes prefs only on Save or at quit.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString()); }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out string v) && v != null ? v : defaultValue;
        }

        public static void SetString(string key, string value) { Set(key, value); }
    }
}
