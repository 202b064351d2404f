using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace ZBS
{
    /// <summary>
    /// The game's saved data, kept in PlayerPrefs under the caller's key. Every Set writes the value
    /// at once; save = true then writes PlayerPrefs to disk, save = false leaves that to the next
    /// Save() (Game saves every 180 s and on pause).
    /// Ints and floats are plain PlayerPrefs values; longs, DateTimes and int lists are strings;
    /// bools are ints 1/0; objects are JSON with their type names, so GetObject gives back the runtime
    /// type that was written.
    /// </summary>
    public static class PPE
    {
        // [Serializable] classes are written field by field, as Unity serialises them.
        private static readonly JsonSerializerSettings m_jsonSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.All,
            ContractResolver = new DefaultContractResolver { IgnoreSerializableAttribute = false }
        };

        public static void Save()
        {
            PlayerPrefs.Save();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetInt(string key, int value, bool save = true)
        {
            PlayerPrefs.SetInt(key, value);
            OnSet(save);
        }

        public static long GetLong(string key, long defaultValue = 0)
        {
            if (long.TryParse(PlayerPrefs.GetString(key, string.Empty), out long value))
            {
                return value;
            }
            return defaultValue;
        }

        public static void SetLong(string key, long value, bool save = true)
        {
            PlayerPrefs.SetString(key, value.ToString());
            OnSet(save);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            return PlayerPrefs.GetFloat(key, defaultValue);
        }

        public static void SetFloat(string key, float value, bool save = true)
        {
            PlayerPrefs.SetFloat(key, value);
            OnSet(save);
        }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string key, bool value, bool save = true)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
            OnSet(save);
        }

        /// <summary>
        /// DateTime.MinValue when the key is absent. The kind (local or UTC) is kept.
        /// </summary>
        public static DateTime GetDateTime(string key)
        {
            if (long.TryParse(PlayerPrefs.GetString(key, string.Empty), out long binary))
            {
                return DateTime.FromBinary(binary);
            }
            return DateTime.MinValue;
        }

        public static void SetDateTime(string key, DateTime value, bool save = true)
        {
            PlayerPrefs.SetString(key, value.ToBinary().ToString());
            OnSet(save);
        }

        /// <summary>
        /// A new list each call; empty, never null, when the key is absent.
        /// </summary>
        public static List<int> GetIntList(string key)
        {
            List<int> list = new List<int>();
            string text = PlayerPrefs.GetString(key, string.Empty);
            if (text.Length > 0)
            {
                foreach (string item in text.Split(','))
                {
                    list.Add(int.Parse(item));
                }
            }
            return list;
        }

        public static void SetIntList(string key, List<int> value, bool save = true)
        {
            PlayerPrefs.SetString(key, value == null ? string.Empty : string.Join(",", value));
            OnSet(save);
        }

        /// <summary>
        /// A new object read from the saved JSON, of the type that was written; defaultValue when the
        /// key is absent or its entry can't be read.
        /// </summary>
        public static object GetObject(string key, object defaultValue = null)
        {
            if (!PlayerPrefs.HasKey(key))
            {
                return defaultValue;
            }
            string json = PlayerPrefs.GetString(key, string.Empty);
            try
            {
                object value = JsonConvert.DeserializeObject(json, m_jsonSettings);
                return value ?? defaultValue;
            }
            catch (JsonException e)
            {
                Debug.LogError("PPE: entry " + key + " can't be read: " + e.Message);
                return defaultValue;
            }
        }

        /// <summary>
        /// Writes the object as it is now; later changes to it are saved by the next SetObject.
        /// </summary>
        public static void SetObject(string key, object value, bool save = true)
        {
            PlayerPrefs.SetString(key, JsonConvert.SerializeObject(value, m_jsonSettings));
            OnSet(save);
        }

        private static void OnSet(bool save)
        {
            if (save)
            {
                PlayerPrefs.Save();
            }
        }
    }
}
