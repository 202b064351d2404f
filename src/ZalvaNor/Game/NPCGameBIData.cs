using System;

namespace ZalvaNor.Game
{
    /// <summary>
    /// Mini-game play counts for the analytics reports, saved under "NPCGameBI".
    /// </summary>
    [Serializable]
    public class NPCGameBIData
    {
        public int TetrisTodayPlayCount = 0;
        public int TetrisTotalPlayCount = 0;

        /// <summary>
        /// Day TetrisTodayPlayCount belongs to, as yyyyMMdd.
        /// </summary>
        public int tetrisRecordDay = 0;

        /// <summary>
        /// False when the today count was from another day and has just been cleared (the caller
        /// saves then); true when it is today's.
        /// </summary>
        public bool CheckTetrisTodayPlayCountRecordTime()
        {
            int today = NPCBIData.GetToday();
            if (tetrisRecordDay == today)
            {
                return true;
            }
            TetrisTodayPlayCount = 0;
            tetrisRecordDay = today;
            return false;
        }
    }
}
