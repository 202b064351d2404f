namespace ZalvaNor.Game
{
    /// <summary>
    /// Customer of a sequence, loop or angry order: enters, asks for an item, walks to the counter
    /// and pays, or turns angry when the item is not on sale; may chat with the shopkeeper after
    /// paying when a chat order has been attached to it.
    /// </summary>
    public class PurchaseNPC : NPCBase
    {
        protected override void InitNpcBehaviour()
        {
            NPCModule npcModule = Game.Instance.GetModule<NPCModule>();
            stateMachine = new NPCStateMachine(this);
            // Walk to the counter, checkout and anger share the order's purchase state (type 3), so
            // they read the same config row; the chat states read the chat row (type 4).
            int purchaseStateId = GetOrderStateId(3);
            int chatStateId = GetOrderStateId(4);
            int leaveStateId = npcModule.GetNPCStateIdByType(orderId, 2);
            stateMachine.RegisterState("EnterAndPatrolState", new EnterAndPatrolState(), npcModule.GetNPCStateIdByType(orderId, 1));
            stateMachine.RegisterState("MoveToCounter", new PurchaseMoveToCounterState(), purchaseStateId);
            stateMachine.RegisterState("CheckOutState", new PurchaseCheckOutState(), purchaseStateId);
            stateMachine.RegisterState("PurchaseAngryState", new PurchaseAngryState(), purchaseStateId);
            stateMachine.RegisterState("WaitChat", new WaitToChatState());
            stateMachine.RegisterState("Chat", new NPCChatState(), chatStateId);
            stateMachine.RegisterState("CommonLeaveState", new CommonLeaveState(), leaveStateId);
            stateMachine.RegisterState("ParamLeaveState", new ParamLeaveState(), leaveStateId);
            stateMachine.RegisterState("Pause", new NPCPauseState());
            stateMachine.RegisterState("EEChat", new EEChatState());
        }

        protected override void BeginNpcBehaviour()
        {
            stateMachine.SwitchState("EnterAndPatrolState");
        }
    }
}
