using System;
using System.Collections.Generic;

namespace ZalvaNor.Game
{
    /// <summary>
    /// Progress of the chat orders, saved under "ChatNPCInfo".
    /// </summary>
    [Serializable]
    public class ChatNPCInfo
    {
        public List<int> finishedChatOrder = new List<int>();

        /// <summary>
        /// Unix seconds when the last chat NPC left.
        /// </summary>
        public long lastLeaveNPCTime = 0;

        /// <summary>
        /// Purchase and angry NPCs that have left.
        /// </summary>
        public int normalNPCCount = 0;
    }
}
