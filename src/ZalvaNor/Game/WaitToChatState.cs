/*
 * Shows an ellipsis over the NPC and switches to the Chat state when it is selected, recording in
 * the NPC's bi data when the wait began and when it ended.
 */
using UnityEngine;

namespace ZalvaNor.Game
{
    /// <summary>
    /// 角色等待聊天状态
    /// 只是显示一个点点点点，当点击时直接切换到聊天状态
    /// </summary>
    public class WaitToChatState : NPCState
    {
        private NPCDataBase m_npcData;
        
        public override void OnEnter(State previous, params object[] args)
        {
            base.OnEnter(previous, args);
            m_npcData = m_npc.NpcData();

            m_npc.UIRoot.ShowEllipsis(true, UINPCHeadItem.NPCHeadType.Normal, UINPCHeadItem.NPCHeadState.Normal);
            m_npc.UIRoot.uiNPCHeadItem.onChatNPCSelectStart += OnChatClick;

            m_npcData.biData.beginTime = GameTimeUtil.GetUnixTime();
        }

        public override void OnExit(State next)
        {
            base.OnExit(next);
            
            m_npc.UIRoot.CloseAllUI();
            m_npc.UIRoot.uiNPCHeadItem.onChatNPCSelectStart -= OnChatClick;

            // Recorded on any exit, not only after a click; m_npcData is set in OnEnter, so OnExit
            // depends on OnEnter having run.
            m_npcData.biData.clickTime = GameTimeUtil.GetUnixTime();
        }

        private void OnChatClick()
        {
            stateMachine.SwitchState("Chat");
        }
    }
}
