/*
 * Asks the LGSDKDevKit real-name service whether the device is verified and whether the user is an
 * adult, and keeps both answers. It also registers a global anti-addiction callback that quits the
 * application whatever result it receives.
 */
using System.Security.Cryptography;
using ByteDance.Union;
using UnityEngine;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

namespace ZalvaNor.Game
{
    /// <summary>
    /// 防沉迷
    /// </summary>
    public class AntiAddition : MonoSingleton<AntiAddition>
    {
        private bool m_isAdult = false;
        private bool m_isRealNameVerified = false;
        /// <summary>
        /// Stays false until the check succeeds, and is set back to false when the check reports an
        /// error.
        /// </summary>
        public bool IsAdult
        {
            get { return m_isAdult; }
        }

        /// <summary>
        /// 初始化监听
        /// </summary>
        public void InitListener()
        {
            ByteDance.Union.LGSDKDevKit.RealNameService.CheckDeviceRealName(
                (isRealNameVerified, isAdult) =>
                {
                    m_isRealNameVerified = isRealNameVerified;
                    m_isAdult = isAdult;
                },
                (errno, errMsg) =>
                {
                    m_isRealNameVerified = false;
                    m_isAdult = false;
                });
            //防沉迷全局回调
            LGAbsRealName.GlobalAntiAddictionCallback = (result) =>
            {
                Application.Quit();
            };
        }
    }
}
