// Stand-in for the Unity engine (not the engine): PlayerPrefs kept in memory and written to a file in
// EngineHost.DataFolder on Save(); read back from that file after a restart (EngineHost.Reset).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // Each value is kept with a type mark: "i:", "f:" or "s:".
        static Dictionary<string, string> s_values;

        static string FilePath { get { return Path.Combine(EngineHost.DataFolder, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (s_values == null)
                    s_values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                return s_values;
            }
        }

        static string Get(string key, string mark)
        {
            return Values.TryGetValue(key, out string v) && v.StartsWith(mark) ? v.Substring(2) : null;
        }

        public static void SetInt(string key, int value) { Values[key] = "i:" + value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Values[key] = "f:" + value.ToString("R", CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { Values[key] = "s:" + value; }

        public static int GetInt(string key, int defaultValue = 0)
        {
            string v = Get(key, "i:");
            return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            string v = Get(key, "f:");
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, "s:") ?? defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        /// <summary>
        /// Only this call writes the file, so values set without it are lost at a restart; Unity
        /// also writes PlayerPrefs to disk when the application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(EngineHost.DataFolder);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        internal static void Reset() { s_values = null; }
    }
}
