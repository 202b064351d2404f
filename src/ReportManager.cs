/*
 * Builds analytics events for the ad flow and for in-game activity, and sends each one through
 * LogEvent. LogEvent turns the parameter dictionary into JSON with LitJson and passes the label
 * and JSON string to OhayooSdkUtils.Report. Ad reports take the position and position type from
 * AdManager's static properties, so they describe whichever ad AdManager last prepared. Reward and
 * fullscreen events share labels such as ohayoo_game_request, ohayoo_game_send and
 * ohayoo_game_show_end, and only the ad_type value tells them apart. Game events take their values
 * straight from the parameters; only ReportGameInit adds a derived field, the network kind.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;

public static class ReportManager
{
    /// <summary>
    /// Every report method in this class ends here. Values must be types LitJson can serialize, and
    /// the ints, floats and strings used in this class all are.
    /// </summary>
    private static void LogEvent(string label, IDictionary<string, object> parameters)
    {
        string parametersJsonStr = JsonMapper.ToJson(parameters);
        OhayooSdkUtils.Report(label, parametersJsonStr);
    }

    /// <summary>
    /// The rit_id in every reward report comes from the Android reward group id, whichever platform
    /// is running.
    /// </summary>
    public static string GetCurrentRewardRitID()
    {
        return OhayooSdkUtils.Instance.RewardGroupId_Android;
    }

    public static string GetCurrentFullScreenRitID()
    {
        return "";
    }

    // 激励广告相关商业化上报begin

    // 请求广告
    public static void ReportRewardAdGameRequest()
    {
        // Request and load-result events carry only ad_type, rit_id and the load outcome, with no
        // position fields, because they are not tied to a Show call.
        var ad_type = "激励视频";
        string rit_id = GetCurrentRewardRitID();
        Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "ad_type", ad_type},
                { "rit_id", rit_id}
            };
        LogEvent("ohayoo_game_request", parameters);
    }

    // 激励广告加载成功
    public static void ReportRewardAdLoadSuccess()
    {
        var ad_type = "激励视频";
        // Success sends a fixed ad_code, while the failure report below sends the SDK's numeric
        // code as a string, for example 20001 becomes "20001".
        var ad_code = "2000";
        string rit_id = GetCurrentRewardRitID();
        var result = "成功";
        Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "ad_type", ad_type},
                    { "ad_code", ad_code},
                    { "rit_id", rit_id},
                    { "result", result}
                };
        LogEvent("ohayoo_game_send", parameters);
    }

    // 激励广告加载失败
    public static void ReportRewardAdLoadFailed(int code, string msg)
    {
        var ad_type = "激励视频";
        var ad_code = code.ToString();
        string rit_id = GetCurrentRewardRitID();
        // The result is a fixed prefix joined to msg with an underscore, so msg "timeout" gives
        // the prefix followed by "_timeout". A null msg gives just the prefix and the underscore.
        var result = "失败_" + msg;
        Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "ad_type", ad_type},
                    { "ad_code", ad_code},
                    { "rit_id", rit_id},
                    { "result", result}
                };
        LogEvent("ohayoo_game_send", parameters);
    }

    // 激励广告按钮展示上报
    public static void ReportRewardAdButtonShow()
    {
        var ad_type = "激励视频";
        // This reflects the last ShowRewardAd call. If none has happened yet, both position values
        // are null.
        var ad_position = AdManager.CurrentRewardAdPosition;
        var ad_position_type = AdManager.CurrentRewardAdPositionType;
        string rit_id = GetCurrentRewardRitID();
        Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "ad_type", ad_type},
                    { "ad_position", ad_position},
                    { "ad_position_type", ad_position_type},
                    { "rit_id", rit_id}
                };
        LogEvent("ohayoo_game_button_show", parameters);
    }

    // 激励广告展示（调用Show）
    public static void ReportRewardAdShow()
    {
        var ad_type = "激励视频";
        var ad_position = AdManager.CurrentRewardAdPosition;
        var ad_position_type = AdManager.CurrentRewardAdPositionType;
        string rit_id = GetCurrentRewardRitID();
        // rit_scene is fixed at "0", and rit_scene_describe repeats ad_position.
        string scene = "0";
        string scene_describe = AdManager.CurrentRewardAdPosition;

        Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "ad_type", ad_type},
                    { "ad_position", ad_position},
                    { "ad_position_type", ad_position_type},
                    { "rit_id", rit_id},
                    { "rit_scene", scene},
                    { "rit_scene_describe",  scene_describe}
                };
        LogEvent("ohayoo_game_show", parameters);
    }

    // 激励广告展示播放失败或成功
    public static void ReportRewardAdShowStatue(string statue)
    {
        var ad_type = "激励视频";
        var ad_position = AdManager.CurrentRewardAdPosition;
        var ad_position_type = AdManager.CurrentRewardAdPositionType;
        string rit_id = GetCurrentRewardRitID();

        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "ad_type", ad_type},
            { "ad_position", ad_position},
            { "ad_position_type", ad_position_type},
            { "rit_id", rit_id},
            { "result", statue},
        };
        // AdManager's error, skip and close hooks each pass their own status string as statue, and
        // all three share this one label.
        LogEvent("ohayoo_game_show_end", parameters);
    }

    // 激励广告展示按钮点击
    public static void ReportRewardAdButtonClick()
    {
        var ad_position = AdManager.CurrentRewardAdPosition;
        var ad_position_type = AdManager.CurrentRewardAdPositionType;
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "ad_position", ad_position},
            { "ad_position_type", ad_position_type},
            { "buttonresult", 1},
        };
        LogEvent("ohayoo_game_buttonclick", parameters);
    }

    // 激励广告点击
    public static void ReportRewardAdClick()
    {
        var ad_type = "激励视频";
        var ad_position = AdManager.CurrentRewardAdPosition;
        var ad_position_type = AdManager.CurrentRewardAdPositionType;
        string rit_id = GetCurrentRewardRitID();
        Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "ad_type", ad_type},
                    { "ad_position", ad_position},
                    { "ad_position_type", ad_position_type},
                    { "rit_id", rit_id}
                };
        // This label differs from the ohayoo_game_buttonclick report above only by an underscore.
        // This one is sent from AdManager.OnRewardAdClick.
        LogEvent("ohayoo_game_button_click", parameters);
    }

    // 激励广告相关商业化上报end

    // 插屏相关商业化上报begin
    // 插屏请求
    public static void ReportFullscreenAdGameRequest()
    {
        // The fullscreen request, click and show-end events use this ad_type value. The load and
        // show events use a different, longer one.
        var ad_type = "插屏";
        var rit_id = GetCurrentFullScreenRitID();
        Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "ad_type", ad_type},
                { "rit_id", rit_id}
            };
        LogEvent("ohayoo_game_request", parameters);
    }

    // 插屏请求成功

    public static void ReportFullScreenAdLoadSuccess()
    {
        var ad_type = "插屏广告";
        var ad_code = "2000";
        var rit_id = GetCurrentFullScreenRitID();
        var result = "成功";
        Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "ad_type", ad_type},
                    { "ad_code", ad_code},
                    { "rit_id", rit_id},
                    { "result", result}
                };
        LogEvent("ohayoo_game_send", parameters);
    }

    // 插屏请求失败

    public static void ReportFullScreenAdLoadFailed(int code, string msg)
    {
        var ad_type = "插屏广告";
        var ad_code = code.ToString();
        var rit_id = GetCurrentFullScreenRitID();
        var result = "失败_" + msg;
        Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "ad_type", ad_type},
                    { "ad_code", ad_code},
                    { "rit_id", rit_id},
                    { "result", result}
                };
        LogEvent("ohayoo_game_send", parameters);
    }

    // 插屏展示

    public static void ReportFullScreenAdShow()
    {
        var ad_type = "插屏广告";
        var ad_position = AdManager.CurrentFullscreenAdPosition;
        var ad_position_type = AdManager.CurrentFullscreenAdPositionType;
        string rit_id = GetCurrentFullScreenRitID();
        string scene = "0";
        string scene_describe = AdManager.CurrentFullscreenAdPosition;

        Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "ad_type", ad_type},
                    { "ad_position", ad_position},
                    { "ad_position_type", ad_position_type},
                    { "rit_id", rit_id},
                    { "rit_scene", scene},
                    { "rit_scene_describe",  scene_describe}
                };
        // This is sent from AdManager.OnFullScreenAdShow, so it carries the position stored by the
        // latest ShowFullScreenAd call.
        LogEvent("ohayoo_game_show", parameters);
    }

    public static void ReportFullscreenAdClick()
    {
        var ad_type = "插屏";
        var ad_position = AdManager.CurrentFullscreenAdPosition;
        var ad_position_type = AdManager.CurrentFullscreenAdPositionType;
        string rit_id = GetCurrentFullScreenRitID();
        Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "ad_type", ad_type},
                { "ad_position", ad_position},
                { "ad_position_type", ad_position_type},
                { "rit_id", rit_id}
            };
        LogEvent("ohayoo_game_button_click", parameters);
    }

    //插屏广告播放状态上报
    public static void ReportFullScreenAdShowStatue(string statue)
    {
        var ad_type = "插屏";
        var ad_position = AdManager.CurrentFullscreenAdPosition;
        var ad_position_type = AdManager.CurrentFullscreenAdPositionType;
        string rit_id = GetCurrentFullScreenRitID();
        Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "ad_type", ad_type},
                { "ad_position", ad_position},
                { "ad_position_type", ad_position_type},
                { "rit_id", rit_id},
                { "result", statue},
            };
        LogEvent("ohayoo_game_show_end", parameters);
    }

    // 插屏广告按钮点击
    public static void ReportFullscreenAdButtonClick()
    {
        var ad_position = AdManager.CurrentFullscreenAdPosition;
        var ad_position_type = AdManager.CurrentFullscreenAdPositionType;
        Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "ad_position", ad_position},
                { "ad_position_type", ad_position_type},
                { "buttonresult", 1},
            };
        LogEvent("ohayoo_game_buttonclick", parameters);
    }

    // 插屏相关商业化上报end

    // 游戏内置上报的相关日志begin

    // 游戏初始化结果
    public static void ReportGameInit(int id, string name, int result)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "initid", id},
                { "initname", name},
                { "initresult", result},
                { "initerror", ""},
            };
        // The network value is read at call time. Reachable over a local network maps to the first
        // value, carrier data to the second, and NotReachable falls through to the third.
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            parameters.Add("network", "WiFi");
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            parameters.Add("network", "移动网络");
        }
        else
        {
            parameters.Add("network", "网络不可用");
        }
        LogEvent("ohayoo_game_init", parameters);
    }

    // 游戏引导
    public static void ReportGameGuide(int id, string des)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "guideid", id},
                { "guidedesc", des},
            };
        LogEvent("ohayoo_game_guide", parameters);
    }

    // 货币流水
    public static void ReportGameMoneyFlow(int moneytype, int addOrReduce, int mchange, int moneyleft, string reason, string subreason = "")
    {
        // All six arguments pass through unchanged. subreason has a default, so callers may leave
        // it out.
        Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "moneytype", moneytype},
                { "addorreduce", addOrReduce},
                //增减金额（增加1，减少-1）
                { "mchange", mchange},
                //剩余金额
                { "moneyleft", moneyleft},
                //货币发生来源
                { "reason", reason},
                //货币发生来源详情，利于查询渠道、活动、副本、战场、宝箱等，按照key/value方式存储
                { "subreason", subreason},
            };
        LogEvent("ohayoo_game_moneyflow", parameters);
    }

    // 关卡流程
    //关卡类型状态 normal场景副本，elite场景精英，gus远征活动，erus 试炼活动，mrus武道活动，guild讨伐活动，all 公会副本
    public static void ReportLevelStatus(int stageid, int status, int result, int costtime,
        // 目标
        int tasknum, string taskstatus,
        // 进度
        float percent, string stagetype = "normal")
    {
        // The keys differ from the parameter names: stagetype goes to battletype, stageid to
        // mapid, status to battleresult, result to passed, tasknum to starnum, taskstatus to
        // starresult and percent to mappercent.
        Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "battletype", stagetype},
                //关卡id
                { "mapid", stageid},
                //关卡状态
                { "battleresult", status},
                //关卡结果
                { "passed", result},
                //关卡耗时
                { "costtime", costtime},
                //目标个数
                { "starnum", tasknum},
                //目标状态 111
                { "starresult", taskstatus},
                //关卡进度
                { "mappercent", percent},
            };
        LogEvent("ohayoo_game_battlemap", parameters);
    }

    // 属性升级（人的属性，包括英雄、装备升级，不包括抽卡升级） 比如道士英雄xx属性 从xx 升级到 xx
    public static void ReportAttributeUpgrade(int type, int attrid, string attrname, int befvalue, int afvalue, string reason = "")
    {
        // The keys are shortened from the parameter names: type goes to atttype, attrid to attid,
        // attrname to attname, while befvalue, afvalue and reason keep their names.
        Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                //属性来自于 英雄1，物品2，除此之外 3
                { "atttype", type},
                //本次升级属性id
                { "attid", attrid},
                //属性的名称
                { "attname", attrname},
                //升级之前属性的值
                { "befvalue", befvalue},
                //升级之后属性的值
                { "afvalue", afvalue},
                //属性变化的原因（非必须）
                { "reason", reason},
            };
        LogEvent("ohayoo_game_attlevelup", parameters);
    }

    // ohayoo_game_box宝箱数据
    //关卡id
    //消耗许愿池钥匙数量
    //获得许愿池钥匙数量
    //是否胜利
    //获得钻石数量

    public static void ReporttGameBox(int stageid, int keynum, int getkeynum, int result, int money)
    {
        // Every key here matches its parameter name, and each value is sent exactly as passed in.
        Dictionary<string, object> parameters = new Dictionary<string, object>
        {
            { "stageid", stageid},
            { "keynum", keynum},
            { "getkeynum", getkeynum},
            { "result", result},
            { "money", money},
        };
        LogEvent("ohayoo_game_box", parameters);
    }
}
