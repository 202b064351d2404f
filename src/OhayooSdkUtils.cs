/*
 * Wraps the SDK behind one scene object and static calls. Awake stores the single instance and
 * keeps it across scene loads. Init registers the reward-video, full-screen and account modules by
 * flag, then starts the SDK. On success, OnSdkInitFinish marks the SDK ready, runs each module's
 * OnInit and raises OnSdkInitFinished. The static ad, account and logging calls find their module
 * through the instance and return null, false or nothing when it is absent. OConstTable is a
 * separate lazy lookup of config constants by name, with parsed int and float caches.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ByteDance.Union;
using Ohayoo.SDK;
using UnityEngine;

public class OhayooSdkUtils : MonoBehaviour
{
    /// <summary>
    /// These values are the keys of modules. Account is registered by every Init call, and the
    /// other two only when their Ads_ flag is set.
    /// </summary>
    public enum SDKModule
    {
        RewardVideo = 0,
        
        FullScreenAd = 1,
        
        Account = 2
    }

    /// <summary>
    /// Filled only by Init, and Dictionary.Add throws on an existing key. Init must therefore run
    /// once per instance, either through Start with AutoInitSdk or through Initialize, not both.
    /// </summary>
    private Dictionary<SDKModule, IOhayooSDKListener> modules = new Dictionary<SDKModule, IOhayooSDKListener>();

    private static Action<bool, bool> adShowEndCallBack;

    /// <summary>
    /// Set by each Awake and cleared in OnDestroy. Every static accessor checks it, so calls made
    /// outside that span get null, "" or false.
    /// </summary>
    private static OhayooSdkUtils _instance;

    public static string OpenId;

    /// <summary>
    /// RewardGroupId and FullScreenGroupId read only the plain _Android fields. The other id fields
    /// are not read in this class.
    /// </summary>
    public string RewardGroupId_Android = "";
    
    public string RewardGroupId_Android_OneSdk = "reward_v";
    
    public string RewardGroupId_Android_OneSdk_H = "reward_h";
    
    public string FullScreenGroupId_Android_OneSdk = "interstitial_v";
    
    public string FullScreenGroupId_Android_OneSdk_H = "interstitial_h";
    
    public string RewardGroupId_IOS = "";

    public string FullScreenGroupId_Android = "";
    
    public string FullScreenGroupId_IOS = "";
    
    public string SplashAdGroupId_Android = "";
    
    public string SplashAdGroupId_IOS = "";

    public bool Ads_Splash;
    /// <summary>
    /// Ads_RewardVideo and Ads_FullScreen decide whether Init creates those ad modules. With a flag
    /// off, the matching static calls find no module.
    /// </summary>
    public bool Ads_RewardVideo;
    public bool Ads_FullScreen;

    public bool LogPrint=true;

    /// <summary>
    /// When false, Start does nothing and Initialize must be called to start the SDK.
    /// </summary>
    public bool AutoInitSdk=true;
    /// <summary>
    /// 激励广告Id
    /// </summary>
    public static string RewardVideoId { get; private set; }

    public static void InitWrap()
    {
        RewardVideoId = GetAdId().ToString();
    }

    /// <summary>
    /// Logs the event with its JSON made readable, then hands it to Report, which drops empty event
    /// names.
    /// </summary>
    public static void BIReport(string eventName, string paramJson = "")
    {
        ADebug.Log("BIReport", "<color=#0066FF>埋点上报 eventName :{0}, params = {1}</color>", eventName, BIHelper.instance.ConvertUnicodeStringToChinese(paramJson));
        Report(eventName, paramJson);
    }

    //因为我们游戏激励和插屏广告通用同一个代码位,所以这里写成静态了,这样不用两个脚本都挂在这个代码位id
    private static int GetAdId()
    {
        
        return 946352603;
    }

    
    private static int RewardVideoCDHandle = -1;
    
    
    /// <summary>
    /// A test switch. Reward video then reports available and its callback gets (true, false)
    /// without the SDK. Full-screen ads report unavailable.
    /// </summary>
    public static bool NoAdsTest = false;

    public static bool IsSdkInitFinished()
    {
        // Only OnSdkInitFinish sets this flag. A failed init, or a retry that keeps failing,
        // leaves it false.
        return sdkinited;
    }

    protected void Log(string format, params object[] args)
    {
        // Output needs both a live instance and LogPrint. The format is wrapped in a color tag
        // first, so args still fill its placeholders.
        if (!ShowLog) return;

        Debug.LogFormat(string.Format("<color={0}>{1}</color>", "#FF33FF", format), args);
    }
    
    private static bool isCanLoadRewardVideo = true;
    private static bool sdkinited = false;

    public static Action<bool> enableAudio;

    /// <summary>
    /// 更新音频
    /// </summary>
    public static void SetAudio(bool enable)
    {
        // Calls nothing when no handler has been assigned.
        enableAudio?.Invoke(enable);
    }

    public static event Action OnSdkInitFinished;
    /// <summary>
    /// Raised with 1, the allowed play time and the auto-popup flag whenever a real-name check does
    /// not clear the player.
    /// </summary>
    public static event Action<int,int,bool> OnSdkAntiAddiction;


    private void Awake()
    {
        // A later Awake replaces the stored instance. The parent is kept alive instead of this
        // object because DontDestroyOnLoad acts on root objects.
        _instance = this;
        Transform parent = transform.parent;
        if (parent != null)
        {
            DontDestroyOnLoad(parent);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
        }
        UnitThreadUtil.QueueOnMainThread(() =>
        {
        }, 0f);
        UnityDispatcher.PostTask(() =>
        {
        });
    }

    void Start()
    {
        if (AutoInitSdk)
        {
            Init();
        }
    }


    /// <summary>
    /// The order matters here. The flag is set, then modules get OnInit, then the event fires, so
    /// listeners see ready modules.
    /// </summary>
    public void OnSdkInitFinish()
    {
        sdkinited = true;
        Log("OhayooSdk OnSdkInitFinish");
        foreach (IOhayooSDKListener module in modules.Values)
        {
            module.OnInit();
        }
        OnSdkInitFinished?.Invoke();
    }


    /// <summary>
    /// 清理资源,
    /// </summary>
    void OnDestroy()
    {
        // Modules get their own cleanup before the dictionary and instance are cleared. Static
        // calls made afterwards find no module.
        foreach (IOhayooSDKListener module in modules.Values)
        {
            module.OnDestroy();
        }
        modules.Clear();
        _instance = null;
    }

    public string GetChannelId()
    {
        return "jrtt";
    }

    /// <summary>
    /// Modules are registered before LGSDKCore.Init so that the success callback finds them. For
    /// example, with only Ads_RewardVideo set, modules holds RewardVideo and Account.
    /// </summary>
    private void Init()
    {
        Debug.Log("CurrentSdkVersion : 2.3.0.0");

        if (Ads_RewardVideo)
        {
            // 激励视频广告
            modules.Add(SDKModule.RewardVideo, new RewardVideoAdManager(SDKModule.RewardVideo.ToString()));
        }

        if (Ads_FullScreen)
        {
            // 插屏广告
            modules.Add(SDKModule.FullScreenAd, new FullScreenAdManager(SDKModule.FullScreenAd.ToString()));
        }
        
        // 账号系统
        modules.Add(SDKModule.Account, new AccountManager(SDKModule.Account.ToString()));

        // 初始化SDK
        LGSDKCore.Init(InitSuccess, InitFailure);
        LGSDKAd.MediationAdService.BlockPersonalizedAds(true);

        LGAbsRealName.GlobalAntiAddictionCallback = (result) =>
        {
            Debug.Log("TriggerAntiAddiction 是否关闭应用：" + result.AutoPopup.ToString() + "-- CanPlayTime : " + result.CanPlayTime);
            // The event is skipped only when the check succeeds and both results unbox to true;
            // any other type in either result throws. With no account module the check never calls
            // back, so the event is not raised.
            RealNameCheck((ischeckSuc,obj1,obj2) =>
            {
                UnityEngine.Debug.LogErrorFormat("RealNameCheck isSuc = {0}",ischeckSuc);
                if (ischeckSuc)
                {
                    if ((bool)obj1 && (bool)obj2)
                    {
                        return;
                    }
                }
                OnSdkAntiAddiction?.Invoke(1, result.CanPlayTime,result.AutoPopup);
            });
        };

        LGSDKDevKit.DevKitBaseService.Android_RegisterDeepLinkInnerCallBack(message =>
        {
            Debug.Log("收到H5消息" + message);
        });

    }

    private static void InitSuccess(LGInitSuccessInfo lgInitSuccessInfo)
    {
        Debug.Log("InitSuccess deviceID = " + lgInitSuccessInfo.DeviceID + "--installID =  " + lgInitSuccessInfo.InstallID + "--ssID = " + lgInitSuccessInfo.SsID + "--userUniqueID=" + lgInitSuccessInfo.UserUniqueID);
        // Goes through the instance, so it needs the object still alive when the SDK calls back.
        Instance.OnSdkInitFinish();
    }

    private void InitFailure(int code, string msg)
    {
        Log("OhayooSdk CN 初始化失败 code:{0}, msg:{1}", code, msg);
        // Only code -1 is retried, every second for as long as it repeats. Any other code just
        // logs and leaves the SDK uninitialized.
        if (code == -1)
        {
            //网络原因 1s尝试重试
            UnitThreadUtil.QueueOnMainThread(() =>
            {
                Log("OhayooSdk CN 初始化重试");
                LGSDKCore.Init(InitSuccess, InitFailure);
            }, 1f);
        }
    }

    /// <summary>
    /// Calls back at once with success and a fixed message, without asking the SDK.
    /// </summary>
    public static void RequireIDFA(Action<bool, string> callback)
    {
        callback?.Invoke(true,"编辑器模式");
    }
    #region 数数
    /// <summary>
    /// 上报设置ID
    /// </summary>
    /// <param name="id"></param>
    public static void SetUserUniqueID(string id) {
        // Null or empty ids are ignored, so an earlier id stays in place.
        if (string.IsNullOrEmpty(id))
        {
            return;
        }
        LGSDKCore.AppLogService.SetUserUniqueID(id);
    }

    /// <summary>
    /// 获取设置ID
    /// </summary>
    public static string GetUserUniqueID()
    {
        return LGSDKCore.AppLogService.GetUserUniqueID();
    }

    /// <summary>
    /// 上报额外的头信息
    /// </summary>
    /// <param name="custom"></param>
    public static void SetHeaderInfo(Dictionary<string, object> custom) {
        // A null or empty dictionary is ignored instead of being sent.
        if (custom==null || custom.Count<=0) {
            return;
        }
        LGSDKCore.AppLogService.SetHeaderInfo(custom);
    }

    /// <summary>
    /// AB测相关配置获取接口
    /// </summary>
    /// <param name="key"></param>
    /// <param name="defaultValue"></param>
    public static string GetAbConfig(string key, string defaultValue)
    {
        // Any exception from the SDK falls back to defaultValue. For example, a call before init
        // can still return the default.
        string ret=defaultValue;
        try
        {
            ret = LGSDKCore.AppLogService.GetAbConfig(key, defaultValue);
        }
        catch (Exception)
        {

        }
        return ret;
    }

    /// <summary>
    /// 上报事件
    /// </summary>
    /// <param name="eventName"></param>
    /// <param name="paramJson"></param>
    public static void Report(string eventName, string paramJson = "") {
        
        // Events without a name are dropped, and missing parameters are sent as an empty JSON
        // object "{}".
        if (string.IsNullOrEmpty(eventName))
        {
            return;
        }

        string param= "{}";
        if (!string.IsNullOrEmpty(paramJson))
        {
            param = paramJson;
        }

        LGSDKCore.AppLogService.OnEventV3(eventName, param);
    }

    /// <summary>
    /// 获取设备id
    /// </summary>
    public static string GetDid()
    {
        return LGSDKCore.AppLogService.GetDid();
    }

    /// <summary>
    /// 获取udid
    /// </summary>
    public static string GetUdid()
    {
        return LGSDKCore.AppLogService.GetUdid();
    }

    /// <summary>
    /// 获得installID
    /// </summary>
    /// <returns></returns>
    public static string GetIid()
    {
        return LGSDKCore.AppLogService.GetIid();
    }

    /// <summary>
    /// 获得ssid
    /// </summary>
    /// <returns></returns>
    public static string GetSsid()
    {
        return LGSDKCore.AppLogService.GetSsid();
    }

    /// <summary>
    /// 获取会话udid
    /// </summary>
    /// <returns></returns>
    public static string GetClientUdid()
    {
        return LGSDKCore.AppLogService.GetClientUdid();
    }

    /// <summary>
    /// 获取缓存udid
    /// </summary>
    /// <returns></returns>
    public static string GetOpenUdid()
    {
        return LGSDKCore.AppLogService.GetOpenUdid();
    }

    /// <summary>
    /// 设置 Common Header 中的自定义的字段
    /// </summary>
    /// <param name="key">Common Header 中的字段的名称</param>
    /// <param name="value">Common Header 中的字段的值</param>
    public static void SetCommonHeader(string key, string value)
    {
        // Both key and value must be non-empty, otherwise nothing is sent.
        if (!(string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value)))
        {
            LGSDKCore.AppLogService.SetCommonHeader(key, value);
        }
    }

    /// <summary>
    /// 删除 Common Header 中的自定义字段
    /// </summary>
    /// <param name="key"></param>
    public static void RemoveCommonHeader(string key)
    {
        if (!string.IsNullOrEmpty(key))
        {
            LGSDKCore.AppLogService.RemoveCommonHeader(key);
        }
    }

    /// <summary>
    /// 设置渠道
    /// </summary>
    /// <param name="value"></param>
    public static void SetChannel(string value)
    {
        // Like the other setters in this region, an empty value is ignored instead of clearing the
        // field in the SDK.
        if (!string.IsNullOrEmpty(value))
        {
            LGSDKCore.AppLogService.SetChannel(value);
        }
    }

    /// <summary>
    /// 设置分区
    /// </summary>
    /// <param name="value"></param>
    public static void SetZoneID(string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            LGSDKCore.AppLogService.SetZoneID(value);
        }
    }

    /// <summary>
    /// 设置服务器Id
    /// </summary>
    /// <param name="value"></param>
    public static void SetServerID(string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            LGSDKCore.AppLogService.SetServerID(value);
        }
    }

    /// <summary>
    /// 设置OpenID
    /// </summary>
    /// <param name="value"></param>
    public static void SetSdkOpenId(string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            LGSDKCore.AppLogService.SetSdkOpenId(value);
        }
    }

    /// <summary>
    /// 设置用户类型
    /// </summary>
    /// <param name="value"></param>
    public static void SetUserType(string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            LGSDKCore.AppLogService.SetUserType(value);
        }
    }

    /// <summary>
    /// 设置角色Id
    /// </summary>
    /// <param name="value"></param>
    public static void SetRoleID(string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            LGSDKCore.AppLogService.SetRoleID(value);
        }
    }

    /// <summary>
    /// 设置角色等级
    /// </summary>
    /// <param name="value"></param>
    public static void SetUserLevel(string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            LGSDKCore.AppLogService.SetUserLevel(value);
        }
    }
    #endregion

    public static void AddApmTags(string key,string value)
    {
        // Both parts must be non-empty for the tag to be added.
        if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
        {
            LGSDKDevKit.AddApmTags(key, value);
        }
    }

    #region 账号系统

    /// <summary>
    /// 实名判断
    /// </summary>
    /// <param name="callback"></param>
    public static void RealNameCheck(Action<bool, object, object> callback)
    {
        // Without an account module the callback is never invoked, so callers waiting on it get no
        // answer.
        var accountManager = GetModule<AccountManager>(SDKModule.Account);
        accountManager?.RealNameCheck(callback);
    }

    /// <summary>
    /// 实名认证窗口
    /// </summary>
    /// <param name="callback"></param>
    public static void RealNameVerified(Action<bool, object> callback)
    {
        // As with RealNameCheck, a missing account module means the callback is never called.
        var accountManager = GetModule<AccountManager>(SDKModule.Account);
        accountManager?.RealNameVerified(callback);
    }

    /// <summary>
    /// 使用账号
    /// </summary>
    /// <param name="callback"></param>
    public static void AccountLogin(Action<bool, object> callback)
    {
        Debug.LogErrorFormat("AccountLogin enter");
        var mgr = GetModule<AccountManager>(SDKModule.Account);
        // Unlike the real-name calls, a missing module still answers, with false and a message.
        if (mgr != null)
        {
            Debug.LogErrorFormat("AccountLogin mgr != null");
            mgr.OnLogin(callback);
        }
        else
        {
            Debug.LogErrorFormat("AccountLogin mgr == null");
            callback?.Invoke(false, "登录模块没有加载!");
        }
    }

    /// <summary>
    /// 切换账号
    /// </summary>
    /// <param name="callback"></param>
    public static void AccountSwitch(Action<bool, object> callback)
    {
        var mgr = GetModule<AccountManager>(SDKModule.Account);
        if (mgr != null)
        {
            mgr.OnSwitchAccount(callback);
        }
        else
        {
            callback?.Invoke(false, "登录模块没有加载!");
        }
    }


    public static void AccountBind(Action<bool, object> callback)
    {
        var mgr = GetModule<AccountManager>(SDKModule.Account);
        if (mgr != null)
        {
            mgr.OnBindAccount(callback);
        }
        else
        {
            callback?.Invoke(false, "登录模块没有加载!");
        }
    }

    public static bool IsVisitor()
    {
        var mgr = GetModule<AccountManager>(SDKModule.Account);
        // With no account module the player is treated as a visitor.
        return mgr == null || mgr.IsVisitor();
    }

    public static LGUser GetUser()
    {
        return GetModule<AccountManager>(SDKModule.Account)?.GetUser();
    }


    #endregion
    /// <summary>
    /// 获得广告模块
    /// </summary>
    /// <param name="type"></param>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    static T GetModule<T>(SDKModule type)
    {
        // Asking for a type the stored module is not throws
        // InvalidCastException; a missing module gives null.
        return (T) GetModule(type);
    }
    /// <summary>
    /// 获得广告模块
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    static IOhayooSDKListener GetModule(SDKModule type)
    {
        // Null comes back both when no instance exists and when the module was never registered,
        // for example reward video with Ads_RewardVideo off.
        if (_instance != null)
        {
            IOhayooSDKListener module;
            if (_instance.modules.TryGetValue(type, out module))
            {
                return module;
            }

            return null;
        }

        return null;
    }

    public static string RewardGroupId
    {
        get
        {
            // An empty string before Awake or after destroy.
            if (_instance == null)
            {
                return "";
            }
            return _instance.RewardGroupId_Android;
        }
    }

    public static string FullScreenGroupId
    {
        get
        {
            if (_instance == null)
            {
                return "";
            }
            return _instance.FullScreenGroupId_Android;
        }
    }
    
    public bool IsInitialized { get; private set; }

    public static bool ShowLog
    {
        // False before Awake or after destroy, so Log stays silent then.
        get { return _instance != null && _instance.LogPrint; }
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public static void Initialize()
    {
        // Runs Init on the live instance. Like Start, it must not follow an earlier Init on the
        // same instance.
        if (_instance != null)
        {
            _instance.Init();
        }
    }

    public static void InitModule(SDKModule type)
    {
        // Runs OnInit again for one module, whether or not the SDK has finished starting.
        var module = GetModule(type);
        if (module != null)
            module.OnInit();
    }

    public static OhayooSdkUtils Instance
    {
        get { return _instance; }
    }

    #region 广告

    /// <summary>
    /// 预加载 激励视频广告
    /// </summary>
    public static void PreloadRewardAD()
    {
        // Reaches the module through AdsBase and does nothing when ads of this kind are switched
        // off.
        var mgr = GetModule<AdsBase>(SDKModule.RewardVideo);
        mgr?.PreloadAd();
    }

    /// <summary>
    /// 预加载 插屏广告
    /// </summary>
    public static void PreloadFullScreenAD()
    {
        var mgr = GetModule<AdsBase>(SDKModule.FullScreenAd);
        mgr?.PreloadAd();
    }

    /// <summary>
    /// 激励视频广告是否可用
    /// </summary>
    /// <returns></returns>
    public static bool IsRewardVideoAvailable()
    {
        // NoAdsTest is checked first, so the test switch reports true even with no module.
        if (NoAdsTest)
        {
            return true;
        }

        var mgr = GetModule<AdsBase>(SDKModule.RewardVideo);
        return mgr != null && mgr.IsAvailable();
    }

    /// <summary>
    /// 播放 激励视频广告
    /// </summary>
    /// <param name="callback"></param>
    public static void ShowRewardVideo(Action<bool, bool> callback, object args = null)
    {
        if (NoAdsTest)
        {
            callback?.Invoke(true, false);
            return;
        }

        // With no reward module the callback is never invoked, so the caller gets no result.
        var mgr = GetModule<AdsBase>(SDKModule.RewardVideo);
        mgr?.ShowAd(callback, args);
    }

    /// <summary>
    /// 插屏广告是否可用
    /// </summary>
    /// <returns></returns>
    public static bool IsShowFullScreenAdAvailable()
    {
        // Under NoAdsTest, full-screen ads report unavailable, the opposite of reward video.
        if (NoAdsTest)
        {
            return false;
        }

        var mgr = GetModule<AdsBase>(SDKModule.FullScreenAd);
        return mgr != null && mgr.IsAvailable();
    }

    /// <summary>
    /// 播放 插屏广告
    /// </summary>
    /// <param name="callback"></param>
    public static void ShowFullScreenAd(Action<bool> callback, object args = null)
    {
        var mgr = GetModule<FullScreenAdManager>(SDKModule.FullScreenAd);
        // Passes the caller only the second result of the module's callback. NoAdsTest is not
        // checked here, and a missing module means no callback.
        mgr?.ShowAd((isRewarded, isJumpLink) => { callback?.Invoke(isJumpLink); }, args);
    }

    #endregion

    public static void InAppRating()
    {
        // Only logs an error and has no other effect.
        Debug.LogError("sdk InAppRating not implement on android platform");
    }

    public static void VerifySensitiveWords(string sensitiveWords, Action<SensitiveWordsEnum> verifyResult)
    {
        // Passes the text and callback straight to the SDK.
        LGSDKDevKit.DevKitBaseService.VerifySensitiveWords(sensitiveWords, verifyResult);
    }

    public static SensitiveWordsEnum VerifySensitiveWords(string sensitiveWords)
    {
        var retEnum = SensitiveWordsEnum.UNKNOW;
        LGSDKDevKit.DevKitBaseService.VerifySensitiveWords(sensitiveWords, (p) =>
        {
            retEnum = p;
        });
        return retEnum;
    }
}

/// <summary>
/// Looks up named constants from the loaded config and parses them on request. Every getter calls
/// Init first. Parsed ints and floats are kept in separate caches until Dispose.
/// </summary>
public class OConstTable
{
    private static void Init()
    {
        // The table is built only while empty, so it fills on first use and again after Dispose.
        // For a repeated name, the first entry is kept and later ones are logged and skipped.
        if (_constTable.Count == 0)
        {
            foreach (KeyValuePair<int, ConfigToolGenerator.ConstConfig> _pair in Singleton<MetaDataManager>.instance.ConstConfig_Map)
            {
                if (_constTable.ContainsKey(_pair.Value.dataName))
                {
                    ADebug.LogE("OStringTable", "Duplicate TID [{0}]", _pair.Value.dataName);
                    continue;
                }
                _constTable.Add(_pair.Value.dataName, _pair.Value);
            }
        }
    }

    public static string GetStrConst(string tid)
    {
        Init();

        // An unknown name gives null, and a null name throws ArgumentNullException from the
        // dictionary lookup.
        if (!_constTable.ContainsKey(tid))
        {
            return null;
        }
        return _constTable[tid].dataValue;
    }

    public static int GetConst(string tid, int defaultValue = 0)
    {
        Init();

        // Only successful parses are cached. For example, "12" is cached as 12, while "abc"
        // returns defaultValue and is parsed again on every call.
        if (_intCache.ContainsKey(tid))
            return _intCache[tid];

        if (!_constTable.ContainsKey(tid))
        {
            return defaultValue;
        }

        if (int.TryParse(_constTable[tid].dataValue,out int value))
        {
            _intCache.Add(tid,value);
            return value;
        }

        return defaultValue;
    }

    public static float GetFloatConst(string tid, float defaultValue = 0)
    {
        Init();

        // Like GetConst, only values that parse are cached, so a bad entry keeps returning
        // defaultValue.
        if (_floatCache.ContainsKey(tid))
            return _floatCache[tid];

        if (!_constTable.ContainsKey(tid))
        {
            return defaultValue;
        }

        // The config writes decimals with a point ("0.05"), whatever the device's culture.
        if (float.TryParse(_constTable[tid].dataValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float value))
        {
            _floatCache.Add(tid, value);
            return value;
        }

        return defaultValue;
    }

    public static List<int> GetIntList(string tid)
    {
        Init();

        if (!_constTable.ContainsKey(tid))
        {
            return null;
        }

        // Pieces that do not parse are dropped. For example, "1,2,x,4" gives [1,2,4], and an empty
        // value gives an empty list. A new list is built on every call.
        string[] _vStrArr = _constTable[tid].dataValue.Split(',');
        List<int> _valueList = new List<int>();
        for (int i = 0; i < _vStrArr.Length; i++)
        {
            int _value;
            if(int.TryParse(_vStrArr[i],out _value))
            {
                _valueList.Add(_value);
            }
        }
        return _valueList;
    }

    public static void Dispose()
    {
        // Clearing the table makes the next getter rebuild it from the config map. Clearing the
        // caches drops old parsed values along with it.
        _constTable.Clear();
        _intCache.Clear();
        _floatCache.Clear();
    }

    public const string ConstConfigPath = "ConstConfig";
    private static Dictionary<string, ConfigToolGenerator.ConstConfig> _constTable = new Dictionary<string, ConfigToolGenerator.ConstConfig>();
    private static Dictionary<string, int> _intCache = new Dictionary<string, int>();
    private static Dictionary<string, float> _floatCache = new Dictionary<string, float>();
}
