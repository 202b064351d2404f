namespace ZalvaNor.Game
{
    /// <summary>
    /// The shopkeeper sits where it is, facing the customers. Entering tells the item-get show that
    /// the shopkeeper is back ("MN_ShopKeeperSeated"). Before the start tutorial it sits off screen
    /// until EnterShop, so this state never moves it.
    /// </summary>
    public class ShopKeeperSeatState : NPCState
    {
        public override void OnEnter(State previous, params object[] args)
        {
            m_npc.anim.Play("idle");
            m_npc.Direction = NPCDir.Left;
            ((ShopKeeperNPC)m_npc).OnSeated();
        }

        /// <summary>
        /// Back from a chat or a pause: only the idle animation again, no second seated message.
        /// </summary>
        public override void OnPop(State previous)
        {
            m_npc.anim.Play("idle");
        }
    }
}
