/*
 * Holds the shared lifecycle of one ad slot. OnInit registers events and starts a preload, and
 * each subclass wires its mediation object's load and interaction callbacks to the protected On*
 * handlers. ShowAd either displays a ready ad or closes at once. Each handler updates the per-show
 * flags and raises a static event, shared by all instances and tagged with adsType. OnClose ends a
 * show: it releases the mediation object, raises E_Close, starts the next preload, runs
 * OnPreClose, then invokes the caller's callback with (isRewarded, isJumpLink) and resets both
 * flags.
 */
using ByteDance.Union;
using System;
using UnityEngine;

namespace Ohayoo.SDK
{
    public abstract class AdsBase : IOhayooSDKListener
    {
        public enum AdsType
        {
            RewardVideo,        //激励视频
            FullScreenAd,       //插屏广告        
        }

        protected AdsType adsType;
        protected Action<bool, bool> callback;
        protected object args;
        protected bool isJumpLink;           
        protected bool isRewarded;           
        protected bool isAvailable;


        protected string moduleName = "AdsBase";
        /// <summary>
        /// -1 retries without limit. A non-negative value caps consecutive failed loads, which are
        /// counted in curRetryCount and reset by any successful or cached load.
        /// </summary>
        protected int retryCount = -1;
        int curRetryCount;
        float retryTime = 30;

        protected object absMediation;


        public AdsBase(string moduleName)
        {
            this.moduleName = moduleName;
        }

        public AdsBase() { }

        #region Event
        public static event Action<AdsType> E_PreLoad;
        public static event Action<AdsType> E_LoadSuc;
        public static event Action<AdsType> E_LoadFail;
        public static event Action<AdsType, object> E_RewardVerify;
        public static event Action<AdsType, object> E_AdClick;
        public static event Action<AdsType, object> E_Show;
        public static event Action<AdsType, object> E_ShowFailed;
        public static event Action<AdsType, object> E_Skip;
        public static event Action<AdsType,object> E_Close;
        #endregion


        protected void Log(string format, params object[] args)
        {
            if(!OhayooSdkUtils.ShowLog) { return; }

            // The caller's format is embedded first, so its {0}-style placeholders are filled from
            // args by Debug.LogFormat. The whole line is wrapped in a rich-text colour tag.
            string msg = string.Format("AD({0}) : {1}", moduleName, format);
            Debug.LogFormat(string.Format("<color={0}>{1}</color>", "#FF33FF", msg), args);
        }

        #region OhayooSdkListener
        public virtual void OnInit() 
        {
            Log("OnInit");
            RegisterEvents();
            PreLoad();
        }
        public virtual void OnDestroy()
        {
            Log("OnDestroy");
            UnRegisterEvents();
        }
        #endregion
        protected virtual void RegisterEvents()
        {
            Log("RegisterEvents");
        }

        protected virtual void UnRegisterEvents()
        {
            Log("UnRegisterEvents");
        }

        public virtual void PreloadAd()
        {
            PreLoad();
        }

        protected virtual void PreLoad()
        {
            Log("PreLoad");
            E_PreLoad?.Invoke(adsType);
        }

        #region Mediation Callback
        protected virtual void OnLoadSuc()
        {
            curRetryCount = 0;
            // Marks the slot ready: IsAvailable reads this flag in ShowAd and in the subclass
            // PreLoad guard, which then skips reloading.
            isAvailable = true;            
            Log("OnLoadSuc");
            E_LoadSuc?.Invoke(adsType);
        }

        /// <summary>
        /// Same readiness bookkeeping as OnLoadSuc, but no E_LoadSuc event is raised.
        /// </summary>
        protected virtual void OnLoadCached()
        {
            curRetryCount = 0;
            isAvailable = true;            
            Log("OnLoadCached");
        }

        protected virtual void Dispose()
        {
            absMediation = null;
        }

        protected virtual void OnLoadFail(int code, string msg)
        {
            Log("OnLoadFail code = {0}, msg = {1}", code, msg);
            Dispose();
            E_LoadFail?.Invoke(adsType);
            // With -1 the || short-circuits and the counter never moves. With retryCount 2,
            // failures one and two push the counter to 1 and 2 and schedule a retry; the third
            // pushes it to 3 and stops retrying until a load succeeds.
            if (retryCount == -1 || ++curRetryCount <= retryCount)
            {
                UnitThreadUtil.QueueOnMainThread(() => {
                    PreLoad();
                }, retryTime);
            }

        }

        protected virtual void OnShow()
        {
            Log("OnShow");
            E_Show?.Invoke(adsType, args);
        }

        protected virtual void OnShowFailed()
        {
            Log("OnShowFailed");
            E_ShowFailed?.Invoke(adsType, args);
        }

        protected virtual void OnTimeOver()
        {            
            Log("OnTimeOver");
        }

        protected virtual void OnSkip()
        {
            Log("OnSkip");
            E_Skip?.Invoke(adsType, args);
        }

        protected virtual void OnClick()
        {
            Log("OnClick");
            isJumpLink = true;
            E_AdClick?.Invoke(adsType, args);
        }


        protected virtual void OnPreClose()
        {

        }

        protected virtual void OnClose()
        {
            Log("OnClose");
            Dispose();
            E_Close?.Invoke(adsType, args);
            args = null;
            // Runs after Dispose and before the callback. ShowAd already cleared isAvailable, so
            // the subclass guard lets a fresh load start.
            PreLoad();
            // Hook placed before the callback, so an override can still set isRewarded for this
            // show.
            OnPreClose();
            if (callback != null)
            {
                callback(isRewarded, isJumpLink);
                // Cleared so a later close event for the same show delivers no second result.
                callback = null;
            }
            isRewarded = false;
            isJumpLink = false;
        }

        protected virtual void OnRewardVerify()
        {
            Log("OnRewardVerify");
            isRewarded = true;
            E_RewardVerify?.Invoke(adsType, args);
        }
        #endregion

        protected abstract bool ShowMediationAd();


        public void ShowAd(Action<bool, bool> callback, object args)
        {
            this.args = args;

            Log("ShowAd");

            // The readiness is copied before the field is cleared, so the loaded ad counts as used
            // as soon as a show is attempted.
            bool isAvailable = IsAvailable();

            this.isAvailable = false;
            isJumpLink = false;
            isRewarded = false;

            this.callback = callback;

            // ShowMediationAd is only called when an ad was ready. On success, the callback waits
            // for the subclass's close callback to reach OnClose.
            if (isAvailable && ShowMediationAd())
            {
                E_Show?.Invoke(adsType, args);
                return;
            }

            // Reached when nothing was ready or the show call failed. The callback gets (false,
            // false) because both flags were just reset, and a new preload starts.
            OnClose();
        }

        #region helper
        /// <summary>
        /// 展示结果
        /// </summary>
        public string GetResult()
        {
            // A click takes precedence over the reward, so a rewarded ad that was also clicked
            // returns the first label.
            if (isJumpLink)
            {
                return "跳过";
            }
            else if (isRewarded)
            {
                return "成功";
            }
            else
            {
                return "失败";
            }
        }


        public virtual bool IsAvailable()
        {
            return isAvailable;
        }
        #endregion
    }
}
