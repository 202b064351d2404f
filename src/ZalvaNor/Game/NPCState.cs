namespace ZalvaNor.Game
{
    /// <summary>
    /// Base of every NPC state. The first registration argument, when it is an int, is the id of
    /// the state's row in the State config.
    /// </summary>
    public class NPCState : State
    {
        protected int stateCfgId = 0;
        protected ConfigToolGenerator.State m_stateCfg = null;

        /// <summary>
        /// Read through the machine, so it is already valid in OnCreate (RegisterState sets the
        /// machine first).
        /// </summary>
        protected NPCBase m_npc
        {
            get { return npcSM != null ? npcSM.npc : null; }
        }

        protected NPCStateMachine npcSM
        {
            get { return stateMachine as NPCStateMachine; }
        }

        public int StateCfgId
        {
            get { return stateCfgId; }
        }

        public ConfigToolGenerator.State StateCfg
        {
            get { return m_stateCfg; }
        }

        /// <summary>
        /// An id with no config row (-1 when the AI model has no state of the asked type) leaves the
        /// config null.
        /// </summary>
        public override void OnCreate(params object[] args)
        {
            base.OnCreate(args);
            if (args.Length > 0 && args[0] is int id)
            {
                stateCfgId = id;
                ConfigToolGenerator.State cfg;
                if (Singleton<MetaDataManager>.instance.State_Map.TryGetValue(id, out cfg))
                {
                    m_stateCfg = cfg;
                }
            }
        }

        /// <summary>
        /// Whether another NPC may start an NPC-to-NPC chat with this one now.
        /// </summary>
        public virtual bool CanNPCChatWithOther()
        {
            return false;
        }

        /// <summary>
        /// Offers a bubble chat to the state; true when the state takes it and will show it.
        /// </summary>
        public virtual bool SetStateBubbleChat(int id)
        {
            return false;
        }
    }
}
