namespace ZalvaNor.Game
{
    /// <summary>
    /// Visitor of an only-chat order: shows "...", walks to the counter on a tap, plays the order's
    /// main chat with the shopkeeper and leaves.
    /// </summary>
    public class OnlyChatNPC : NPCBase
    {
        protected override void InitNpcBehaviour()
        {
            NPCModule npcModule = Game.Instance.GetModule<NPCModule>();
            stateMachine = new NPCStateMachine(this);
            // The walk to the counter and the chat read the chat state (type 4).
            int chatStateId = GetOrderStateId(4);
            stateMachine.RegisterState("EnterAndPatrolState", new EnterAndPatrolState(), npcModule.GetNPCStateIdByType(orderId, 1));
            stateMachine.RegisterState("ChatMoveToCounterState", new ChatMoveToCounterState(), chatStateId);
            stateMachine.RegisterState("Chat", new NPCChatState(), chatStateId);
            stateMachine.RegisterState("CommonLeaveState", new CommonLeaveState(), npcModule.GetNPCStateIdByType(orderId, 2));
            stateMachine.RegisterState("ParamLeaveState", new ParamLeaveState(), npcModule.GetNPCStateIdByType(orderId, 2));
            stateMachine.RegisterState("Pause", new NPCPauseState());
        }

        protected override void BeginNpcBehaviour()
        {
            stateMachine.SwitchState("EnterAndPatrolState");
        }
    }
}
