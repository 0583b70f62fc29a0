// Stand-in for the engine's PlayerPrefs (UnityEngine): kept in a JSON file (env PLAYERPREFS_FILE, default prefs.json).
using System;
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
        static Store store;
        static string path;

        static PlayerPrefs() => Load();

        internal static void Load()
        {
            path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE");
            if (string.IsNullOrEmpty(path)) path = "prefs.json";
            store = new Store();
            try { if (File.Exists(path)) store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store(); }
            catch (Exception ex) { Debug.LogWarning("PlayerPrefs: can't read " + path + ": " + ex.Message); }
        }

        public static void Save()
        {
            try { File.WriteAllText(path, JsonSerializer.Serialize(store, new JsonSerializerOptions { WriteIndented = true })); }
            catch (Exception ex) { Debug.LogWarning("PlayerPrefs: can't write " + path + ": " + ex.Message); }
        }

        static void Remove(string key) { store.ints.Remove(key); store.floats.Remove(key); store.strings.Remove(key); }
        /// <summary>
        /// Each setter writes the whole file at once, while Unity keeps changes in memory and
        /// writes them on Save or when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Remove(key); store.ints[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Remove(key); store.floats[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); store.strings[key] = value ?? ""; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => store.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => store.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => store.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static bool HasKey(string key) => store.ints.ContainsKey(key) || store.floats.ContainsKey(key) || store.strings.ContainsKey(key);
        public static void DeleteAll() { store = new Store(); Save(); }
    }
}
