// Stand-in for UnityEngine.PlayerPrefs (Unity can't be had here): string keys kept in PlayerPrefs.json under
// Application.persistentDataPath, read when first needed and written on every set and on Save.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                try { prefs = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : null; }
                catch (System.Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
                return prefs ??= new Dictionary<string, string>();
            }
        }

        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static string GetString(string key) => Prefs.TryGetValue(key, out var v) ? v : "";
        public static void SetString(string key, string value) { Prefs[key] = value ?? ""; Save(); }
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs, Formatting.Indented));

        /// <summary>Forgets the cached values (the file stays; tests delete it or use a fresh data folder).</summary>
        internal static void Reset() => prefs = null;
    }
}
