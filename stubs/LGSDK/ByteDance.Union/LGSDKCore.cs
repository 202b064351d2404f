// Stand-in for the LGSDK publisher SDK (not that SDK): initialisation and the app-log (reporting)
// service. No service is reached: initialisation succeeds on a later frame, ids the service would
// issue are empty, A/B configs give their default, and reported events are kept in memory
// (LGSDKCore.AppLogService.ReportedEvents) and written to the log.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ByteDance.Union
{
    public class LGInitSuccessInfo
    {
        public string DeviceID = "";
        public string InstallID = "";
        public string SsID = "";
        public string UserUniqueID = "";
    }

    public enum SensitiveWordsEnum
    {
        UNKNOW
    }

    public static class LGSDKCore
    {
        public static LGAppLogService AppLogService { get; } = new LGAppLogService();

        static LGSDKCore()
        {
            EngineHost.ResetDone += AppLogService.Clear;
        }

        /// <summary>Calls onSuccess on a later frame.</summary>
        public static void Init(Action<LGInitSuccessInfo> onSuccess, Action<int, string> onFail)
        {
            LGStandIn.Log("Init");
            UnitThreadUtil.QueueOnMainThread(() =>
            {
                LGStandIn.Log("Init succeeded");
                onSuccess(new LGInitSuccessInfo { UserUniqueID = AppLogService.GetUserUniqueID() });
            }, 0f);
        }
    }

    public class LGAppLogService
    {
        private readonly List<KeyValuePair<string, string>> m_events = new List<KeyValuePair<string, string>>();
        private readonly Dictionary<string, string> m_header = new Dictionary<string, string>();
        private string m_userUniqueID = "";

        /// <summary>Host side: every OnEventV3 call since the engine last reset, as (event name, params JSON), oldest first.</summary>
        public IReadOnlyList<KeyValuePair<string, string>> ReportedEvents { get { return m_events; } }

        internal void Clear()
        {
            m_events.Clear();
            m_header.Clear();
            m_userUniqueID = "";
        }

        public void OnEventV3(string eventName, string paramsJson)
        {
            m_events.Add(new KeyValuePair<string, string>(eventName, paramsJson));
            LGStandIn.Log("event " + eventName + " " + paramsJson);
        }

        public string GetAbConfig(string key, string defaultValue) { return defaultValue; }

        public void SetUserUniqueID(string id) { m_userUniqueID = id; }
        public string GetUserUniqueID() { return m_userUniqueID; }

        // Ids the service would issue: there is none, so they are empty.
        public string GetDid() { return ""; }
        public string GetUdid() { return ""; }
        public string GetIid() { return ""; }
        public string GetSsid() { return ""; }
        public string GetClientUdid() { return ""; }
        public string GetOpenUdid() { return ""; }

        // Header fields sent with every event.
        public void SetHeaderInfo(Dictionary<string, object> custom)
        {
            foreach (var kv in custom) m_header[kv.Key] = Convert.ToString(kv.Value);
        }
        public void SetCommonHeader(string key, string value) { m_header[key] = value; }
        public void RemoveCommonHeader(string key) { m_header.Remove(key); }
        public void SetChannel(string value) { m_header["channel"] = value; }
        public void SetZoneID(string value) { m_header["zone_id"] = value; }
        public void SetServerID(string value) { m_header["server_id"] = value; }
        public void SetSdkOpenId(string value) { m_header["sdk_open_id"] = value; }
        public void SetUserType(string value) { m_header["user_type"] = value; }
        public void SetRoleID(string value) { m_header["role_id"] = value; }
        public void SetUserLevel(string value) { m_header["user_level"] = value; }
    }

    /// <summary>What the SDK stand-in shares: its log line and the code of every refusal.</summary>
    internal static class LGStandIn
    {
        internal const int Unavailable = -2;

        internal static void Log(string message)
        {
            Debug.Log("[LGSDK stand-in] " + message);
        }
    }
}
