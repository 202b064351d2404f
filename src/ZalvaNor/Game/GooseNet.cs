/*
 * Net attached to a goose. Catching plays the goose's touch animation and pauses it, a separate
 * call shows the catch effect, and starting a drag sends the goose off through its leave state.
 * SetGooseNPC must run before these calls, which GooseNPC.Awake does.
 */
using System;
using UnityEngine;
using DG.Tweening; 


namespace ZalvaNor.Game
{
    public class GooseNet : MonoBehaviour
    {
        public GameObject catchEffect;
        private Animator m_anim;
        [HideInInspector]
        public Action OnGooseBeginDragCb;

        private GooseNPC m_goose;
        
        private void Awake()
        {
            m_anim = GetComponent<Animator>();
            catchEffect.gameObject.SetActive(false);
        }

        public void SetGooseNPC(GooseNPC goose)
        {
            m_goose = goose;
        }

        public void OnGooseCatched()
        {
            m_goose.anim.Play("touch");
            m_goose.PauseMove();
        }

        public void OnPlayEffect()
        {
            catchEffect.gameObject.SetActive(true);
        }

        public void OnBeginDrag()
        {
            // The callback runs first. Only a destination and speed multiplier 10 are then passed,
            // so the leave state gets no bubble chat.
            OnGooseBeginDragCb?.Invoke();
            // 拖起鹅时 直接播放离开
            m_goose.stateMachine.SwitchState("ParamLeaveState", 
                Game.Instance.GetModule<NPCModule>().GetNPCLeavePos(m_goose.transform.position),
                10f
                );
        }
    }
}
