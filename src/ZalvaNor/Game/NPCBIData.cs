using System;
using System.Collections.Generic;

namespace ZalvaNor.Game
{
    /// <summary>
    /// Counters for the analytics reports, saved under "NPCBI".
    /// </summary>
    [Serializable]
    public class NPCBIData
    {
        public int CurAngryRound = 0;
        public int CurPurchaseRound = 0;
        public int CurSpecialRound = 0;
        public int RecentPurchaseOrderId = 0;
        public int RecentPurchaseRound = 0;
        public int ServedPurchaseNPCCount = 0;

        /// <summary>
        /// Order type → special visitors of that type today.
        /// </summary>
        public Dictionary<int, int> todaySpecialNPCCount = new Dictionary<int, int>();

        /// <summary>
        /// Day the counts belong to, as yyyyMMdd.
        /// </summary>
        public int todaySpecialNPCRecordDay = 0;

        public void AddTodaySpecialNPCCount(int orderType, int count)
        {
            CheckTodaySpecialNPCCountRecord();
            int cur;
            todaySpecialNPCCount.TryGetValue(orderType, out cur);
            todaySpecialNPCCount[orderType] = cur + count;
        }

        public int GetTodaySpecialNPCCount(int orderType)
        {
            int count;
            todaySpecialNPCCount.TryGetValue(orderType, out count);
            return count;
        }

        /// <summary>
        /// False when the counts were from another day and have just been cleared (the caller
        /// saves then); true when they are today's.
        /// </summary>
        public bool CheckTodaySpecialNPCCountRecord()
        {
            int today = GetToday();
            if (todaySpecialNPCRecordDay == today)
            {
                return true;
            }
            todaySpecialNPCCount.Clear();
            todaySpecialNPCRecordDay = today;
            return false;
        }

        public static int GetToday()
        {
            DateTime now = GameTimeUtil.GetCurrentDateTime();
            return now.Year * 10000 + now.Month * 100 + now.Day;
        }
    }
}
