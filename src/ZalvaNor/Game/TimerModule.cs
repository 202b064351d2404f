using System;

namespace ZalvaNor.Game
{
    /// <summary>
    /// 游戏天数，以及小游戏（俄罗斯方块）次数的定时恢复
    /// </summary>
    public class TimerModule : GameModuleBase
    {
        private const string FIRST_DAY_KEY = nameof(TimerModule) + "_FirstDay";

        /// <summary>
        /// Checks the date and the play charges about once per second.
        /// </summary>
        private const float CHECK_INTERVAL = 1f;

        private DateTime m_firstDay;
        private float m_checkTimer = 0f;

        /// <summary>
        /// 第几天玩：第一次进入游戏那天为第 1 天
        /// </summary>
        public int days { get; private set; }

        public override void Init()
        {
            base.Init();
            // DateTime.MinValue means no day was saved yet, so today becomes the first day.
            m_firstDay = ZBS.PPE.GetDateTime(FIRST_DAY_KEY);
            if (m_firstDay == DateTime.MinValue)
            {
                m_firstDay = GameTimeUtil.GetCurrentDateTime().Date;
                ZBS.PPE.SetDateTime(FIRST_DAY_KEY, m_firstDay);
            }
            UpdateDays();
            RefillLittleGameTimes();
        }

        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
            // The timer manager's time and frame tasks advance with the game's frames.
            Singleton<TimerManager>.instance.Update(deltaTime);
            m_checkTimer += deltaTime;
            if (m_checkTimer < CHECK_INTERVAL)
            {
                return;
            }
            m_checkTimer = 0f;

            UpdateDays();
            RefillLittleGameTimes();
        }

        private void UpdateDays()
        {
            days = (GameTimeUtil.GetCurrentDateTime().Date - m_firstDay.Date).Days + 1;
        }

        /// <summary>
        /// Below "ELSPlayTimeMax" charges, one charge is added each time "LittleGameTimeStamp" +
        /// "ELSAddTime" seconds have passed, and the stamp moves on by ELSAddTime so the
        /// TetrisStartPanel countdown starts again. Time spent offline counts too.
        /// </summary>
        private void RefillLittleGameTimes()
        {
            int max = OConstTable.GetConst("ELSPlayTimeMax");
            int leftCnt = ZBS.PPE.GetInt("LittleGameTimes", 0);
            if (leftCnt >= max)
            {
                return;
            }

            int addTime = OConstTable.GetConst("ELSAddTime");
            long stamp = ZBS.PPE.GetLong("LittleGameTimeStamp", 0L);
            long now = GameTimeUtil.GetUnixTime();
            int added = 0;
            while (leftCnt < max && now - stamp >= addTime)
            {
                leftCnt++;
                stamp += addTime;
                added++;
            }

            if (added > 0)
            {
                ZBS.PPE.SetInt("LittleGameTimes", leftCnt);
                ZBS.PPE.SetLong("LittleGameTimeStamp", stamp);
            }
        }
    }
}
