/*
 * Leaves the scene toward a destination passed in args and removes the NPC through NPCModule on
 * arrival. Optional args add a bubble chat id and its delay. The bubble shows once the delay has
 * passed and no rich man purchase is under way.
 */
using UnityEngine;

namespace ZalvaNor.Game
{
    /// <summary>
    /// NPC用参数离开
    /// </summary>
    public class ParamLeaveState : MoveState
    {
        private float m_stateTimer = 0;
        private int m_bubbleChatID = 0;
        private bool m_bBeginBubbleChat = false;
        private float m_beginBubbleChatTime = -1;
        private bool m_bSetBubbleChat = false;

        public override void OnCreate(params object[] args)
        {
            m_stateTimer = 0;
            base.OnCreate(args);
        }

        public override void OnEnter(State previous, params object[] args)
        {
            // base.OnEnter reads args[0] as the destination and args[1] as the move value, and
            // plays the move animation.
            base.OnEnter(previous, args);

            m_npc.UIRoot.CloseAllUI();

            m_stateTimer = 0;
            m_bubbleChatID = 0;
            m_bBeginBubbleChat = false;
            m_bSetBubbleChat = false;
            m_beginBubbleChatTime = -1;

            // Missing args leave chat id 0 and delay -1, which means no bubble.
            if (args.Length >= 3)
            {
                m_bubbleChatID = (int)args[2];
            }
            
            if (args.Length >= 4)
            {
                m_beginBubbleChatTime = (float) args[3];
            }

            m_npc.OnNPCBeginLeaveScene();
        }

        public override bool CanNPCChatWithOther()
        {
            // With the default delay of -1, other NPCs may chat with this one from the start until
            // its own bubble begins.
            return m_stateTimer >= m_beginBubbleChatTime && !m_bBeginBubbleChat;
        }

        public override bool SetStateBubbleChat(int id)
        {
            if (m_bubbleChatID > 0)
                return false;
            m_bubbleChatID = id;
            m_bSetBubbleChat = true;
            return true;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            
            m_stateTimer += Time.deltaTime;

            if (!m_bBeginBubbleChat && m_bubbleChatID > 0 && m_beginBubbleChatTime >= 0
                && m_stateTimer >= m_beginBubbleChatTime)
            {
                // During a purchase the bubble is only postponed; the check repeats every frame.
                if (m_npcModule.IsRichManPurchasing())
                    return;

                m_bBeginBubbleChat = true;
                m_npcModule.ShowNPCBubbleDialog(m_npc, m_bubbleChatID);
                if (!m_bSetBubbleChat)
                    MonoSingleton<BubbleChatChecker>.Instance.ResetCD(0);
            }
        }

        protected override void OnReachDest()
        {
            m_npcModule.RemoveNPC(m_npc, NPCRemoveReason.LeaveScene);
        }
    }
}
