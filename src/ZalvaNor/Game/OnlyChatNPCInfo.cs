using System;
using System.Collections.Generic;

namespace ZalvaNor.Game
{
    /// <summary>
    /// Progress of the only-chat orders in the current round, saved under "OnlyChatNPCInfo".
    /// </summary>
    [Serializable]
    public class OnlyChatNPCInfo
    {
        public List<int> finishedOnlyChatNPCOrderId = new List<int>();

        /// <summary>
        /// Prerequisite order id → Unix seconds when it first left in this round (long.MaxValue
        /// until then).
        /// </summary>
        public Dictionary<int, long> curRoundPreNPCOrderGenTime = new Dictionary<int, long>();

        public long lastOnlyChatNPCLeaveTime = 0;

        /// <summary>
        /// Starts a new round. The global cooldown (lastOnlyChatNPCLeaveTime) carries over.
        /// </summary>
        public void Reset()
        {
            finishedOnlyChatNPCOrderId.Clear();
            curRoundPreNPCOrderGenTime.Clear();
        }
    }
}
