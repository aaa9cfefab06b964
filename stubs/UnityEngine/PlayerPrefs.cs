// Stand-in for UnityEngine.PlayerPrefs: kept in persistentDataPath/PlayerPrefs.json, written by Save and on quit.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store s_Store;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        // loaded on first use (again after EngineLoop.Reset)
        static Store Data
        {
            get
            {
                if (s_Store == null)
                    s_Store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
                return s_Store;
            }
        }

        static void Remove(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        /// <summary>
        /// Unity also has GetInt(key) and GetFloat(key), which give 0 for a missing key. Here a
        /// default must always be passed.
        /// </summary>
        public static int GetInt(string key, int defaultValue) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; }

        public static float GetFloat(string key, float defaultValue) => Data.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetFloat(string key, float value) { Remove(key); Data.floats[key] = value; }

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value; }

        public static void DeleteAll() => s_Store = new Store();

        public static void Save()
        {
            if (s_Store == null) return;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Store));
        }

        internal static void Reset() => s_Store = null;
    }
}
