using UnityEngine;

namespace ZalvaNor.Game
{
    /// <summary>
    /// The goose walks in from the left and wanders between random points of the shop area, resting
    /// at each, until the net catches it (GooseNet switches to "ParamLeaveState"). A tap on the goose
    /// brings out the net. Config row (type 5): Param1[0] speed factor, Param2[0] seconds of rest at
    /// each point.
    /// </summary>
    public class GoosePatrolState : MoveState
    {
        private GooseNPC m_goose;
        private float m_speedFactor = 1;
        private float m_restTime = 0;

        /// <summary>
        /// Seconds of rest left; negative while walking.
        /// </summary>
        private float m_restTimer = -1;

        /// <summary>
        /// Entered without arguments, so MoveState.OnEnter (which reads a target and a speed) is not
        /// called.
        /// </summary>
        public override void OnEnter(State previous, params object[] args)
        {
            m_goose = m_npc as GooseNPC;
            m_speedFactor = 1;
            m_restTime = 0;
            if (m_stateCfg != null)
            {
                if (m_stateCfg.Param1.Count > 0)
                {
                    m_speedFactor = m_stateCfg.Param1[0];
                }
                if (m_stateCfg.Param2.Count > 0)
                {
                    m_restTime = m_stateCfg.Param2[0];
                }
            }

            m_npc.transform.localPosition = m_npcModule.GetRandomNPCBornPos(false);
            MoveToNextPoint();
            m_goose.onNPCClick += OnGooseClick;
        }

        public override void OnExit(State next)
        {
            base.OnExit(next);
            m_goose.onNPCClick -= OnGooseClick;
        }

        public override void OnPop(State previous)
        {
            if (m_restTimer >= 0)
            {
                m_npc.anim.Play("idle");
            }
            else
            {
                base.OnPop(previous);
            }
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            if (m_bPauseMove || m_restTimer < 0)
            {
                return;
            }
            m_restTimer -= Time.deltaTime;
            if (m_restTimer < 0)
            {
                MoveToNextPoint();
            }
        }

        protected override void OnReachDest()
        {
            m_npc.anim.Play("idle");
            m_restTimer = m_restTime;
        }

        private void MoveToNextPoint()
        {
            m_restTimer = -1;
            // A random point inside the area the customers walk in.
            InitMoveParam(m_npcModule.GetRandomNPCBornPos(true), m_speedFactor);
            PlayMoveAnim();
            m_npc.AdjustWalkAnimSpeed(m_moveSpeed.magnitude);
        }

        private void OnGooseClick()
        {
            m_goose.gooseNet.gameObject.SetActive(true);
        }
    }
}
