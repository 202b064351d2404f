/*
 * Extension helpers for SimpleJson.JsonObject. They build one from a string-keyed dictionary and
 * read typed values by key. The scalar getters return a default when obj is null or the key is
 * missing or null. GetJson and the non-generic GetArray instead store an empty container under a
 * missing key and return it. A value of the wrong type is handled differently per getter: GetJson
 * and both GetArray methods log it and return an empty result, while the others throw.
 */
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

namespace Ohayoo.SimpleJson
{
    public static class JsonExt
    {
        /// <summary>
        /// A null dictionary gives an empty JsonObject rather than null. Each entry is copied
        /// across as a key and value pair.
        /// </summary>
        public static SimpleJson.JsonObject ToJson(this Dictionary<string, object> dic)
        {
            SimpleJson.JsonObject json = new SimpleJson.JsonObject();
            if (dic == null)
            {
                return json;
            }

            foreach (var kvp in dic)
            {
                json.Add(kvp.Key, kvp.Value);
            }

            return json;
        }

        public static string ToJsonString(this Dictionary<string, object> dic)
        {
            return dic.ToJson().ToString();
        }

        /// <summary>
        /// Any non-null value is turned into text with ToString, so the number 5 gives "5". A
        /// missing key, a null value or an empty result all yield defaultVal.
        /// </summary>
        public static string GetString(this SimpleJson.JsonObject obj, string key, string defaultVal = "")
        {
            string ret = defaultVal;
            if (obj != null && obj.ContainsKey(key) && obj[key] != null)
            {
                string value = obj[key].ToString();
                if (!string.IsNullOrEmpty(value))
                {
                    ret = value;
                }
            }

            return ret;
        }

        /// <summary>
        /// True only for a key present with a null value. A missing key or a null obj gives false,
        /// which tells an explicit null apart from an absent key.
        /// </summary>
        public static bool IsNull(this SimpleJson.JsonObject obj, string key)
        {
            if (obj != null && obj.ContainsKey(key) && obj[key] == null)
            {
                return true;
            }

            return false;
        }

        public static long GetLong(this SimpleJson.JsonObject obj, string key, long defaultVal = 0)
        {
            if (obj != null && obj.ContainsKey(key) && obj[key] != null)
            {
                // Convert throws on a value it cannot convert, such as a non-numeric string. In
                // that case there is no fallback to defaultVal.
                return System.Convert.ToInt64(obj[key]);
            }

            return defaultVal;
        }

        public static int GetInt(this SimpleJson.JsonObject obj, string key, int defaultVal = 0)
        {
            if (obj != null && obj.ContainsKey(key) && obj[key] != null)
            {
                // Convert.ToInt32 rounds halves to even, so 2.5 gives 2 and 3.5 gives 4. It throws
                // OverflowException for a number beyond int range.
                return System.Convert.ToInt32(obj[key]);
            }

            return defaultVal;
        }

        public static float GetFloat(this SimpleJson.JsonObject obj, string key, float defaultVal = 0)
        {
            if (obj != null && obj.ContainsKey(key) && obj[key] != null)
            {
                return System.Convert.ToSingle(obj[key]);
            }

            return defaultVal;
        }

        public static double GetDouble(this SimpleJson.JsonObject obj, string key, double defaultVal = 0)
        {
            if (obj != null && obj.ContainsKey(key) && obj[key] != null)
            {
                return System.Convert.ToDouble(obj[key]);
            }

            return defaultVal;
        }

        public static SimpleJson.JsonObject GetJson(this SimpleJson.JsonObject obj, string key)
        {
            if (obj == null)
            {
                Debug.LogError("GetJson on null!!");
                return new SimpleJson.JsonObject();
            }

            // Unlike the numeric getters, a missing or null key is filled in here. An empty
            // JsonObject is stored under key in obj and returned, so later writes to it land in
            // obj.
            if (obj.ContainsKey(key) && obj[key] != null)
            {
                SimpleJson.JsonObject ret;
                try
                {
                    ret = (SimpleJson.JsonObject) obj[key];
                }
                catch (System.Exception exc)
                {
                    // A value of another type is logged with its type name and text. It is then
                    // replaced by a fresh object that is not stored in obj.
                    string typeName = obj[key].GetType().Name;
                    Debug.LogError(exc.Message);
                    Debug.LogError("'" + key + "' is type of: " + typeName);
                    Debug.LogError(obj[key].ToString());
                    ret = new SimpleJson.JsonObject();
                }

                return ret;
            }
            else
            {
                var retj = new SimpleJson.JsonObject();
                obj[key] = retj;
                return retj;
            }
        }

        public static SimpleJson.JsonArray GetArray(this SimpleJson.JsonObject obj, string key)
        {
            // Follows the same pattern as GetJson, but for arrays: a missing or null key gets an
            // empty JsonArray stored in obj, and a value of the wrong type is logged and swapped
            // for an unstored empty array.
            if (obj.ContainsKey(key) && obj[key] != null)
            {
                SimpleJson.JsonArray ret;
                try
                {
                    ret = (SimpleJson.JsonArray) obj[key];
                }
                catch (System.Exception exc)
                {
                    string typeName = obj[key].GetType().Name;
                    Debug.LogError(exc.Message);
                    Debug.LogError("'" + key + "' is type of: " + typeName);
                    Debug.LogError(obj[key].ToString());
                    ret = new SimpleJson.JsonArray();
                }

                return ret;
            }
            else
            {
                var retj = new SimpleJson.JsonArray();
                obj[key] = retj;
                return retj;
            }
        }

        public static bool GetBool(this SimpleJson.JsonObject obj, string key, bool defaultValue = false)
        {
            if (obj.ContainsKey(key) && obj[key] != null)
            {
                // This is a direct unboxing cast, so a value stored as anything but bool, such as
                // the string "true", throws InvalidCastException.
                return (bool) obj[key];
            }

            return defaultValue;
        }

        /// <summary>
        /// Built on GetArray, so a missing key also inserts an empty array into obj. Each element
        /// goes through Convert.ChangeType, and one failure discards the whole result. For T as
        /// int, [1, "2"] gives {1, 2}, but [1, "x"] gives an empty array and a plain log message.
        /// </summary>
        public static T[] GetArray<T>(this SimpleJson.JsonObject obj, string key)
        {
            if (obj == null) return new T[] { };
            var arr = obj.GetArray(key);
            T[] res;
            try
            {
                res = new T[arr.Count];
                for (int i = 0; i < arr.Count; i++)
                {
                    res[i] = (T) System.Convert.ChangeType(arr[i], typeof(T));
                }
            }
            catch (System.Exception e)
            {
                Debug.LogFormat("GetArray key:{0} Exception : {1}", key, e);
                return new T[] { };
            }

            return res;
        }
    }
}
