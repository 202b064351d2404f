/*
 * Holds an NPC in a conversation until the chat with the given id ends for a group that contains
 * this NPC, then pops itself and runs the finish callback. Only the NPC flagged as main starts the
 * dialogue through DialogueModule. While the dialogue runs, that NPC switches every participant
 * between talk and idle as the speaker changes. The animator runs at speed 1 during the chat and
 * gets its saved speed back on exit. The chat-end listener is attached only while this state is on
 * top: added on enter and pop, removed on push and exit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalvaNor.Game
{
    public class EEChatState : NPCState
    {
        private NPCBase m_target;
        private int m_chatId;
        private Action m_onChatFinish;
        private float m_origAnimSpeed;
        private List<string> m_allNpc;
        private bool m_isMainNPC;
        private NPCModule m_npcModule;
        private long m_chatInstId;

        public override void OnCreate(params object[] args)
        {
            base.OnCreate(args);
            m_npcModule = Game.Instance.GetModule<NPCModule>();
        }

        public override void OnEnter(State previous, params object[] args)
        {
            base.OnEnter(previous, args);
            
            // Args are read by position: target NPC, chat id, uids of all participants, finish
            // callback, and whether this NPC is the main one.
            m_target = args[0] as NPCBase;
            m_chatId = (int) args[1];
            m_allNpc = args[2] as List<string>;
            m_onChatFinish = args[3] as Action;
            m_isMainNPC = (bool) args[4];

            m_npc.FaceNPC(m_target);

            m_origAnimSpeed = m_npc.anim.speed;
            m_npc.anim.speed = 1;
            BeginChat();
            
            Messenger.AddListener<int, List<string>, int, int>(
                "MN_OnChatEnd", OnChatFinish);
        }

        public override void OnPop(State previous)
        {
            base.OnPop(previous);
            
            Messenger.AddListener<int, List<string>, int, int>(
                "MN_OnChatEnd", OnChatFinish);
        }
        
        public override void OnPush(State previous)
        {
            base.OnPush(previous);
            
            Messenger.RemoveListener<int, List<string>, int, int>(
                "MN_OnChatEnd", OnChatFinish);
        }

        public override void OnExit(State next)
        {
            base.OnExit(next);
            
            m_npc.anim.speed = this.m_origAnimSpeed;
            
            Messenger.RemoveListener<int, List<string>, int, int>(
                "MN_OnChatEnd", OnChatFinish);
        }

        private void OnChatFinish(int id, List<string> npcGroup, int result, int r2)
        {
            if (this.m_chatId != id || !npcGroup.Contains(m_npc.uid))
            {
                return;
            }
            // The state is popped before the callback runs, so the callback finds the state
            // machine already back on the previous state.
            this.stateMachine.Pop();
            this.m_onChatFinish?.Invoke();
        }

        private void BeginChat()
        {
            if (!m_isMainNPC)
                return;
            
            var module = Game.Instance.GetModule<DialogueModule>();
            this.m_chatInstId = module.OnChatStartShowDialogue(
                this.m_allNpc, this.m_chatId,
                null, "",
                false, 
                OnCurrentChatNPCChange,
                false);
        }
        
        private void OnCurrentChatNPCChange(string uid, long chatInstId)
        {
            // Speaker changes from other chat instances are ignored by comparing against the id
            // returned when this chat started.
            if (chatInstId != this.m_chatInstId)
            {
                return;
            }

            foreach (var npcUid in this.m_allNpc)
            {
                var npcInstance = this.m_npcModule.GetNPCByUID(npcUid);
                if (uid == npcUid)
                {
                    npcInstance.anim.Play("talk");
                }
                else
                {
                    npcInstance.anim.Play("idle");
                }
            }
        }
    }
}
