/*
 * Builds and sends analytics events. Each event starts as a head dictionary from GetLogHead,
 * holding device, channel and game-progress fields read from game modules. The caller adds the
 * event fields, then ReportWithHead serializes the dictionary to JSON with LitJson, passes it to
 * the SDK's BIReport call and recycles it. Recycling strips every key not in _headFields and
 * queues the dictionary for the next GetLogHead, so a caller must not keep or reuse an event
 * dictionary after reporting. A lazily created singleton holds the pool, the login flag, the
 * session start time and the persisted ad view count.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using LitJson;
using System.Text.RegularExpressions;
using UnityEngine;
using ZalvaNor.Game;
using System.Linq;
using ZBS;

public class BIHelper
{
    private static BIHelper _instance;

    /// <summary>
    /// Recycled heads. Both GetLogHead and RecycleLogHead take a lock on this queue.
    /// </summary>
    private Queue<Dictionary<string, object>> _logHeadPool = new Queue<Dictionary<string, object>>();
    /// <summary>
    /// Keys kept when a head is recycled; any other key (the event's own fields) is stripped.
    /// </summary>
    private List<string> _headFields = new List<string>()
    {
            "app_id",
            "os",
            "channel",
            "sdk_open_id",
            "device_id",
            "money",
            "time",
            "playtime",
            "playday",
            "clout",    //人望
            "itemIDNow",   //当前图片ID
            "buypassNow",  //一共服务的顾客数
            "moneyall",    //一共赚了多少金币
            "taskID"
    };

    /// <summary>
    /// Ad kind to the label reported as ad_type. Only the RewardVideo entry is read here.
    /// </summary>
    private Dictionary<string, string> adTypeDic = new Dictionary<string, string>()
    {
        {"RewardVideo", "激励视频" },
        {"FullScreenAd", "插屏" },
        {"SplashAd", "开屏" },
    };

    public string gameSvrIP = "";

    private long _autoIncrementNum = 0;

    public static BIHelper instance
    {
        get
        {
            if(_instance == null)
            {
                // Created on first access and kept in the static field for the rest of the
                // process.
                _instance = new BIHelper();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Makes LoginBIReport send once per singleton lifetime.
    /// </summary>
    bool bLogin = false;

    private DateTime startTime;         //本次游戏启动时间
    /// <summary>
    /// Ordinal of the next rewarded ad view, reported as ad_times. It starts at 1 and is saved
    /// under the key read in InitBIHeader.
    /// </summary>
    int watchVideoCount = 1;

    public void InitBIHeader()
    {
        OhayooSdkUtils.SetChannel("jrtt");
        // Restores the count saved by RewardADShowEnd, or 1 if nothing was saved.
        watchVideoCount = PPE.GetInt("BIHelper_watchVideoCount", 1);
    }

    public Dictionary<string, object> GetLogHead()
    {
        lock (_logHeadPool)
        {
            _autoIncrementNum++;
            if (_logHeadPool.Count > 0)
            {
                // A pooled head still has its head keys, so values are overwritten by index rather
                // than added. The time key is not written here, so a reused head carries the
                // startTime it got when first built.
                var head = _logHeadPool.Dequeue();

                head["os"] = "android";
                head["channel"] = "jrtt";
                head["sdk_open_id"] = OhayooSdkUtils.GetOpenUdid();
                head["device_id"] = OhayooSdkUtils.GetDid();

                // Without a game instance the game fields are left as they are; on a reused head
                // that means their values from its previous use.
                if (ZalvaNor.Game.Game.Instance != null)
                {
                    head["money"] = ZalvaNor.Game.Game.Instance.GetModule<BalanceModule>().GetCurrency(BalanceModule.ECurrencyType.eCT_Gold);     //玩家金币
                    // Seconds times 1000, truncated to int: a TotalGameTime of 12.3456 gives
                    // 12345.
                    head["playtime"] = (int)(ZalvaNor.Game.Game.Instance.TotalGameTime * 1000);           //本次玩家游戏时长
                    head["playday"] = ZalvaNor.Game.Game.Instance.GetModule<TimerModule>().days;         //本次游戏天数
                    head["clout"] = ZalvaNor.Game.Game.Instance.GetModule<BalanceModule>().GetCurrency(BalanceModule.ECurrencyType.eCT_Dentiment);           // 当前人望
                    head["itemIDNow"] = ZalvaNor.Game.Game.Instance.GetModule<MerchandiseModule>().GetLastBuyItem();       // 当前图片ID
                    head["buypassNow"] = ZalvaNor.Game.Game.Instance.GetModule<NPCModule>().npcBIData.ServedPurchaseNPCCount;     // 当前服务的顾客数
                    head["moneyall"] = ZalvaNor.Game.Game.Instance.GetModule<BalanceModule>().AllGold;     // 玩家进入游戏到上报现在赚了多少金币
                    head["taskID"] = ZalvaNor.Game.Game.Instance.GetModule<PreTaskModule>().nextTaskId;
                }

                return head;
            }

            // A fresh head stamps time with startTime, which InitBIReport sets. A head built
            // before that call carries the default DateTime.
            Dictionary<string, object> logHead = new Dictionary<string, object>()
            {
                {"os", "android"},
                {"channel", "jrtt"},
                {"sdk_open_id", OhayooSdkUtils.GetOpenUdid()},
                {"device_id",OhayooSdkUtils.GetDid()},
                {"time",startTime },
            };

            if (ZalvaNor.Game.Game.Instance != null)
            {
                logHead.Add("money", ZalvaNor.Game.Game.Instance.GetModule<BalanceModule>().GetCurrency(BalanceModule.ECurrencyType.eCT_Gold));   
                logHead.Add("playtime", (int)(ZalvaNor.Game.Game.Instance.TotalGameTime * 1000));          //本次玩家游戏时长
                logHead.Add("playday", ZalvaNor.Game.Game.Instance.GetModule<TimerModule>().days);         //本次游戏天数
                logHead.Add("clout", ZalvaNor.Game.Game.Instance.GetModule<BalanceModule>().GetCurrency(BalanceModule.ECurrencyType.eCT_Dentiment));           // 当前人望
                logHead.Add("itemIDNow", ZalvaNor.Game.Game.Instance.GetModule<MerchandiseModule>().GetLastBuyItem());      // 当前图片ID
                logHead.Add("buypassNow", ZalvaNor.Game.Game.Instance.GetModule<NPCModule>().npcBIData.ServedPurchaseNPCCount);      // 当前人服务的顾客数
                logHead.Add("moneyall", ZalvaNor.Game.Game.Instance.GetModule<BalanceModule>().AllGold);      // 玩家进入游戏到上报现在赚了多少金币
                logHead.Add("taskID", ZalvaNor.Game.Game.Instance.GetModule<PreTaskModule>().nextTaskId);
            }
            return logHead;
        }
    }

    public void RecycleLogHead(Dictionary<string, object> logHead)
    {
        // Keys are copied to a list first, because removing from a Dictionary while enumerating
        // its Keys throws. Head values stay and are overwritten on reuse.
        foreach (var key in new List<string>(logHead.Keys))
        {
            if (!_headFields.Contains(key))
            {
                logHead.Remove(key);
            }
        }
        lock (_logHeadPool)
        {
            _logHeadPool.Enqueue(logHead);
        }
    }

    public void Report(string eventId, Dictionary<string, object> logBody)
    {
        var logHead = GetLogHead();

        foreach (var kv in logBody)
        {
            // Add throws if a body key equals a head key such as money or time. The body's fields
            // are therefore limited to names outside _headFields.
            logHead.Add(kv.Key, kv.Value);
        }
        OhayooSdkUtils.BIReport(eventId, DictionaryToJsonString(logHead));
        // The merged head is recycled; logBody itself is not changed or pooled.
        RecycleLogHead(logHead);
    }

    public void ReportWithHead(string eventId, Dictionary<string, object> logBody)
    {
        // logBody must be a head from GetLogHead, since it goes into the pool after sending and
        // may come back from the next GetLogHead.
        OhayooSdkUtils.BIReport(eventId, DictionaryToJsonString(logBody));
        RecycleLogHead(logBody);
    }

    static string DictionaryToJsonString(IDictionary<string, object> dict)
    {
        return JsonMapper.ToJson(dict);
    }

    /// <summary>
    /// 游戏启动及初始化信息
    /// </summary>
    public void InitBIReport(int initid, string ininame, bool iniresult, string initerror, NetworkReachability network)
    {
        // Set before GetLogHead, so a newly built head carries this start time.
        startTime = GameTimeUtil.GetCurrentDateTime();

        var logHead = GetLogHead();
        logHead.Add("initid", initid);
        logHead.Add("ininame", ininame);
        logHead.Add("initresult", iniresult);
        logHead.Add("initerror", initerror);

        string networkType = "";
        // Only NotReachable and carrier data get their own label; any other reachability is
        // reported as wifi.
        if (network == NetworkReachability.NotReachable)
        {
            networkType = "无网络";
        }
        else if (network == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            networkType = "4G/5G";
        }
        else
        {
            networkType = "wifi";
        }

        logHead.Add("network", networkType);

        ReportWithHead("ohayoo_game_init", logHead);
    }

    /// <summary>
    /// 游戏登录游戏
    /// </summary>
    public void LoginBIReport(string loginType)
    {
        if (bLogin)
            return;

        var logHead = GetLogHead();
        logHead.Add("logintype", loginType);
        ReportWithHead("ohayoo_game_login", logHead);

        // Set after the report, so later calls are ignored whatever loginType they pass.
        bLogin = true;
    }

    /// <summary>
    /// 上报教程
    /// </summary>
    public void TutorialBIReport(int bi_index)
    {
        var logHead = GetLogHead();
        logHead.Add("tutorial_index", bi_index);
        ReportWithHead("ohayoo_game_tutorial", logHead);
    }

    /// <summary>
    /// 看按钮显示的Bi
    /// </summary>
    public void RewardADButtonShow(string ad_positon, string ad_position_type)
    {
        // An empty position sends nothing here, whereas the click report sends regardless.
        if (string.IsNullOrEmpty(ad_positon))
            return;
        var logHead = GetLogHead();

        logHead.Add("ad_type", adTypeDic["RewardVideo"]);
        logHead.Add("rit_id", ReportManager.GetCurrentRewardRitID());
        logHead.Add("ad_position", ad_positon);
        logHead.Add("ad_position_type", ad_position_type);
        // Reports the current ordinal, which is advanced only after a rewarded view ends.
        logHead.Add("ad_times", watchVideoCount);

        ReportWithHead("ohayoo_game_button_show", logHead);
    }

    /// <summary>
    /// 看按钮的Bi
    /// </summary>
    public void RewardADButtonClick(string ad_positon, string ad_position_type)
    {
        var logHead = GetLogHead();

        logHead.Add("ad_type", adTypeDic["RewardVideo"]);
        logHead.Add("rit_id", ReportManager.GetCurrentRewardRitID());
        logHead.Add("ad_position", ad_positon);
        logHead.Add("ad_position_type", ad_position_type);
        logHead.Add("ad_times", watchVideoCount);

        ReportWithHead("ohayoo_game_button_click", logHead);
    }

    /// <summary>
    /// 视频播放信息
    /// </summary>
    public void RewardADShow(string ad_positon, string ad_position_type, string describe, string scene = "0")
    {
        var logHead = GetLogHead();

        logHead.Add("ad_type", adTypeDic["RewardVideo"]);
        logHead.Add("rit_id", ReportManager.GetCurrentRewardRitID());
        logHead.Add("ad_position", ad_positon);
        logHead.Add("ad_position_type", ad_position_type);
        logHead.Add("rit_scene", scene);
        logHead.Add("rit_scene_describe", describe);
        logHead.Add("ad_times", watchVideoCount);

        ReportWithHead("ohayoo_game_show", logHead);
    }

    /// <summary>
    /// 广告观看结果
    /// </summary>
    public void RewardADShowEnd(string ad_positon, string ad_position_type, bool isReward)
    {
        var logHead = GetLogHead();

        logHead.Add("ad_type", adTypeDic["RewardVideo"]);
        logHead.Add("rit_id", ReportManager.GetCurrentRewardRitID());
        logHead.Add("ad_position", ad_positon);
        logHead.Add("ad_position_type", ad_position_type);
        logHead.Add("result", isReward ? "成功" : "失败");
        logHead.Add("ad_times", watchVideoCount);

        ReportWithHead("ohayoo_game_show_end", logHead);

        //如果成功奖励 记录为下一次的视频进行的次数
        if (isReward)
        {
            // Only a rewarded view advances the count, so a failed view is followed by reports
            // with the same ad_times.
            watchVideoCount++;
            PPE.SetInt("BIHelper_watchVideoCount", watchVideoCount, false);
        }
    }

    public string ConvertUnicodeStringToChinese(string unicodeString)
    {
        if (string.IsNullOrEmpty(unicodeString))
        {
            return string.Empty;
        }

        string outStr = unicodeString;
        Regex re = new Regex(@"\\u[0123456789abcdef]{4}", RegexOptions.IgnoreCase);
        MatchCollection mc = re.Matches(unicodeString);
        foreach (Match ma in mc)
        {
            // Replace swaps every occurrence at once, so later matches of the same escape find
            // nothing left to replace.
            outStr = outStr.Replace(ma.Value, ConverUnicodeStringToChar(ma.Value).ToString());
        }
        return outStr;
    }

    private char ConverUnicodeStringToChar(string str)
    {
        // Drops the leading two characters and parses the rest as hex: 0041 gives 65, which is
        // cast to char.
        return (char)int.Parse(str.Remove(0, 2), System.Globalization.NumberStyles.HexNumber);
    }

    /// <summary>
    /// 金币人望变化汇总 所有金币都要上传
    ///</summary>
    public void RewardMoneyflow(int moneytype, int addorreduce, int mchange, int moneyleft, string reason, string reasonparam)
    {
        // Goes through the singleton; on that instance this is the same object.
        var logHead = instance.GetLogHead();
        logHead.Add("moneytype", moneytype);
        logHead.Add("addorreduce", addorreduce);
        logHead.Add("mchange", mchange);
        logHead.Add("moneyleft", moneyleft);
        logHead.Add("reason", reason);
        logHead.Add("reasonparam", reasonparam);

        instance.ReportWithHead("ohayoo_game_moneyflow", logHead);
    }
    /// <summary>
    /// 愤怒顾客bi文件
    /// </summary>
    /// <param name="npc"></param>
    public void AngryNPCReport(NPCBase npc)
    {
        // Sends only when the NPC has an order config and NpcData<PurchaseNPCData> returns
        // non-null; otherwise nothing is reported.
        var orderCfg = npc.GetOrderConfig();
        if (orderCfg == null)
            return;
        var data = npc.NpcData<PurchaseNPCData>();
        if (data == null)
            return;

        var logHead = instance.GetLogHead();
        logHead.Add("NPCOrderID", npc.orderId);
        logHead.Add("NPCID", npc.cfgId);
        logHead.Add("NPCParam", data.biData.curAngryRound);
        logHead.Add("urgeitemID", data.ItemId);
        instance.ReportWithHead("ohayoo_game_urge", logHead);
    }
    /// <summary>
    /// 特殊顾客bi文件
    /// </summary>
    /// <param name="npc"></param>
    /// <param name="bFinish"></param>
    public void SpecialNPCReport(NPCBase npc, bool bFinish, int balanceAdd, int todayCount)
    {
        var orderCfg = npc.GetOrderConfig();
        if (orderCfg == null)
            return;

        var npcData = npc.NpcData();

        if (npcData == null)
            return;

        string typeStr = "";

        // Order types 5 and 6 get a label; any other type reports an empty NPCtype.
        if (orderCfg.Type == 5)
            typeStr = "大鹅";

        if (orderCfg.Type == 6)
            typeStr = "万元户";


        long getTime = -1;
        if (bFinish)
        {
            // clickTime and beginTime must both be positive; otherwise getTime stays -1 and is
            // reported as -1, as the purchase report does.
            if (npcData.biData.clickTime > 0 && npcData.biData.beginTime > 0)
                getTime = npcData.biData.clickTime - npcData.biData.beginTime;
        }


        var logHead = instance.GetLogHead();
        logHead.Add("NPCOrderID", npc.orderId);
        logHead.Add("NPCID", npc.cfgId);
        logHead.Add("NPCParam", npcData.biData.curSpecialRound);
        logHead.Add("NPCtype", typeStr);
        // A positive difference is scaled by 1000: clickTime 130 and beginTime 100 give 30,
        // reported as 30000. A value of -1 passes through unscaled.
        logHead.Add("gettime", getTime == -1 ? getTime : getTime * 1000);
        logHead.Add("reward", balanceAdd);
        logHead.Add("WYHheadclick", npcData.biData.headClickTimes);
        logHead.Add("times", todayCount);
        instance.ReportWithHead("ohayoo_game_special", logHead);
    }
    /// <summary>
    /// 普通顾客bi上报
    /// </summary>
    /// <param name="npc"></param>
    public void PurchaseNPCReport(NPCBase npc)
    {
        var orderCfg = npc.GetOrderConfig();
        if (orderCfg == null)
            return;

        var data = npc.NpcData<PurchaseNPCData>();
        if (data == null)
            return;

        var logHead = instance.GetLogHead();
        logHead.Add("NPCOrderID", npc.orderId);
        logHead.Add("NPCID", npc.cfgId);
        logHead.Add("NPCParam", data.biData.curPurchaseRound);
        logHead.Add("itemID", data.ItemId);
        logHead.Add("clickhead", data.biData.headClickTimes);
        // Same rule: with beginTime 100 and clickTime 130 the report is 30000, and if either time
        // is not positive it is -1.
        if (data.biData.beginTime > 0 && data.biData.clickTime > 0)
            logHead.Add("gettime", (data.biData.clickTime - data.biData.beginTime) * 1000);
        else
            logHead.Add("gettime", -1);

        instance.ReportWithHead("ohayoo_game_buy", logHead);
    }

    /// <summary>
    /// 俄罗斯方块
    /// </summary>
    public void TetrisGameReport(int totalTimes, int todayTimes, int result, int reward, int score)
    {
        // Fields are passed through unchanged under fixed key names.
        var logHead = instance.GetLogHead();
        logHead.Add("times", totalTimes);
        logHead.Add("todaytimes", todayTimes);
        logHead.Add("result", result);
        logHead.Add("reward", reward);
        logHead.Add("score", score);

        instance.ReportWithHead("ohayoo_game_ELS", logHead);
    }

    public void OnButtonClick(string buttontype, int buttonparam = 0)
    {
        var logHead = instance.GetLogHead();
        logHead.Add("buttontype", buttontype);
        // buttonparam is 0 when the caller passes nothing.
        logHead.Add("buttonparam", buttonparam);

        instance.ReportWithHead("ohayoo_main_button_click", logHead);
    }


}
