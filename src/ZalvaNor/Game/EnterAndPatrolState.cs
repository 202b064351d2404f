/*
 * Places an NPC at its recovered position or at a random spawn point, then walks it through the
 * patrol points of its state config. On timers it shows a pre-chat bubble and then an interaction
 * icon. Order data supplies the pre-chat id and the AI model, whose State and Time pairs decide
 * when this state ends and which leave state follows. The single timer behind the bubble, the icon
 * and the auto exit stops while movement is paused. Rich man purchase messages hide the icon and
 * bring it back afterwards, and the chat-end message marks the bubble chat finished so the icon
 * may appear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniGameCtrl;

namespace ZalvaNor.Game
{
    /// <summary>
    /// 角色进入场景并巡逻
    /// </summary>
    public class EnterAndPatrolState : MoveState
    {
        /// <summary>
        /// Seconds spent in this state, counted only while movement is not paused; every timed
        /// check compares against this value.
        /// </summary>
        private float m_stateTimer = 0;
        private int m_bubbleChatID = 0;
        private bool m_bBeginBubbleChat = false;
        private bool m_bFinishBubbleChat = false;
        private float m_beginBubbleChatTime = -1;
        private float m_autoExitTime = -1;
        private ConfigToolGenerator.AIModel m_aiCfg;
        private ConfigToolGenerator.NPCOrder m_npcOrder;
        /// <summary>
        /// 1-based index of the patrol point being walked to; 1 maps to Param4 and 10 to Param13.
        /// </summary>
        private int m_patrolIndex = 0;
        /// <summary>
        /// Number of configured patrol points; it stays 0 until CalNextDestParam works it out.
        /// </summary>
        private int m_maxPatrolCount = 0;
        private int m_nextStateID = 0;
        /// <summary>
        /// Seconds after which the interaction icon may show; also the upper end of the window in
        /// which other NPCs may chat with this one.
        /// </summary>
        private float m_canBeginNPCGameTime = -1;
        private int m_npcGameType = 0;
        private bool m_bShowNPCGameIcon = false;
        private NPCDataBase m_npcData;
        private bool m_bSetBubbleChat = false;

        public override void OnCreate(params object[] args)
        {
            base.OnCreate(args);

            m_npcData = m_npc.NpcData();
        }

        public override void OnEnter(State previous, params object[] args)
        {
            m_bShowNPCGameIcon = false;
            m_bBeginBubbleChat = false;
            m_bFinishBubbleChat = false;
            m_bSetBubbleChat = false;
            m_patrolIndex = 1;
            m_maxPatrolCount = 0;
            m_stateTimer = 0;

            // MoveState.OnEnter is not called: it would read destination and speed from args,
            // while here they come from the patrol config through CalNextDestParam.
            Vector3 pos;
            // Recovered NPCs return to their saved initial position instead of a new random spawn.
            if (m_npcData.recoverData != null)
                pos = m_npcData.recoverData.initPos;
            else
                pos = m_npcModule.GetRandomNPCBornPos(false);
            m_npc.transform.localPosition = pos;

            m_npcOrder = Singleton<MetaDataManager>.instance.NPCOrder_Map[m_npc.orderId];
            m_bubbleChatID = m_npcOrder.PreChat;
            m_aiCfg = Singleton<MetaDataManager>.instance.AIModel_Map[m_npcOrder.AIModel];

            m_stateTimer = 0;

            m_npc.anim.Play("walk");

            // CalNextDestParam measures from the position set above; the timer values set by the
            // next two calls are read by OnUpdate from the following frame on.
            CalNextDestParam();
            CalAutoExitTime();
            CalOtherStateParam();
            
            Messenger.AddListener("MN_RichManBeginPurchase", OnRichManBeginPurchase);
            Messenger.AddListener("MN_RichManFinishPurchase", OnRichManFinishPurchase);
            Messenger.AddListener<int, List<string>, int, int>(
                "MN_OnChatEnd", OnChatFinish);
        }

        public override void OnPop(State previous)
        {
            // Uses the same 0.01 squared-speed threshold as CalNextDestParam: an NPC standing at a
            // point goes back to idle facing the shopkeeper, and a moving one goes back to walking
            // in its direction.
            if (m_moveSpeed.sqrMagnitude < 0.01f)
            {
                m_npc.FaceNPC(m_npcModule.ShopKeeper);
                m_npc.anim.Play("idle");
            }
            else
            {
                m_npc.anim.Play("walk");
                m_npc.Direction = m_moveSpeed.x >= 0 ? NPCDir.Right : NPCDir.Left;
            }
        }

        public override void OnExit(State next)
        {
            base.OnExit(next);

            m_npc.UIRoot.CloseAllUI();
            // Both head-item events are unhooked whichever icon type was shown; removing a handler
            // that was never added does nothing.
            m_npc.UIRoot.uiNPCHeadItem.onItemClick -= OnNPCGameIconClick;
            m_npc.UIRoot.uiNPCHeadItem.onChatNPCSelectStart -= OnNPCGameIconClick;
            Messenger.RemoveListener("MN_RichManBeginPurchase", OnRichManBeginPurchase);
            Messenger.RemoveListener("MN_RichManFinishPurchase", OnRichManFinishPurchase);
            Messenger.RemoveListener<int, List<string>, int, int>(
                "MN_OnChatEnd", OnChatFinish);
        }

        public override bool CanNPCChatWithOther()
        {
            // Other NPCs may chat with this one only from the bubble delay up to the icon time,
            // before this NPC's own bubble starts and while no icon shows. For example,
            // Param1[0]=3 and Param2[0]=10 allow it from 3 s to 10 s.
            return m_stateTimer >= m_beginBubbleChatTime && !m_bBeginBubbleChat 
                && m_stateTimer <= m_canBeginNPCGameTime && !m_bShowNPCGameIcon;
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            
            // While paused the timer does not advance, so every timed event is pushed back by the
            // length of the pause.
            if (m_bPauseMove)
            {
                return;
            }

            m_stateTimer += Time.deltaTime;

            // An exit time of -1 (the default) or 0 never triggers, so the NPC patrols until
            // something else switches its state.
            if (m_autoExitTime > 0 && m_stateTimer >= m_autoExitTime)
            {
                // A next state of type 2 is a parameter leave that takes the leave position, its
                // Param1[0] as speed, the quit chat and its Param2[0] as bubble delay; anything
                // else falls back to CommonLeaveState.
                if (Singleton<MetaDataManager>.instance.State_Map.ContainsKey(m_nextStateID) 
                    && Singleton<MetaDataManager>.instance.State_Map[m_nextStateID].Type == 2)
                {
                    var cfg = Singleton<MetaDataManager>.instance.State_Map[m_nextStateID];
                    npcSM.SwitchState(m_nextStateID,
                        m_npcModule.GetNPCLeavePos(m_npc.transform.position), 
                        cfg.Param1[0], m_npcOrder.QuitChat, cfg.Param2[0]);
                }
                else
                {
                    npcSM.SwitchState("CommonLeaveState");
                }

                // The report calls run after the switch request; the return below keeps the rest
                // of this frame from acting on the state being left.
                if (m_npc is RichManNPC)
                    BIHelper.instance.SpecialNPCReport(m_npc, false, 0, m_npcModule.GetTodaySpecialNPCCount(m_npcOrder.Type));
                
                if (m_npc is PurchaseNPC)
                {
                    if (m_npcOrder.Type == (int)ConstDefine.OrderType.ANGRY_NPC)
                    {
                        BIHelper.instance.AngryNPCReport(m_npc);
                    }
                    else
                    {
                        BIHelper.instance.PurchaseNPCReport(m_npc);
                    }
                }

                return;
            }

            // Called every frame once the time has come; after the icon is up, ShowNPCGame's own
            // guards make repeated calls do nothing.
            if (m_stateTimer >= m_canBeginNPCGameTime)
            {
                ShowNPCGame();
            }

            // The bubble never starts once the icon is showing. During a rich man purchase it is
            // only postponed, since its flag stays unset and the check repeats next frame.
            if (!m_bBeginBubbleChat && !m_bShowNPCGameIcon && m_bubbleChatID > 0 && m_beginBubbleChatTime >= 0
                && m_stateTimer >= m_beginBubbleChatTime)
            {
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
            // Example with three patrol points: reaching point 3 makes the index 4, which exceeds
            // 3. The NPC then loops back to point 1 when Param3[0] > 0, and otherwise stops idle
            // facing the shopkeeper.
            m_patrolIndex++;
            if (m_patrolIndex > m_maxPatrolCount)
            {
                if (m_stateCfg != null && m_stateCfg.Param3[0] > 0)
                {
                    m_patrolIndex = 1;
                }
                else
                {
                    m_npc.anim.Play("idle");
                    m_npc.FaceNPC(m_npcModule.ShopKeeper);
                    // With zero speed, and m_bParamInted already cleared by MoveState.OnUpdate,
                    // the NPC stays put for the rest of the state.
                    m_moveSpeed = Vector2.zero;
                    return;
                }
            }

            CalNextDestParam();
        }

        private void ShowNPCGame()
        {
            // Skipped when the icon is already shown, when no interaction is configured, during a
            // rich man purchase, or while a started bubble chat has not yet ended.
            if (m_bShowNPCGameIcon || m_npcGameType == 0)
                return;
            if (m_npcModule.IsRichManPurchasing())
                return;
            if (m_bBeginBubbleChat && !m_bFinishBubbleChat)
                return;

            switch (m_npcGameType)
            {
                case 1:
                {
                    this.m_npc.UIRoot.uiNPCHeadItem.onItemClick += OnNPCGameIconClick;
                    bool isRichMan = m_npc is RichManNPC;
                    this.m_npc.UIRoot.ShowIcon("ABAsset/UI/Atlas/ChatPanel.spriteatlas", "ui_talk_buy_icon",
                        isRichMan ? UINPCHeadItem.NPCHeadType.Silver : UINPCHeadItem.NPCHeadType.Normal, 
                        UINPCHeadItem.NPCHeadState.Normal);
                    break;
                }
                case 2:
                {
                    this.m_npc.UIRoot.ShowEllipsis(true, UINPCHeadItem.NPCHeadType.Normal, UINPCHeadItem.NPCHeadState.Normal);
                    this.m_npc.UIRoot.uiNPCHeadItem.onChatNPCSelectStart += OnNPCGameIconClick;
                    if (m_npc is ChatNPC)
                    {
                        m_npcData.biData.beginTime = GameTimeUtil.GetUnixTime();
                    }
                    break;
                }
                case 3:
                {
                    this.m_npc.UIRoot.uiNPCHeadItem.onItemClick += OnNPCGameIconClick;
                    this.m_npc.UIRoot.ShowIcon("ABAsset/UI/Atlas/ChatPanel.spriteatlas", "ui_talk_game_icon",
                        UINPCHeadItem.NPCHeadType.Normal, 
                        UINPCHeadItem.NPCHeadState.Normal);
                    break;
                }
            }

            // The flag also blocks the bubble chat and the chat window in CanNPCChatWithOther; any
            // non-zero type sets it, whether or not a case above matched.
            m_bShowNPCGameIcon = true;
        }

        private void CalNextDestParam()
        {
            if (m_stateCfg == null)
                return;

            // The point count is found once, from the highest non-empty Param list: for example,
            // Param4 to Param6 filled and Param7 to Param13 empty gives 3.
            if (m_maxPatrolCount == 0)
            {
                if (m_stateCfg.Param13.Count > 0)
                {
                    m_maxPatrolCount = 10;
                }
                else if (m_stateCfg.Param12.Count > 0)
                {
                    m_maxPatrolCount = 9;
                }
                else if (m_stateCfg.Param11.Count > 0)
                {
                    m_maxPatrolCount = 8;
                }
                else if (m_stateCfg.Param10.Count > 0)
                {
                    m_maxPatrolCount = 7;
                }
                else if (m_stateCfg.Param9.Count > 0)
                {
                    m_maxPatrolCount = 6;
                }
                else if (m_stateCfg.Param8.Count > 0)
                {
                    m_maxPatrolCount = 5;
                }
                else if (m_stateCfg.Param7.Count > 0)
                {
                    m_maxPatrolCount = 4;
                }
                else if (m_stateCfg.Param6.Count > 0)
                {
                    m_maxPatrolCount = 3;
                }
                else if (m_stateCfg.Param5.Count > 0)
                {
                    m_maxPatrolCount = 2;
                }
                else if (m_stateCfg.Param4.Count > 0)
                {
                    m_maxPatrolCount = 1;
                }
            }

            if (m_maxPatrolCount == 0 || m_patrolIndex > m_maxPatrolCount)
                return;

            Vector2 pos;
            float value;
            // Each point list holds x, y and the move value for InitMoveParam: a speed multiplier
            // when zero or more, or the travel time in seconds when negative.
            switch (m_patrolIndex)
            {
                case 1:
                {
                    pos = new Vector2(m_stateCfg.Param4[0], m_stateCfg.Param4[1]);
                    value = m_stateCfg.Param4[2];
                    break;
                }
                case 2:
                {
                    pos = new Vector2(m_stateCfg.Param5[0], m_stateCfg.Param5[1]);
                    value = m_stateCfg.Param5[2];
                    break;
                }
                case 3:
                {
                    pos = new Vector2(m_stateCfg.Param6[0], m_stateCfg.Param6[1]);
                    value = m_stateCfg.Param6[2];
                    break;
                }
                case 4:
                {
                    pos = new Vector2(m_stateCfg.Param7[0], m_stateCfg.Param7[1]);
                    value = m_stateCfg.Param7[2];
                    break;
                }
                case 5:
                {
                    pos = new Vector2(m_stateCfg.Param8[0], m_stateCfg.Param8[1]);
                    value = m_stateCfg.Param8[2];
                    break;
                }
                case 6:
                {
                    pos = new Vector2(m_stateCfg.Param9[0], m_stateCfg.Param9[1]);
                    value = m_stateCfg.Param9[2];
                    break;
                }
                case 7:
                {
                    pos = new Vector2(m_stateCfg.Param10[0], m_stateCfg.Param10[1]);
                    value = m_stateCfg.Param10[2];
                    break;
                }
                case 8:
                {
                    pos = new Vector2(m_stateCfg.Param11[0], m_stateCfg.Param11[1]);
                    value = m_stateCfg.Param11[2];
                    break;
                }
                case 9:
                {
                    pos = new Vector2(m_stateCfg.Param12[0], m_stateCfg.Param12[1]);
                    value = m_stateCfg.Param12[2];
                    break;
                }
                case 10:
                {
                    pos = new Vector2(m_stateCfg.Param13[0], m_stateCfg.Param13[1]);
                    value = m_stateCfg.Param13[2];
                    break;
                }
                default:
                {
                    ADebug.LogE("EnterAndPatrolState", $"Invalid patrol index {m_patrolIndex}");
                    return;
                }
            }
            InitMoveParam(pos, value);
            // A squared speed under 0.01 (a speed under 0.1) counts as standing: the NPC idles
            // facing the shopkeeper until the travel time runs out.
            if (m_moveSpeed.sqrMagnitude < 0.01f)
            {
                m_npc.anim.Play("idle");
                m_npc.FaceNPC(m_npcModule.ShopKeeper);
            }
            else
            {
                m_npc.anim.Play("walk");
                m_npc.AdjustWalkAnimSpeed(m_moveSpeed.magnitude);
            }
        }

        private void CalAutoExitTime()
        {
            // The defaults are no auto exit and next state id 0, and they stay that way when there
            // is no AI model or no state config id.
            SetStateAutoLeaveTime(-1);
            m_nextStateID = 0;
            if (m_aiCfg == null || stateCfgId == 0)
                return;

            // The AI model chains up to three states: being State1 means leaving after Time1 into
            // State2, and being State2 means leaving after Time2 into State3. The checks are not
            // exclusive, so a later matching slot overrides an earlier one.
            if (m_aiCfg.State1 == stateCfgId)
            {
                SetStateAutoLeaveTime(m_aiCfg.Time1);
                m_nextStateID = m_aiCfg.State2;
            }

            if (m_aiCfg.State2 == stateCfgId)
            {
                SetStateAutoLeaveTime(m_aiCfg.Time2);
                m_nextStateID = m_aiCfg.State3;
            }

            // As the last state in the chain, no next id is set, so OnUpdate falls back to
            // CommonLeaveState unless id 0 is a type-2 state.
            if (m_aiCfg.State3 == stateCfgId)
            {
                SetStateAutoLeaveTime(m_aiCfg.Time3);
            }
        }

        /// <summary>
        /// Zero or below disables the auto exit; a positive value is compared with the state timer,
        /// which started at entry.
        /// </summary>
        public void SetStateAutoLeaveTime(float time)
        {
            m_autoExitTime = time;
        }

        private void CalOtherStateParam()
        {
            m_beginBubbleChatTime = -1;
            m_canBeginNPCGameTime = -1;
            m_npcGameType = 0;

            if (m_stateCfg != null)
            {
                // Param1[0] is the bubble delay, Param2[0] the icon delay and Param2[1] the
                // interaction type, truncated to an int.
                m_beginBubbleChatTime = m_stateCfg.Param1[0];
                m_canBeginNPCGameTime = m_stateCfg.Param2[0];
                m_npcGameType = (int)m_stateCfg.Param2[1];
            }
        }

        private void OnNPCGameIconClick()
        {
            if (m_npcGameType == 0)
                return;
            
            stateMachine.SwitchState(m_npcModule.GetNPCGameStateName(m_npcGameType));
        }

        private void OnRichManBeginPurchase()
        {
            // The icon is hidden and its handlers removed, but the flag stays set. That keeps
            // anything from re-showing the icon during the purchase and tells the finish handler
            // to restore it.
            if (m_bShowNPCGameIcon)
            {
                m_npc.UIRoot.CloseAllUI();
                m_npc.UIRoot.uiNPCHeadItem.onItemClick -= OnNPCGameIconClick;
                m_npc.UIRoot.uiNPCHeadItem.onChatNPCSelectStart -= OnNPCGameIconClick;
            }
        }

        private void OnRichManFinishPurchase()
        {
            if (m_bShowNPCGameIcon)
            {
                m_bShowNPCGameIcon = false;
                ShowNPCGame();
            }
        }

        private void OnChatFinish(int id, List<string> npcGroup, int result, int r2)
        {
            // Any chat that ends for a group containing this NPC counts, whatever its id; this
            // unblocks the icon in ShowNPCGame.
            if (!npcGroup.Contains(m_npcData.uid))
            {
                return;
            }  
            
            this.m_bFinishBubbleChat = true;
        }

        public override bool SetStateBubbleChat(int id)
        {
            // An id is taken only if the state has no pre-chat of its own and no icon is showing;
            // a taken id is marked so the bubble cooldown is not reset when it plays.
            if (m_bubbleChatID > 0 || this.m_bShowNPCGameIcon)
                return false;
            m_bubbleChatID = id;
            m_bSetBubbleChat = true;
            return true;
        }
    }
}
