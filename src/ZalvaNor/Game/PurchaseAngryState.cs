/*
 * Plays the reaction of a customer whose item is not on sale. The customer faces the shop keeper,
 * shows an angry head icon over the wanted item and sends a BI report. After the wait runs out, it
 * switches to ParamLeaveState toward a leave point taken from its current position.
 */
using UnityEngine;

namespace ZalvaNor.Game
{
    public class PurchaseAngryState : NPCState
    {
        private NPCModule m_npcModule;
        private PurchaseNPCData m_npcData;

        private float m_waitTime = 3; // 生气3秒后离开,
        private ConfigToolGenerator.NPCOrder m_npcOrder;
        public override void OnCreate(params object[] args)
        {
            base.OnCreate(args);
            m_npcData = m_npc.NpcData<PurchaseNPCData>();
            m_npcModule = Game.Instance.GetModule<NPCModule>();
        }

        /// <summary>
        /// The order config is looked up on each entry, since the NPC's order id decides the
        /// parting chat used later.
        /// </summary>
        public override void OnEnter(State previous, params object[] args)
        {
            m_npcOrder = MetaDataManager.instance.NPCOrder_Map[m_npc.orderId];
            m_npc.anim.Play("talk");
            m_npc.FaceNPC(m_npcModule.ShopKeeper);
            m_npc.UIRoot.CloseAllUI();
            m_npc.UIRoot.ShowItem(m_npcData.ItemId,
                                  UINPCHeadItem.NPCHeadType.Normal,
                                  UINPCHeadItem.NPCHeadState.Angry);
            BIHelper.instance.AngryNPCReport(m_npc);
        }

        /// <summary>
        /// Returning from a pushed state only restores the talk animation; the head icon set in
        /// OnEnter is left as it was.
        /// </summary>
        public override void OnPop(State previous)
        {
            m_npc.anim.Play("talk");
        }

        public override void OnUpdate()
        {
            m_waitTime -= Time.deltaTime;
            if (m_waitTime <= 0)
            {
                // Arguments are the leave target, this state's Param2[0], the order's OverChat and
                // Param3[0], in that order.
                stateMachine.SwitchState(
                    "ParamLeaveState",
                    m_npcModule.GetNPCLeavePos(m_npc.transform.position),
                    m_stateCfg.Param2[0],
                    m_npcOrder.OverChat,
                    m_stateCfg.Param3[0]);
            }
        }
    }
}
