/*
 * Base state that moves an NPC in a straight line at constant velocity to a destination over a
 * computed travel time, then calls OnReachDest. Subclasses either pass destination and move value
 * through OnEnter args or call InitMoveParam themselves. PauseMove and ResumeMove freeze and
 * resume the per-frame step.
 */
using UnityEngine;

namespace ZalvaNor.Game
{
    /// <summary>
    /// NPC的移动状态
    /// </summary>
    public class MoveState : NPCState
    {
        protected Vector2 m_moveSpeed = Vector2.zero;
        protected Vector2 m_moveDestPos = Vector2.zero;
        protected float m_moveNeedTime;
        protected NPCModule m_npcModule;
        protected bool m_bPauseMove = false;
        /// <summary>
        /// True from InitMoveParam until the destination is reached; OnUpdate moves nothing while
        /// it is false.
        /// </summary>
        protected bool m_bParamInted = false;

        public override void OnCreate(params object[] args)
        {
            base.OnCreate(args);
            m_bParamInted = false;
            m_npcModule = Game.Instance.GetModule<NPCModule>();
        }

        public override void OnEnter(State previous, params object[] args)
        {
            PlayMoveAnim();
            var dest = (Vector2)args[0];
            float value = (float)args[1];
            InitMoveParam(dest, value);
            m_npc.AdjustWalkAnimSpeed(m_moveSpeed.magnitude);
        }

        protected virtual void InitMoveParam(Vector2 targetPos, float value)
        {
            // 1. 计算位置和速度
            var curPos = (Vector2)m_npc.transform.position;            
            m_moveDestPos = targetPos;
            var moveVector = m_moveDestPos - curPos;
            m_npc.Direction = moveVector.x >= 0 ? NPCDir.Right : NPCDir.Left;
            // A non-negative value scales the NPC's base walk speed: value 2 with base speed 1.5
            // gives speed 3, so a distance of 6 takes 2 s. Value 0 gives zero travel time, so
            // arrival fires on the next update.
            if (value >= 0)
            {
                float speed = value;
                speed *= m_npc.GetBaseWalkSpeed();
                m_moveSpeed = speed * moveVector.normalized;
                if (speed <= 0)
                {
                    m_moveNeedTime = 0;
                }
                else
                {
                    m_moveNeedTime = moveVector.magnitude / speed;
                }
            }
            else
            {
                // 直接移动到目标
                m_moveNeedTime = -value;
                // A negative value is the travel time: -4 over a distance of 8 gives speed 2.
                var tmpSpeed = moveVector.magnitude / m_moveNeedTime;
                m_moveSpeed = tmpSpeed * moveVector.normalized;
            }

            m_bParamInted = true;
        }

        public override void OnPop(State previous)
        {
            PlayMoveAnim();
            m_npc.Direction = m_moveSpeed.x >= 0 ? NPCDir.Right : NPCDir.Left;
        }

        public override void OnUpdate()
        {
            if (!m_bParamInted || m_bPauseMove)
                return;

            var realMoveTime = Time.deltaTime;
            var curPos = (Vector2)m_npc.transform.localPosition;
            // The last step is cut to the remaining time so the NPC does not overshoot the
            // destination.
            if (realMoveTime > m_moveNeedTime)
            {
                realMoveTime = m_moveNeedTime;
            }

            curPos += m_moveSpeed * realMoveTime;

            m_npc.transform.localPosition = ParseNPCPos(curPos);
            
            m_moveNeedTime -= Time.deltaTime;
            if (m_moveNeedTime <= 0)
            {
                // Cleared before OnReachDest, so an override that calls InitMoveParam for a new
                // leg sets it true again.
                m_bParamInted = false;
                OnReachDest();
            }
        }

        protected virtual void OnReachDest()
        {
            
        }

        public void PauseMove()
        {
            m_bPauseMove = true;
        }

        public void ResumeMove()
        {
            m_bPauseMove = false;
        }

        protected virtual Vector3 ParseNPCPos(Vector2 pos)
        {
            return NPCModule.ParseNPCRealPos(pos);
        }

        protected virtual void PlayMoveAnim()
        {
            m_npc.anim.Play("walk");
        }
    }
}
