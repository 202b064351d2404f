namespace ZalvaNor.Game
{
    /// <summary>
    /// After a tap on its "..." a chat customer walks to the counter and starts its chat there.
    /// Config row (the chat state): Param1[0] speed factor.
    /// </summary>
    public class ChatMoveToCounterState : MoveState
    {
        public override void OnEnter(State previous, params object[] args)
        {
            // The counter spot is only borrowed: the slot index lives in purchase data, which a chat
            // customer does not have.
            int index;
            var destPos = m_npcModule.GetPurchaseNPCPos(out index);

            float speed = 1;
            if (m_stateCfg != null && m_stateCfg.Param1.Count > 0)
            {
                speed = m_stateCfg.Param1[0];
            }
            InitMoveParam(destPos, speed);
            PlayMoveAnim();
            m_npc.AdjustWalkAnimSpeed(m_moveSpeed.magnitude);
            // The tap on the "..." is the click time of the chat report.
            m_npc.NpcData().biData.clickTime = GameTimeUtil.GetUnixTime();
        }

        protected override void OnReachDest()
        {
            stateMachine.SwitchState("Chat");
        }
    }
}
