using System.Collections.Generic;

namespace ZalvaNor.Game
{
    /// <summary>
    /// Config ids of NPCs that just left. They count as still in the shop until invalidTime runs
    /// out, so the same NPC does not walk straight back in. Not saved.
    /// </summary>
    public class LeaveSceneNPCInfo
    {
        /// <summary>
        /// Seconds a leaving NPC is remembered.
        /// </summary>
        private const float REMEMBER_TIME = 3.0f;

        public float invalidTime = 0;
        public HashSet<int> npcIDs = new HashSet<int>();

        /// <summary>
        /// Adds the ids to the ones still remembered and restarts the time.
        /// </summary>
        public void Set(HashSet<int> ids)
        {
            npcIDs.UnionWith(ids);
            invalidTime = REMEMBER_TIME;
        }

        public void Reset()
        {
            npcIDs.Clear();
        }
    }
}
