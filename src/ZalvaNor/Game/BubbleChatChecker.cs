using System.Collections.Generic;
using UnityEngine;

namespace ZalvaNor.Game
{
    /// <summary>
    /// Now and then lets an NPC say a line of its own: an entering NPC one of its PreChat lines, a
    /// leaving one one of its BuyChat lines. The line is handed to the NPC's state, which shows it
    /// when it can. Every bubble restarts the cooldown, so bubbles do not pile up.
    /// </summary>
    public class BubbleChatChecker : MonoSingleton<BubbleChatChecker>
    {
        /// <summary>
        /// Seconds between two bubbles.
        /// </summary>
        private const float BUBBLE_CHAT_CD = 15f;

        private const int ENTER_STATE_TYPE = 1;
        private const int LEAVE_STATE_TYPE = 2;

        private float m_cd = BUBBLE_CHAT_CD;
        private HashSet<int> m_stateTypes = new HashSet<int> { ENTER_STATE_TYPE, LEAVE_STATE_TYPE };
        private List<int> m_chatCache = new List<int>();

        /// <summary>
        /// Restarts the cooldown, plus extraTime seconds.
        /// </summary>
        public void ResetCD(float extraTime)
        {
            m_cd = BUBBLE_CHAT_CD + extraTime;
        }

        private void Update()
        {
            m_cd -= Time.deltaTime;
            if (m_cd > 0)
            {
                return;
            }
            m_cd = BUBBLE_CHAT_CD;

            if (Game.Instance == null)
            {
                return;
            }
            NPCModule npcModule = Game.Instance.GetModule<NPCModule>();
            if (npcModule == null)
            {
                return;
            }

            List<NPCBase> npcs = npcModule.GetNPCWithStateType(m_stateTypes);
            if (npcs.Count == 0)
            {
                return;
            }
            // Starts at a random NPC and takes the first one whose state accepts a line.
            int start = Random.Range(0, npcs.Count);
            for (int i = 0; i < npcs.Count; i++)
            {
                NPCBase npc = npcs[(start + i) % npcs.Count];
                NPCState state = npc.stateMachine.currentState as NPCState;
                ConfigToolGenerator.State stateCfg = npc.GetNPCStateCfg();
                if (state == null || stateCfg == null)
                {
                    continue;
                }
                int chatId = GetBubbleChatId(npc.cfgId, stateCfg.Type == ENTER_STATE_TYPE ? NPCBubbleChatType.ENTER : NPCBubbleChatType.BUY_FINISH);
                if (chatId > 0 && state.SetStateBubbleChat(chatId))
                {
                    ResetCD(0);
                    return;
                }
            }
        }

        private int GetBubbleChatId(int npcCfgId, NPCBubbleChatType type)
        {
            ConfigToolGenerator.NPCConfig cfg;
            if (!Singleton<MetaDataManager>.instance.NPCConfig_Map.TryGetValue(npcCfgId, out cfg))
            {
                return 0;
            }
            m_chatCache.Clear();
            m_chatCache.AddRange(type == NPCBubbleChatType.ENTER ? cfg.PreChat : cfg.BuyChat);
            m_chatCache.RemoveAll(id => id <= 0);
            if (m_chatCache.Count == 0)
            {
                return 0;
            }
            return m_chatCache[Random.Range(0, m_chatCache.Count)];
        }
    }
}
