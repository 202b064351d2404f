namespace ZalvaNor.Game
{
    /// <summary>
    /// Data an NPC is created with. Not saved: scene NPCs are restored from SceneNPCInfo.
    /// </summary>
    public class NPCDataBase
    {
        public string uid;
        public int cfgId;
        public int orderCfgId;

        /// <summary>
        /// Set only for an NPC recreated after a restart; its patrol starts at the saved position.
        /// </summary>
        public NPCRecoverData recoverData = null;

        /// <summary>
        /// The chat order this NPC takes part in, or null.
        /// </summary>
        public ConfigToolGenerator.NPCOrder ChatOrder = null;

        public BIData biData = new BIData();

        /// <summary>
        /// Values gathered for the analytics reports of this visit; times are Unix seconds.
        /// </summary>
        public class BIData
        {
            public int curPurchaseRound;
            public int curAngryRound;
            public int curSpecialRound;
            public long beginTime;
            public long clickTime;
            public int headClickTimes;
        }
    }
}
