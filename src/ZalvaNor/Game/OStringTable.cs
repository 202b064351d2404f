/*
 * A static lookup from text ids to strings. It is filled from MetaDataManager's String_Map the
 * first time the class is used, and GetString returns the text, optionally formatted with
 * parameters.
 */
using System;
using System.Collections.Generic;
namespace ZalvaNor.Game
{
    public class OStringTable
    {
        public const string StringTablePath = "StringTable";
        static Dictionary<string, string> _stringTable;
        static OStringTable()
        {
            _stringTable = new Dictionary<string, string>();
            Init();
        }
        /// <summary>
        /// Fills the table only when it is empty, so a lookup after Dispose reloads it. When a TID
        /// appears twice, the first entry is kept and the duplicate is logged.
        /// </summary>
        static void Init()
        {
            if (_stringTable.Count == 0)
            {
                var stringTableData = MetaDataManager.instance.String_Map;
                foreach (var kv in stringTableData)
                {
                    if (_stringTable.ContainsKey(kv.Value.TID))
                    {
                        ADebug.LogE("OStringTable", "Duplicate TID [{0}]", kv.Value.TID);
                        continue;
                    }
                    _stringTable.Add(kv.Value.TID, kv.Value.Str);
                }
            }
        }

        /// <summary>
        /// A null or empty tid returns null, and an unknown tid is returned as is. Without
        /// parameters the stored text skips string.Format, so literal braces survive. For example,
        /// "Coins: {0}" with "5" gives "Coins: 5". If formatting fails, such as "{1}" with one
        /// parameter, the error is logged and the unformatted text is returned.
        /// </summary>
        public static string GetString(string tid, params string[] strParams)
        {
            Init();
            if (string.IsNullOrEmpty(tid))
            {
                return null;
            }
            if (!_stringTable.ContainsKey(tid))
            {
                return tid;
            }

            if (strParams.Length == 0)
            {
                return _stringTable[tid];
            }
            try
            {
                return string.Format(_stringTable[tid], strParams);
            }
            catch (Exception e)
            {
                var paramStr = "";
                foreach (var item in strParams)
                {
                    paramStr += item + ",";
                }

                UnityEngine.Debug.LogError(string.Format("Get string error : {0}\ntid:{1}\nparam:{2}", e.Message, tid, paramStr));
                return _stringTable[tid];
            }

        }

        /// <summary>
        /// Empties the table; the next GetString call fills it again through Init.
        /// </summary>
        public static void Dispose()
        {
            _stringTable.Clear();
        }
    }
}
