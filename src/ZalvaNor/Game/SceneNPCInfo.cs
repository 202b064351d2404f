using System;

namespace ZalvaNor.Game
{
    /// <summary>
    /// A purchase or angry NPC in the shop, saved in the "NPCInScene" list so it comes back after a
    /// restart.
    /// </summary>
    [Serializable]
    public class SceneNPCInfo
    {
        public int orderId;
        public string uid;

        public SceneNPCInfo()
        {
        }

        public SceneNPCInfo(int orderId, string uid)
        {
            this.orderId = orderId;
            this.uid = uid;
        }
    }
}
