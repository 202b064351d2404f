namespace ZalvaNor.Game
{
    /// <summary>
    /// Visitor of a chat order that comes in by itself: shows "...", walks to the counter on a tap
    /// and chats with the shopkeeper, then leaves. The second NPC of a two-NPC order only follows
    /// the first one.
    /// </summary>
    public class ChatNPC : NPCBase
    {
        /// <summary>
        /// The chat order is the NPC's own order; it is recorded as finished when the NPC leaves.
        /// </summary>
        protected override void InitNPC()
        {
            base.InitNPC();
            NpcData().ChatOrder = GetOrderConfig();
        }

        protected override void InitNpcBehaviour()
        {
            NPCModule npcModule = Game.Instance.GetModule<NPCModule>();
            stateMachine = new NPCStateMachine(this);
            int leaveStateId = npcModule.GetNPCStateIdByType(orderId, 2);
            if (IsFollower())
            {
                stateMachine.RegisterState("ChatFollow", new ChatNPCFollowState());
            }
            else
            {
                // The walk to the counter and the chat read the chat state (type 4).
                int chatStateId = GetOrderStateId(4);
                stateMachine.RegisterState("EnterAndPatrolState", new EnterAndPatrolState(), npcModule.GetNPCStateIdByType(orderId, 1));
                stateMachine.RegisterState("ChatMoveToCounterState", new ChatMoveToCounterState(), chatStateId);
                stateMachine.RegisterState("Chat", new NPCChatState(), chatStateId);
            }
            stateMachine.RegisterState("CommonLeaveState", new CommonLeaveState(), leaveStateId);
            stateMachine.RegisterState("ParamLeaveState", new ParamLeaveState(), leaveStateId);
            stateMachine.RegisterState("Pause", new NPCPauseState());
        }

        protected override void BeginNpcBehaviour()
        {
            stateMachine.SwitchState(IsFollower() ? "ChatFollow" : "EnterAndPatrolState");
        }

        private bool IsFollower()
        {
            ChatNPCData data = NpcData<ChatNPCData>();
            return data != null && data.npcIndex > 0;
        }
    }
}
