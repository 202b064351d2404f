using System;

namespace ZalvaNor.Game
{
    /// <summary>
    /// Cycle of the special visitors (goose, rich man, Tetris player), saved under
    /// "SpecialNPCInfo".
    /// </summary>
    [Serializable]
    public class SpecialNPCInfo
    {
        /// <summary>
        /// Index into the special orders sorted by id.
        /// </summary>
        public int curIndex = 0;
        public long lastEnterTime = 0;
        public long lastLeaveTime = 0;

        /// <summary>
        /// Seconds left before the next special visitor comes.
        /// </summary>
        public float nextGenCountdown = 0;

        /// <summary>
        /// Item that must be bought before special visitors come, from the const
        /// "SpecialNPCUnlockItem"; -1 until it has been read.
        /// </summary>
        public int unlockItemId = -1;

        public void Reset()
        {
            curIndex = 0;
            lastEnterTime = 0;
            lastLeaveTime = 0;
        }

        /// <summary>
        /// Reads the unlock item from config. True when it was not set yet or has changed; the
        /// cycle then starts over from the first special order.
        /// </summary>
        public bool CheckUnlockItemId()
        {
            int id = OConstTable.GetConst("SpecialNPCUnlockItem", 0);
            if (id == unlockItemId)
            {
                return false;
            }
            unlockItemId = id;
            Reset();
            return true;
        }

        public override string ToString()
        {
            return string.Format("SpecialNPCInfo index:{0} countdown:{1} enter:{2} leave:{3} unlockItem:{4}",
                curIndex, nextGenCountdown, lastEnterTime, lastLeaveTime, unlockItemId);
        }
    }
}
