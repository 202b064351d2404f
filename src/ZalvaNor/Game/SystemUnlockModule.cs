/*
 * Tracks which systems are unlocked as a list of SystemType numbers. Init loads the list from
 * ZBS.PPE under one key, queries scan it, and each new unlock appends a number and writes the
 * whole list back. Before Init runs, the empty list reports every system as locked.
 */
using System.Collections.Generic;

namespace ZalvaNor.Game
{
    /// <summary>
    /// 系统解锁：已解锁的系统按 SystemType 的数值保存
    /// </summary>
    public class SystemUnlockModule : GameModuleBase
    {
        private const string UNLOCKED_KEY = nameof(SystemUnlockModule) + "_Unlocked";

        private List<int> m_unlockedSystems = new List<int>();

        public override void Init()
        {
            base.Init();
            m_unlockedSystems = ZBS.PPE.GetIntList(UNLOCKED_KEY);
        }

        public bool IsSystemUnlock(SystemType type)
        {
            return m_unlockedSystems.Contains((int)type);
        }

        /// <summary>
        /// Unlocking a system that is already unlocked does nothing.
        /// </summary>
        public void UnlockSystem(SystemType type)
        {
            // This check keeps each number in the list at most once, so a repeated call neither
            // duplicates it nor rewrites storage.
            if (IsSystemUnlock(type))
            {
                return;
            }

            m_unlockedSystems.Add((int)type);
            ZBS.PPE.SetIntList(UNLOCKED_KEY, m_unlockedSystems);
        }
    }
}
