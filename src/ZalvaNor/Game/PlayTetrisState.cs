using System;
using System.Collections.Generic;
using Ohayoo.RDCenter.uGUI;
using UnityEngine;

namespace ZalvaNor.Game
{
    /// <summary>
    /// The Tetris customer after a tap on its game icon: opens the start panel with the play time;
    /// each game end ("MN_EndTetris", again after an extra minute) is recorded and shows the finish
    /// panel with the reward; closing that panel sends the customer away. Closing the start panel
    /// without a game brings the icon back, and the customer leaves if no game begins before the
    /// wait runs out. Config row (type 7): Param1[0] play time, Param2[0] wait, in seconds.
    /// </summary>
    public class PlayTetrisState : NPCState
    {
        private const string START_PANEL = "TetrisStartPanel";
        private const string FINISH_PANEL = "TetrisFinishPanel";
        private const string PANEL_LAYER = "Normal";

        /// <summary>
        /// Used without a config row; the extra time the finish panel offers is a minute too.
        /// </summary>
        private const float DEFAULT_GAME_TIME = 60f;
        private const float DEFAULT_WAIT_TIME = 30f;

        private NPCModule m_npcModule;
        private bool m_bGameStarted = false;
        private bool m_bShowGameIcon = false;
        private float m_waitTimer = 0;

        public override void OnCreate(params object[] args)
        {
            base.OnCreate(args);
            m_npcModule = Game.Instance.GetModule<NPCModule>();
        }

        public override void OnEnter(State previous, params object[] args)
        {
            m_bGameStarted = false;
            m_bShowGameIcon = false;
            m_npc.anim.Play("idle");
            m_npc.FaceNPC(m_npcModule.ShopKeeper);
            // Kept while the game pauses this NPC (a pushed "Pause"): the game ends after the NPCs
            // are resumed.
            Messenger.AddListener("MN_BeginTetris", OnBeginTetris);
            Messenger.AddListener<bool, bool, int, int>("MN_EndTetris", OnEndTetris);
            OpenStartPanel();
        }

        public override void OnExit(State next)
        {
            base.OnExit(next);
            HideGameIcon();
            Messenger.RemoveListener("MN_BeginTetris", OnBeginTetris);
            Messenger.RemoveListener<bool, bool, int, int>("MN_EndTetris", OnEndTetris);
        }

        public override void OnUpdate()
        {
            if (m_bGameStarted)
            {
                return;
            }

            if (!m_bShowGameIcon)
            {
                if (UIRoot.Instance.GetUIWindowInLayer(START_PANEL, -1, PANEL_LAYER) == null)
                {
                    ShowGameIcon();
                }
                return;
            }

            // Only counts while the start panel is closed: a game started from an open panel must
            // still find the customer here.
            m_waitTimer -= Time.deltaTime;
            if (m_waitTimer <= 0)
            {
                stateMachine.SwitchState("CommonLeaveState");
            }
        }

        private void OpenStartPanel()
        {
            OhayooUGUI.GetOrOpenPanelUIWindow(START_PANEL, PANEL_LAYER).GetUserData("_", true).userFloat = GetCfgParam(m_stateCfg != null ? m_stateCfg.Param1 : null, DEFAULT_GAME_TIME);
        }

        private void ShowGameIcon()
        {
            m_bShowGameIcon = true;
            m_waitTimer = GetCfgParam(m_stateCfg != null ? m_stateCfg.Param2 : null, DEFAULT_WAIT_TIME);
            m_npc.UIRoot.ShowIcon("ABAsset/UI/Atlas/ChatPanel.spriteatlas", "ui_talk_game_icon",
                UINPCHeadItem.NPCHeadType.Normal, UINPCHeadItem.NPCHeadState.Normal);
            m_npc.UIRoot.uiNPCHeadItem.onItemClick += OnGameIconClick;
        }

        private void HideGameIcon()
        {
            if (!m_bShowGameIcon)
            {
                return;
            }
            m_bShowGameIcon = false;
            m_npc.UIRoot.uiNPCHeadItem.onItemClick -= OnGameIconClick;
            m_npc.UIRoot.CloseAllUI();
        }

        private void OnGameIconClick()
        {
            HideGameIcon();
            OpenStartPanel();
        }

        private void OnBeginTetris()
        {
            m_bGameStarted = true;
            HideGameIcon();
        }

        /// <summary>
        /// The reward is the idle income of everything bought. A try count of 0 lets the panel
        /// offer the extra minute.
        /// </summary>
        private void OnEndTetris(bool bTimeUp, bool bReturnClick, int tryTimes, int score)
        {
            if (!m_bGameStarted)
            {
                return;
            }
            int reward = Game.Instance.GetModule<MerchandiseModule>().GetTetrisReward()
                         + Game.Instance.GetModule<DecorationsModule>().GetTetrisReward();
            m_npcModule.ProcessTetrisGameOverBIData(bReturnClick, score, reward);

            var userData = OhayooUGUI.GetOrOpenPanelUIWindow(FINISH_PANEL, PANEL_LAYER).GetUserData("_", true);
            userData.userNumber = reward;
            userData.userLong = tryTimes;
            userData.userObject = (Action)OnFinishPanelClose;
        }

        private void OnFinishPanelClose()
        {
            stateMachine.SwitchState("CommonLeaveState");
        }

        private static float GetCfgParam(List<float> param, float defaultValue)
        {
            if (param != null && param.Count > 0)
            {
                return param[0];
            }
            return defaultValue;
        }
    }
}
