/*
 * Walks an NPC from where it stands to the leave position given by NPCModule, using the speed
 * value in its state config's Param1[0], and removes it from the scene on arrival. Once Param2[0]
 * seconds have passed, it shows the order's quit chat as a bubble dialog. A chat id set through
 * SetStateBubbleChat is used instead only if the order has no quit chat. Entry closes the head UI
 * and tells the NPC it has begun leaving.
 */
using UnityEngine;
using ZalvaNor.Game;

namespace ZalvaNor.Game
{
    public class CommonLeaveState : MoveState
    {
        private float m_stateTimer = 0;
        private int m_bubbleChatID = 0;
        private bool m_bBeginBubbleChat = false;
        private float m_beginBubbleChatTime = -1;
        private bool m_bSetBubbleChat = false;

        public override void OnEnter(State previous, params object[] args)
        {
            m_bSetBubbleChat = false;
            // MoveState.OnEnter is not called here, because it would read a destination and speed
            // from args; this state works out both itself.
            InitMoveParam(m_npcModule.GetNPCLeavePos(m_npc.transform.position), m_stateCfg.Param1[0]);

            m_npc.UIRoot.CloseAllUI();
            m_npc.anim.Play("walk");
            m_npc.AdjustWalkAnimSpeed(m_moveSpeed.magnitude);
            CalStateParam();

            m_npc.OnNPCBeginLeaveScene();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            m_stateTimer += Time.deltaTime;

            if (!m_bBeginBubbleChat && m_bubbleChatID > 0 && m_beginBubbleChatTime >= 0
                && m_stateTimer >= m_beginBubbleChatTime)
            {
                m_bBeginBubbleChat = true;
                m_npcModule.ShowNPCBubbleDialog(m_npc, m_bubbleChatID);
                // Only a chat taken from the order resets the bubble checker cooldown; an id
                // handed in through SetStateBubbleChat leaves the cooldown as it is.
                if (!m_bSetBubbleChat)
                    MonoSingleton<BubbleChatChecker>.Instance.ResetCD(0);
            }
        }

        private void CalStateParam()
        {
            m_beginBubbleChatTime = -1;
            m_bubbleChatID = 0;

            if (m_stateCfg != null)
            {
                m_beginBubbleChatTime = m_stateCfg.Param2[0];
            }

            var order = Singleton<MetaDataManager>.instance.NPCOrder_Map[m_npc.orderId];
            if (order != null)
            {
                m_bubbleChatID = order.QuitChat;
            }
        }

        protected override void OnReachDest()
        {
            m_npcModule.RemoveNPC(m_npc, NPCRemoveReason.LeaveScene);     
        }

        public override bool SetStateBubbleChat(int id)
        {
            if (m_bubbleChatID > 0)
                return false;
            m_bubbleChatID = id;
            m_bSetBubbleChat = true;
            return true;
        }
    }
}
