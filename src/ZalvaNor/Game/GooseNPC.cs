/*
 * Sets up a goose NPC whose state machine patrols, can pause, and leaves through GooseLeaveState.
 * Its GooseNet child is linked back to it and hidden at start. Clicks raise onNPCClick and play
 * the NPC's special sound, and pause or resume requests reach only the patrol state.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Random = UnityEngine.Random;

namespace ZalvaNor.Game
{
    public class GooseNPC : NPCBase
    {
        public Action onNPCClick;
        
        private float m_origAnimSpeed;

        public GooseNet gooseNet;

        private void Awake()
        {
            // The Animator lives on the child named dae, and the sprite renderer is taken from
            // that same object.
            m_anim = transform.Find("dae").GetComponent<Animator>();
            m_npcSR = m_anim.GetComponent<SpriteRenderer>();
            
            // Searching inactive children as well finds the net even while it is disabled.
            gooseNet = GetComponentInChildren<GooseNet>(true);
            gooseNet.SetGooseNPC(this);
            gooseNet.gameObject.SetActive(false);
        }
        
        protected override void InitNpcBehaviour()
        {
            var npcModule = Game.Instance.GetModule<NPCModule>();
            this.stateMachine = new NPCStateMachine(this);
            var patrolStateID = npcModule.GetFirstStateIDByType(5);
            this.stateMachine.RegisterState("GoosePatrolState", new GoosePatrolState(), patrolStateID);
            this.stateMachine.RegisterState("Pause", new NPCPauseState());
            // Registered under the name ParamLeaveState, so GooseNet's switch by that name runs
            // the goose variant.
            this.stateMachine.RegisterState("ParamLeaveState", new GooseLeaveState(), 
                npcModule.GetNPCStateIdByType(orderId, 2));
        }

        protected override void BeginNpcBehaviour()
        {
            this.stateMachine.SwitchState("GoosePatrolState");
        }


        public override void OnClick(Vector2 pos)
        {
            onNPCClick?.Invoke();
            AudioModule am = Game.Instance.GetModule<AudioModule>();
            if (am != null)
                am.PlayNPCSpecialSound(cfgId);
        }

        public override void PauseMove()
        {
            if (this.stateMachine.currentState is GoosePatrolState state)
                state.PauseMove();
        }

        public override void ResumeMove()
        {
            if (this.stateMachine.currentState is GoosePatrolState state)
                state.ResumeMove();
        }
        
        public override void AdjustWalkAnimSpeed(float speed)
        {
            // The given speed is ignored; walk animations always play at speed 1.
            this.m_anim.speed = 1;
        }
        
    }
}
