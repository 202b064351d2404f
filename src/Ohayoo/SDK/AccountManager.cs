/*
 * Wraps the ByteDance Union SDK's account, real-name, feedback and redemption services behind one
 * manager. OnInit must run first: it initializes AccountService and subscribes to the global login
 * events. Login, switch and bind each store one pending callback and then start the SDK flow. On
 * success, work is queued to the main thread that commits the pending AntiInfo, records the OpenID
 * and user, then invokes and drops the callback. The real-name, feedback and redemption methods
 * assign static SDK handler slots on each call, so only the latest caller's handlers receive
 * results.
 */
#nullable enable
using System;
using ByteDance.Union;
using ByteDance.Union.LGSDKAccount;
using ByteDance.Union.LGSDKDevKit;
using ByteDance.Union.LGSDKPayment;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Time = UnityEngine.Time;

namespace Ohayoo.SDK
{
    /// <summary>
    ///     SDK-适用时长
    /// </summary>
    public struct AntiInfo
    {
        /// <summary>
        /// Holds an absolute deadline in Unity Time.time seconds, not a remaining duration.
        /// </summary>
        private int canPlayTime;
        public int StateCode { get; private set; }

        /// <summary>
        ///     SDK-可玩时长(秒)
        /// </summary>
        public int CanPlayTime
        {
            get
            {
                // For example, SetAntiInfo at Time.time 100 with 5 minutes gives a deadline of
                // 400. At 250 this returns 150, and past 400 it clamps to 0.
                var num = this.canPlayTime - (int) Time.time;
                if (num >= 0) return num;
                return 0;
            }
        }

        public void SetAntiInfo(int stateCode, int canPlayTime)
        {
            // Keeps only the last decimal digit of the absolute value, so -23 becomes 3 and 10
            // becomes 0.
            StateCode = Math.Abs(stateCode) % 10;
            // The canPlayTime argument is in minutes and is converted to seconds.
            this.canPlayTime = (int) Time.time + canPlayTime * 60;
        }

        /// <summary>
        /// A state code of 0 allows play regardless of time. Any other code needs time remaining.
        /// </summary>
        public bool CanPlay => StateCode == 0 || CanPlayTime > 0;

        public void Clear()
        {
            // After Clear, StateCode is 0, so CanPlay is true.
            StateCode = 0;
            canPlayTime = 0;
        }
    }

    public sealed class AccountManager : IOhayooSDKListener
    {
        /// <summary>
        /// One slot shared by login, switch and bind. A new request replaces any earlier pending
        /// callback.
        /// </summary>
        private Action<bool, object>? callback;


        /// <summary>
        /// Set only by OnInit. OnDestroy does not reset it.
        /// </summary>
        private bool isAvailable = false;

        private LGUser lgUser;

        private string moduleName = "Account";

        // 内部临时
        private AntiInfo antiInfoTmp, antiInfo;

        public AccountManager()
        {
        }

        public AccountManager(string moduleName)
        {
            this.moduleName = moduleName;
        }

        private void Log(string format, params object[] args)
        {
            if (!OhayooSdkUtils.ShowLog) return;

            var msg = $"{moduleName} : {format}";
            Debug.LogFormat(string.Format("<color={0}>{1}</color>", "#3366FF", msg), args);
        }

        public void OnInit()
        {
            Log(nameof(OnInit));
            // The service is initialized before the handlers are attached.
            AccountService.Init();

            RegisterEvents();

            isAvailable = true;
        }

        public void OnDestroy()
        {
            Log(nameof(OnDestroy));
            // The same method groups are removed, so the delegates compare equal to the ones added
            // in RegisterEvents.
            UnRegisterEvents();
        }

        private void RegisterEvents()
        {
            LGAbsAccount.GlobalLoginSuccessCallback +=
                LoginSuccessCallback;
            LGAbsAccount.GlobalLoginFailCallback += LoginFailCallback;
        }

        private void UnRegisterEvents()
        {
            LGAbsAccount.GlobalLoginSuccessCallback -=
                LoginSuccessCallback;
            LGAbsAccount.GlobalLoginFailCallback -= LoginFailCallback;
        }

        private void LoginSuccessCallback(LGUser user,
            LGLoginInvokeMode mode)
        {
            void CallBack()
            {
                // Commits antiInfoTmp as it stands when the queued work runs, not when the SDK
                // event fired.
                antiInfo = antiInfoTmp;
                Log("OnLoginSuc LoginType:{0}, OpenID:{1} ", mode.ToString(),
                    user.OpenID);
                OhayooSdkUtils.OpenId = user.OpenID;
                lgUser = user;
                callback?.Invoke(true, user);
                OnClose();
            }

            // Hands CallBack to UnitThreadUtil with a 0.35 argument, instead of running it inside
            // the SDK event.
            UnitThreadUtil.QueueOnMainThread(CallBack, 0.35f);
        }

        private void LoginFailCallback(int code, string msg,
            LGLoginInvokeMode mode)
        {
            Log("OnLoginFail  code:{0}, msg:{1}, mode:{2}", code, msg, mode.ToString());
            // The callback is not cleared here, so a later success event still reaches it.
            callback?.Invoke(false, msg);
        }

        private void OnClose()
        {
            callback = null;
        }

        public void OnLogin(Action<bool, object> callback)
        {
            Debug.LogErrorFormat("OnLogin Enter");
            // Resets the pending AntiInfo before a new login so values from an earlier attempt are
            // not committed.
            antiInfoTmp.Clear();
            this.callback = callback;
            AccountService.NormalLogin();
        }

        public void OnSwitchAccount(Action<bool, object> callback)
        {
            antiInfoTmp.Clear();
            this.callback = callback;
            AccountService.SwitchAccount();
        }

        /// <summary>
        /// The callback may be null, in which case the result of the bind is not reported.
        /// </summary>
        public void OnBindAccount(Action<bool, object>? callback)
        {
            antiInfoTmp.Clear();
            this.callback = callback;
            AccountService.VisitorBindAccount();
        }

        public bool IsVisitor()
        {
            return AccountService.IsVisitor();
        }

        public LGUser? GetUser()
        {
            // Null until the first successful login.
            return lgUser;
        }

        public bool IsAvailable()
        {
            return isAvailable;
        }


        public AntiInfo SetAntiInfo(int stateCode, int canPlayTime)
        {
            // Writes both copies, so GetAntiInfo reflects the new values immediately, without
            // waiting for a login.
            antiInfoTmp.SetAntiInfo(stateCode, canPlayTime);
            antiInfo = antiInfoTmp;
            return antiInfo;
        }

        public AntiInfo GetAntiInfo()
        {
            return antiInfo;
        }


        /// <summary>
        ///     实名认证
        /// </summary>
        /// <param name="callback">回调</param>
        public void RealNameVerified(Action<bool, object> callback)
        {
            // Plain assignment replaces any handler set by an earlier call.
            LGAbsRealName.GlobalRealNameFailCallback = (Errno, ErrMsg) =>
            {
                var result = "RealNameVerified OnFail:" + Errno + ",errMsg:" + ErrMsg;
                Debug.Log(result);
                callback?.Invoke(false, result);
            };
            LGAbsRealName.GlobalRealNameSuccessCallback = isAdult =>
            {
                Debug.Log("RealNameVerified onSuc isAdult:" + isAdult);
                callback?.Invoke(true, isAdult);
            };
            RealNameService.RealNameAuth();
        }

        public void RealNameCheck(Action<bool, object, object> callback)
        {
            // Per-call delegates are passed directly here, unlike the static slots used elsewhere.
            RealNameService.CheckDeviceRealName(
                (isRealNameVerified, isAdult) =>
                {
                    Debug.Log("get device Verified onSuc isRealNameVerified:" + isRealNameVerified + "---isAdult:" +
                              isAdult);
                    callback?.Invoke(true, isRealNameVerified, isAdult);
                }, (Errno, ErrMsg) =>
                {
                    Debug.Log("get device Verified info OnFail:" + Errno + ",errMsg:" + ErrMsg);
                    // On failure, the second and third arguments carry the error code and message
                    // instead of the verification flags.
                    callback?.Invoke(false, Errno, ErrMsg);
                });
        }


        public void OpenUserFeedback(Action<int, bool> feedback)
        {
            // Orientation is captured before opening. On close, AutoRotation is restored only if
            // it was the setting at open time.
            var orientation = Screen.orientation;
            LGAbsFeedback.OnOpenSuccess = () =>
            {
                Debug.Log("反馈系统打开成功");
                // The first argument is 0 for the open outcome and 1 for the close event.
                feedback?.Invoke(0, true);
            };
            LGAbsFeedback.OnOpenFail = (code, message) =>
            {
                var result = $"反馈系统打开失败: code={code},msg={message}";
                Debug.Log(result);
                feedback?.Invoke(0, false);
            };
            LGAbsFeedback.OnClose = feedbackSuccess =>
            {
                if (orientation == ScreenOrientation.AutoRotation) Screen.orientation = ScreenOrientation.AutoRotation;
                Debug.Log("反馈系统关闭,用户反馈成功: " + feedbackSuccess);
                feedback?.Invoke(1, feedbackSuccess);
            };
            FeedbackService.OpenUserFeedback();
        }

        /// <summary>
        ///     兑换码查询
        /// </summary>
        public void InquireRedeemCode(string redeemCode, Action<bool, string> inquireback)
        {
            // These static slots are overwritten on each call, so concurrent inquiries share the
            // latest handlers.
            LGAbsRedemtion.OnInquireSuccess = json =>
            {
                Debug.Log("OnRedemptionInquireSuc-- 兑换码详情json : " + json);
                inquireback?.Invoke(true, json);
            };
            LGAbsRedemtion.OnInquireFail = (code, message) =>
            {
                Debug.Log("OnRedemptionInquireError-- code : " + code + "--message : " + message);
                inquireback?.Invoke(false, message);
            };

            Debug.Log("Redeem 被调用code:" + redeemCode);
            RedemptionService.InquireRedeemCode(redeemCode);
        }

        /// <summary>
        ///     兑换
        /// </summary>
        public void ConfirmRedeemCode(string redeemCode, Action<bool, string> confirmback)
        {
            // These confirmation slots are also replaced on each call and are separate from the
            // inquiry slots.
            LGAbsRedemtion.OnConfirmRedeemSuccess = result =>
            {
                Debug.Log("OnRedemptionConfirmSuc-- result : " + result);
                confirmback?.Invoke(true, result);
            };
            LGAbsRedemtion.OnConfirmRedeemFail = (code, message) =>
            {
                Debug.Log("OnRedemptionConfirmError-- code : " + code + "--message : " + message);
                confirmback?.Invoke(false, message);
            };
            RedemptionService.ConfirmRedeemCode(redeemCode);
        }
    }
}
