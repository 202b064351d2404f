/*
 * Pauses an NPC in one of two ways chosen by args[0], either hiding its GameObject or freezing its
 * animator at speed 0, and undoes the same kind on exit. Other pause types change nothing.
 */
using UnityEngine;

namespace ZalvaNor.Game
{
    /// <summary>
    /// NPC暂停状态
    /// </summary>
    public class NPCPauseState : NPCState
    {
        private NPCPauseType m_pauseType;
        private float m_origAnimSpeed;

        public override void OnEnter(State previous, params object[] args)
        {
            m_pauseType = (NPCPauseType)args[0];
            switch (m_pauseType)
            {
                case NPCPauseType.PAUSE_AND_HIDE:
                {
                    m_npc.gameObject.SetActive(false);
                    break;
                }
                case NPCPauseType.ONLY_PAUSE:
                {
                    // The previous speed is saved so OnExit can restore it exactly.
                    m_origAnimSpeed = m_npc.anim.speed;
                    m_npc.anim.speed = 0;
                    break;
                }
            }
        }

        public override void OnExit(State next)
        {
            // OnExit uses the type stored in OnEnter, so the undo always matches the pause.
            switch (m_pauseType)
            {
                case NPCPauseType.PAUSE_AND_HIDE:
                {
                    m_npc.gameObject.SetActive(true);
                    break;
                }
                case NPCPauseType.ONLY_PAUSE:
                {
                    m_npc.anim.speed = m_origAnimSpeed;
                    break;
                }
            }
        }
    }
}
