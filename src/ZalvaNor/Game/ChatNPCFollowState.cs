using UnityEngine;

namespace ZalvaNor.Game
{
    /// <summary>
    /// The second NPC of a chat order keeps NPCModule.CHAT_NPC_OFFSET behind the first one (on the
    /// side opposite to where the first one faces) and leaves with it. The first NPC's own states
    /// do the patrol and the chat.
    /// </summary>
    public class ChatNPCFollowState : MoveState
    {
        private ChatNPCData m_npcData;
        private bool m_bLeaderFound = false;
        private bool m_bWalking = false;
        private Vector2 m_lastLeaderPos;

        public override void OnEnter(State previous, params object[] args)
        {
            m_npcData = m_npc.NpcData<ChatNPCData>();
            m_bLeaderFound = false;
            m_bWalking = false;
            // Both NPCs load on their own; this one waits outside until the leader is there.
            m_npc.transform.localPosition = m_npcModule.GetRandomNPCBornPos(false);
            m_npc.anim.Play("idle");
        }

        public override void OnPop(State previous)
        {
            m_npc.anim.Play(m_bWalking ? "walk" : "idle");
        }

        public override void OnUpdate()
        {
            if (m_bPauseMove)
            {
                return;
            }

            NPCBase leader = m_npcModule.GetNPCByUID(m_npcData.followUID);
            if (leader == null)
            {
                // Gone after it was there: it has left the shop.
                if (m_bLeaderFound)
                {
                    stateMachine.SwitchState("CommonLeaveState");
                }
                return;
            }
            if (leader.IsLeavingScene())
            {
                stateMachine.SwitchState("CommonLeaveState");
                return;
            }

            Vector2 leaderPos = leader.transform.localPosition;
            Vector2 target = leaderPos;
            target.x += leader.Direction == NPCDir.Right ? -NPCModule.CHAT_NPC_OFFSET : NPCModule.CHAT_NPC_OFFSET;
            if (!m_bLeaderFound)
            {
                m_bLeaderFound = true;
                m_lastLeaderPos = leaderPos;
                m_npc.transform.localPosition = ParseNPCPos(target);
                m_npc.Direction = leader.Direction;
                return;
            }

            float leaderSpeed = 0;
            if (Time.deltaTime > 0)
            {
                leaderSpeed = (leaderPos - m_lastLeaderPos).magnitude / Time.deltaTime;
            }
            m_lastLeaderPos = leaderPos;

            Vector2 curPos = m_npc.transform.localPosition;
            Vector2 moveVector = target - curPos;
            float distance = moveVector.magnitude;
            if (distance <= 0.01f)
            {
                if (m_bWalking)
                {
                    m_bWalking = false;
                    m_npc.anim.Play("idle");
                }
                m_npc.Direction = leader.Direction;
                return;
            }

            // As fast as the leader, and never slower than its own walk, so it catches up.
            float speed = Mathf.Max(m_npc.GetBaseWalkSpeed(), leaderSpeed);
            float step = Mathf.Min(speed * Time.deltaTime, distance);
            curPos += moveVector / distance * step;
            m_npc.transform.localPosition = ParseNPCPos(curPos);
            m_npc.Direction = moveVector.x >= 0 ? NPCDir.Right : NPCDir.Left;
            if (!m_bWalking)
            {
                m_bWalking = true;
                m_npc.anim.Play("walk");
                m_npc.AdjustWalkAnimSpeed(speed);
            }
        }
    }
}
