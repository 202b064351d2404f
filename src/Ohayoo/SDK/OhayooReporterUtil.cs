/*
 * Builds analytics events as JSON objects and sends each one through OhayooSdkUtils.Report under
 * an event name. Every report method clears one shared static dictionary, fills it with that
 * event's fields and serialises it with LitJson before sending. No field from one call survives
 * into the next, and calls must run one at a time because they share the buffer. AdsBase events
 * are subscribed before the first scene loads, but their handlers do nothing; ad load reports come
 * from direct calls in the ad managers.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;

namespace Ohayoo.SDK
{
    public static class OhayooReporterUtil
    {
        #region Ad
        /// <summary>
        /// Reused by every report. Each method clears it first, so each Add uses a fresh key and
        /// Dictionary.Add never meets a duplicate.
        /// </summary>
        static Dictionary<string, object> kUploadDic = new Dictionary<string, object>();

        /// <summary>
        /// Private extension so the report methods can write kUploadDic.ToJson(). LitJson turns the
        /// string keys into JSON property names.
        /// </summary>
        static string ToJson(this Dictionary<string, object> obj)
        {
            return JsonMapper.ToJson(obj);
        }
        /// <summary>
        /// Equivalent to kUploadDic.Clear(). The later ad-load reports call this, and the earlier
        /// ones clear the dictionary directly with the same effect.
        /// </summary>
        static void RefreshDic()
        {
            kUploadDic.Clear();
        }

        #region Register Event
        /// <summary>
        /// Unity calls this once at startup before the first scene loads, so the subscriptions
        /// exist before any AdsBase instance raises an event. They are never removed.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void OnStartLaunch()
        {
            #region Ads
            AdsBase.E_PreLoad += Ads_PreLoad;
            AdsBase.E_LoadSuc += Ads_LoadSuc;
            AdsBase.E_LoadFail += Ads_LoadFail;
            AdsBase.E_RewardVerify += Ads_RewardVerify;
            AdsBase.E_AdClick += Ads_AdClick;
            AdsBase.E_Show += Ads_Show;
            AdsBase.E_ShowFailed += Ads_ShowFailed;
            AdsBase.E_Skip += Ads_Skip;
            AdsBase.E_Close += Ads_Close;
            #endregion
        }
        #endregion

        #region Ad Callbacks
        /// <summary>
        /// These handlers are empty, so raising the AdsBase events sends nothing through this
        /// class.
        /// </summary>
        static void Ads_PreLoad(AdsBase.AdsType adsType) {}       
        static void Ads_LoadSuc(AdsBase.AdsType adsType){}        
        static void Ads_LoadFail(AdsBase.AdsType adsType){}        
        static void Ads_RewardVerify(AdsBase.AdsType adsType, object args){}        
        static void Ads_AdClick(AdsBase.AdsType adsType, object args){}        
        static void Ads_Show(AdsBase.AdsType adsType, object args){}        
        static void Ads_ShowFailed(AdsBase.AdsType adsType, object args){}        
        static void Ads_Skip(AdsBase.AdsType adsType, object args){}        
        static void Ads_Close(AdsBase.AdsType adsType, object args){}        
        #endregion

        /// <summary>
        /// Reward-ad reports add rit_id from OhayooSdkUtils.RewardGroupId. The full-screen variants
        /// below omit it.
        /// </summary>
        public static void DoReport_RewardAd_BtnShow(string ad_position, string ad_position_type)
        {
            kUploadDic.Clear();
            kUploadDic.Add("ad_type","激励视屏");
            kUploadDic.Add("rit_id", OhayooSdkUtils.RewardGroupId);
            kUploadDic.Add("ad_position", ad_position);
            kUploadDic.Add("ad_position_type", ad_position_type);
            OhayooSdkUtils.Report("ohayoo_game_button_show", kUploadDic.ToJson());
        }
        /// <summary>
        /// Same event name as the reward version, told apart only by the ad_type literal and the
        /// missing rit_id.
        /// </summary>
        public static void Report_FullScreenVideoAd_BtnShow(string ad_position, string ad_position_type)
        {
            kUploadDic.Clear();
            kUploadDic.Add("ad_type", "插屏");
            kUploadDic.Add("ad_position", ad_position);
            kUploadDic.Add("ad_position_type", ad_position_type);
            OhayooSdkUtils.Report("ohayoo_game_button_show", kUploadDic.ToJson());
        }

        /// <summary>
        /// Carries the same fields as the button-show report, sent under the click event name.
        /// </summary>
        public static void Report_RewardAd_BtnClick(string ad_position, string ad_position_type)
        {
            kUploadDic.Clear();
            kUploadDic.Add("ad_type", "激励插屏");
            kUploadDic.Add("rit_id", OhayooSdkUtils.RewardGroupId);
            kUploadDic.Add("ad_position", ad_position);
            kUploadDic.Add("ad_position_type", ad_position_type);
            OhayooSdkUtils.Report("ohayoo_game_button_click", kUploadDic.ToJson());
        }

        public static void Report_FullScreenVideoAd_BtnClick(string ad_position, string ad_position_type)
        {
            kUploadDic.Clear();
            kUploadDic.Add("ad_type", "插屏");
            kUploadDic.Add("ad_position", ad_position);
            kUploadDic.Add("ad_position_type", ad_position_type);
            OhayooSdkUtils.Report("ohayoo_game_button_click", kUploadDic.ToJson());
        }

        /// <summary>
        /// Adds a fixed rit_scene of "0" and repeats ad_position as rit_scene_describe. Example:
        /// ad_position "shop" gives both "ad_position":"shop" and "rit_scene_describe":"shop".
        /// </summary>
        public static void Report_RewardAd_Show(string ad_position, string ad_position_type)
        {
            kUploadDic.Clear();
            kUploadDic.Add("ad_type", "激励插屏");
            kUploadDic.Add("rit_id", OhayooSdkUtils.RewardGroupId);
            kUploadDic.Add("ad_position", ad_position);
            kUploadDic.Add("ad_position_type", ad_position_type);
            kUploadDic.Add("rit_scene", "0");
            kUploadDic.Add("rit_scene_describe", ad_position);
            OhayooSdkUtils.Report("ohayoo_game_show", kUploadDic.ToJson());
        }

        /// <summary>
        /// Full-screen counterpart of the show report, with the same fixed scene fields and no
        /// rit_id.
        /// </summary>
        public static void Report_FullScreenVideoAd_Show(string ad_position, string ad_position_type)
        {
            kUploadDic.Clear();
            kUploadDic.Add("ad_type", "插屏");
            kUploadDic.Add("ad_position", ad_position);
            kUploadDic.Add("ad_position_type", ad_position_type);
            kUploadDic.Add("rit_scene", "0");
            kUploadDic.Add("rit_scene_describe", ad_position);
            OhayooSdkUtils.Report("ohayoo_game_show", kUploadDic.ToJson());
        }

        /// <summary>
        /// result is sent as given, for example the label AdsBase.GetResult returns after a show.
        /// </summary>
        public static void Report_RewardAd_ShowEnd(string ad_position, string ad_position_type,string result)
        {
            kUploadDic.Clear();
            kUploadDic.Add("ad_type", "激励插屏");
            kUploadDic.Add("rit_id", OhayooSdkUtils.RewardGroupId);
            kUploadDic.Add("ad_position", ad_position);
            kUploadDic.Add("ad_position_type", ad_position_type);
            kUploadDic.Add("result", result);
            OhayooSdkUtils.Report("ohayoo_game_show_end", kUploadDic.ToJson());
        }

        /// <summary>
        /// Same end-of-show fields as the reward version, without rit_id.
        /// </summary>
        public static void Report_FullScreenVideoAd_ShowEnd(string ad_position, string ad_position_type, string result)
        {
            kUploadDic.Clear();
            kUploadDic.Add("ad_type", "插屏");
            kUploadDic.Add("ad_position", ad_position);
            kUploadDic.Add("ad_position_type", ad_position_type);
            kUploadDic.Add("result", result);
            OhayooSdkUtils.Report("ohayoo_game_show_end", kUploadDic.ToJson());
        }

        /// <summary>
        /// int arguments go into the dictionary boxed and serialise as JSON numbers, while strings
        /// are quoted. Example: initid 3 becomes "initid":3.
        /// </summary>
        public static void Report_Init(int initid,string initname, int initresult, string initerror)
        {
            kUploadDic.Clear();
            kUploadDic.Add("initid",initid);
            kUploadDic.Add("initname", initname);
            kUploadDic.Add("initresult", initresult);
            kUploadDic.Add("initerror", initerror);
            OhayooSdkUtils.Report("ohayoo_game_init", kUploadDic.ToJson());
        }

        /// <summary>
        /// joinguild is an int and is written as a number; the other three fields are strings.
        /// </summary>
        public static void Report_Login(string username,int joinguild,string guildid,string logintype)
        {
            kUploadDic.Clear();
            kUploadDic.Add("username", username);
            kUploadDic.Add("joinguild", joinguild);
            kUploadDic.Add("guildid", guildid);
            kUploadDic.Add("logintype", logintype);
            OhayooSdkUtils.Report("ohayoo_game_login", kUploadDic.ToJson());
        }

        /// <summary>
        /// onlinetime is a long and serialises as a JSON number; the value is sent as passed.
        /// </summary>
        public static void Report_Logout(long onlinetime, string username, int joinguild, string guildid)
        {
            kUploadDic.Clear();
            kUploadDic.Add("onlinetime", onlinetime);
            kUploadDic.Add("username", username);
            kUploadDic.Add("joinguild", joinguild);
            kUploadDic.Add("guildid", guildid);
            OhayooSdkUtils.Report("ohayoo_game_logout", kUploadDic.ToJson());
        }

        /// <summary>
        /// The desc parameter is stored under the key "guidedesc".
        /// </summary>
        public static void Report_Guide (int guideid,string desc)
        {
            kUploadDic.Clear();
            kUploadDic.Add("guideid", guideid);
            kUploadDic.Add("guidedesc", desc);
            OhayooSdkUtils.Report("ohayoo_game_guide", kUploadDic.ToJson());
        }

        /// <summary>
        /// Keys match the parameter names exactly and are filled in argument order.
        /// </summary>
        public static void Report_LevelUp(string uptype,int aflevel,int beflevel)
        {
            kUploadDic.Clear();
            kUploadDic.Add("uptype", uptype);
            kUploadDic.Add("aflevel", aflevel);
            kUploadDic.Add("beflevel", beflevel);
            OhayooSdkUtils.Report("ohayoo_game_levelup", kUploadDic.ToJson());
        }

        /// <summary>
        /// Five fields under the moneyflow event; moneyleft is passed as the unsigned value given.
        /// </summary>
        public static void Report_MoneyFlow(int moneytype, int addorreduce, int mchange, ulong moneyleft,string reason)
        {
            kUploadDic.Clear();
            kUploadDic.Add("moneytype", moneytype);
            kUploadDic.Add("addorreduce", addorreduce);
            kUploadDic.Add("mchange", mchange);
            kUploadDic.Add("moneyleft", moneyleft);
            kUploadDic.Add("reason", reason);
            OhayooSdkUtils.Report("ohayoo_game_moneyflow", kUploadDic.ToJson());
        }

        /// <summary>
        /// The itemLeft parameter is stored under the lower-case key "itemleft".
        /// </summary>
        public static void Report_ItemFlow(int itemtype,int itemid,string itemname,int addorreduce,int ichange,int itemLeft,string reason)
        {
            kUploadDic.Clear();
            kUploadDic.Add("itemtype", itemtype);
            kUploadDic.Add("itemid", itemid);
            kUploadDic.Add("itemname", itemname);
            kUploadDic.Add("addorreduce", addorreduce);
            kUploadDic.Add("ichange", ichange);
            kUploadDic.Add("itemleft", itemLeft);
            kUploadDic.Add("reason", reason);
            OhayooSdkUtils.Report("ohayoo_game_itemflow", kUploadDic.ToJson());
        }


        /// <summary>
        /// Sent from RewardVideoAdManager.PreLoad when a load is requested, so result is a fixed
        /// literal rather than the load outcome.
        /// </summary>
        public static void Report_RewardAd_OnAdRequest()
        {
            RefreshDic();
            kUploadDic.Add("ad_type", "激励视频");
            kUploadDic.Add("rit_id", OhayooSdkUtils.RewardGroupId);
            kUploadDic.Add("result", "成功");
            OhayooSdkUtils.Report("ohayoo_game_request", kUploadDic.ToJson());
        }

        /// <summary>
        /// Used for both the loaded and the cached callback, with a fixed ad_code string and result
        /// literal.
        /// </summary>
        public static void Report_RewardAd_OnAdLoadedSuc()
        {
            RefreshDic();
            kUploadDic.Add("ad_type", "激励视频");
            kUploadDic.Add("rit_id", OhayooSdkUtils.RewardGroupId);
            kUploadDic.Add("ad_code", "2000");
            kUploadDic.Add("result", "成功");
            OhayooSdkUtils.Report("ohayoo_game_send", kUploadDic.ToJson());
        }

        /// <summary>
        /// The SDK error code is converted to a string for ad_code, and the message goes into
        /// result.
        /// </summary>
        public static void Report_RewardAd_OnAdLoadFailed(int code, string message)
        {
            RefreshDic();
            kUploadDic.Add("ad_type", "激励视频");
            kUploadDic.Add("rit_id", OhayooSdkUtils.RewardGroupId);
            kUploadDic.Add("ad_code", code.ToString());
            kUploadDic.Add("result", message);
            OhayooSdkUtils.Report("ohayoo_game_send", kUploadDic.ToJson());
        }

        /// <summary>
        /// Only ad_type is sent, with no slot ID or result.
        /// </summary>
        public static void Report_FullScreenVideoAd_OnLoadRequest()
        {
            RefreshDic();
            kUploadDic.Add("ad_type", "插屏");
            OhayooSdkUtils.Report("ohayoo_game_request", kUploadDic.ToJson());
        }

        /// <summary>
        /// Called from FullScreenAdManager.OnLoadCached with a fixed ad_code string.
        /// </summary>
        public static void Report_FullScreenVideoAd_OnLoadedSuc()
        {
            RefreshDic();
            kUploadDic.Add("ad_type", "插屏");
            kUploadDic.Add("ad_code", "2000");
            OhayooSdkUtils.Report("ohayoo_game_send", kUploadDic.ToJson());
        }

        /// <summary>
        /// code is added as an int here, so ad_code serialises as a JSON number, unlike the string
        /// in the success report.
        /// </summary>
        public static void Report_FullScreenVideoAd_OnLoadedFail(int code, string message)
        {
            RefreshDic();
            kUploadDic.Add("ad_type", "插屏");
            kUploadDic.Add("ad_code", code);
            OhayooSdkUtils.Report("ohayoo_game_send", kUploadDic.ToJson());
        }

        /// <summary>
        /// Six item upgrade fields, added in argument order under the itemlevelup event.
        /// </summary>
        public static void Report_ItemLevelUp(int itemid,string itemname, int bef,int af,int befbattlepoint,int afbattlepoint)
        {
            RefreshDic();
            kUploadDic.Add("itemid", itemid);
            kUploadDic.Add("itemname", itemname);
            kUploadDic.Add("bef", bef);
            kUploadDic.Add("af", af);
            kUploadDic.Add("befbattlepoint", befbattlepoint);
            kUploadDic.Add("afbattlepoint", afbattlepoint);
            OhayooSdkUtils.Report("ohayoo_game_itemlevelup", kUploadDic.ToJson());
        }
        #endregion
    }
}
