using System.Collections.Generic;

namespace ZalvaNor.Game
{
    /// <summary>
    /// A customer's story chat with the shopkeeper ("Chat"): the main chat of its chat order (or of
    /// its own order) in the chat panel. The shopkeeper is pushed into its own chat state (the
    /// dialogue hides the other NPCs while it runs), and the customer leaves once the chat has
    /// ended.
    /// </summary>
    public class NPCChatState : NPCState
    {
        private NPCModule m_npcModule;
        private int m_chatId;
        private long m_chatInstId;
        private List<string> m_npcGroup;

        public override void OnCreate(params object[] args)
        {
            base.OnCreate(args);
            m_npcModule = Game.Instance.GetModule<NPCModule>();
        }

        public override void OnEnter(State previous, params object[] args)
        {
            NPCDataBase data = m_npc.NpcData();
            ConfigToolGenerator.NPCOrder chatOrder = data.ChatOrder != null ? data.ChatOrder : m_npc.GetOrderConfig();
            m_chatId = chatOrder.MainChat;
            // Chat NPCs share one group (shopkeeper and both NPCs); anyone else chats alone with the
            // shopkeeper.
            ChatNPCData chatData = data as ChatNPCData;
            if (chatData != null)
            {
                m_npcGroup = chatData.NPCGroup;
            }
            else
            {
                m_npcGroup = new List<string>() { m_npcModule.ShopKeeper.uid, m_npc.uid };
            }

            m_npc.UIRoot.CloseAllUI();
            m_npc.anim.Play("idle");
            m_npc.FaceNPC(m_npcModule.ShopKeeper);
            // ShopKeeperChatState pops itself when the chat end names the shopkeeper.
            m_npcModule.ShopKeeper.stateMachine.Push("Chat");
            // Registered before the chat starts, so no end message is missed.
            Messenger.AddListener<int, List<string>, int, int>("MN_OnChatEnd", OnChatFinish);

            // Seconds from showing the request to the tap, for the chat report.
            double clickDuration = 0;
            if (data.biData.beginTime > 0 && data.biData.clickTime > 0)
            {
                clickDuration = data.biData.clickTime - data.biData.beginTime;
            }
            m_chatInstId = Game.Instance.GetModule<DialogueModule>().OnChatStartShowDialogue(
                m_npcGroup, m_chatId,
                null, chatOrder.MainChatTitle,
                true,
                OnCurrentChatNPCChange,
                m_npc is PurchaseNPC, clickDuration);
        }

        public override void OnExit(State next)
        {
            base.OnExit(next);
            Messenger.RemoveListener<int, List<string>, int, int>("MN_OnChatEnd", OnChatFinish);
        }

        private void OnChatFinish(int id, List<string> npcGroup, int result, int r2)
        {
            if (id != m_chatId || !npcGroup.Contains(m_npc.uid))
            {
                return;
            }
            stateMachine.SwitchState("CommonLeaveState");
        }

        private void OnCurrentChatNPCChange(string uid, long chatInstId)
        {
            if (chatInstId != m_chatInstId)
            {
                return;
            }

            // The speaker talks, the rest of the group listens.
            foreach (var npcUid in m_npcGroup)
            {
                NPCBase npc = m_npcModule.GetNPCByUID(npcUid);
                if (npc == null)
                {
                    continue;
                }
                npc.anim.Play(npcUid == uid ? "talk" : "idle");
            }
        }
    }
}
