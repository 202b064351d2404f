using System;
using System.Collections.Generic;
using Ohayoo.RDCenter.uGUI;
using UnityEngine;
using ZalvaNor.Game;

/// <summary>
/// 对话管理：每段进行中的对话一个 guid。
/// 冒泡和剧情对话由 DialogueModuleData 播放，获得物品时的对话面板由 DialogueModuleUIData 播放。
/// </summary>
public class DialogueModule : GameModuleBase
{
    #region log设置

    DebugUtils.DebugHelper logger = ADebug.DebugCreater("DialogueModule");

    #endregion

    private const string CHAT_PANEL = "ChatPanel";
    private const string DIALOGUE_PANEL = "DialoguePanel";
    private const string LAYER_NAME = "Normal";

    /// <summary>
    /// 对话组ID -> 根节点。根节点本身不显示，它的 next_dialogueTree[1] 是第一句。
    /// </summary>
    private Dictionary<int, DialogueTree> m_dialogueMap = new Dictionary<int, DialogueTree>();

    /// <summary>
    /// 进行中的对话
    /// </summary>
    private Dictionary<long, DialogueDataBase> m_chats = new Dictionary<long, DialogueDataBase>();

    private long m_guid = 0;

    /// <summary>
    /// 暂停时不驱动对话的计时（自动跳转停止）
    /// </summary>
    private bool m_pauseUpdate = false;

    /// <summary>
    /// 剧情对话窗口的标题
    /// </summary>
    public string Title { get; private set; }

    /// <summary>
    /// 剧情对话窗口对应的对话 guid
    /// </summary>
    public long windowGuid { get; private set; }

    public override void Init()
    {
        base.Init();
        BuildDialogueMap();
    }

    #region 对话表

    /// <summary>
    /// Builds the trees from the Dialog table. Every row Id can start a group: its root holds
    /// that row under key 1, and each row links to the row named by ResultParam1. A row with two
    /// choices links to one option node per choice, keyed by the option's target row Id; the
    /// option node leads on to that row.
    /// </summary>
    private void BuildDialogueMap()
    {
        var rows = MetaDataManager.instance.Dialog_Map;
        var nodes = new Dictionary<int, DialogueTree>();
        foreach (var row in rows.Values)
        {
            nodes[row.Id] = CreateNode(row);
        }

        foreach (var row in rows.Values)
        {
            LinkNode(nodes[row.Id], row, nodes);
        }

        m_dialogueMap.Clear();
        foreach (var node in nodes)
        {
            var root = new DialogueTree();
            root.level_Id = node.Key;
            root.id = node.Key;
            root.nextId = new List<int>() { 1 };
            root.next_dialogueTree = new Dictionary<int, DialogueTree>() { { 1, node.Value } };
            root.dialogueSelects = new List<DialogueSelect>();
            m_dialogueMap.Add(node.Key, root);
        }
    }

    private DialogueTree CreateNode(ConfigToolGenerator.Dialog row)
    {
        var node = new DialogueTree();
        node.level_Id = row.Id;
        node.id = row.Id;
        node.showTime = row.ShowTime;
        node.currentDialogueData = new DialogueData()
        {
            id = row.Id,
            dialogueStr = row.DialogString,
            item_Id = row.ItemId,
            npc_Id = row.NPCId,
            npcResult = row.NPCResult,
            npcResultValue = row.NPCResultValue,
            npcResultParam = row.NPCResultParam,
        };

        node.dialogueSelects = new List<DialogueSelect>();
        if (!string.IsNullOrEmpty(row.CanSelect1))
        {
            node.dialogueSelects.Add(new DialogueSelect() { canSelect = row.CanSelect1, result = row.Result1, resultParam = row.ResultParam1 });
        }
        if (!string.IsNullOrEmpty(row.CanSelect2))
        {
            node.dialogueSelects.Add(new DialogueSelect() { canSelect = row.CanSelect2, result = row.Result2, resultParam = row.ResultParam2 });
        }
        // 两个以上选项才是剧情分支
        node.canSelect = node.dialogueSelects.Count > 1;
        node.nextId = new List<int>();
        node.next_dialogueTree = new Dictionary<int, DialogueTree>();
        return node;
    }

    private void LinkNode(DialogueTree node, ConfigToolGenerator.Dialog row, Dictionary<int, DialogueTree> nodes)
    {
        DialogueTree next;
        if (!node.canSelect)
        {
            if (nodes.TryGetValue(row.ResultParam1, out next))
            {
                node.nextId.Add(row.ResultParam1);
                node.next_dialogueTree[row.ResultParam1] = next;
            }
            return;
        }

        foreach (var select in node.dialogueSelects)
        {
            // The option shows the choice text in ChatPanel. npc_Id -1 keeps it out of the NPC
            // bubbles when it is chosen, and its npcResult 0 moves on to the target row.
            var option = new DialogueTree();
            option.level_Id = row.Id;
            option.id = select.resultParam;
            option.currentDialogueData = new DialogueData()
            {
                id = row.Id,
                dialogueStr = select.canSelect,
                item_Id = row.ItemId,
                npc_Id = -1,
            };
            option.dialogueSelects = new List<DialogueSelect>();
            option.nextId = new List<int>() { select.resultParam };
            option.next_dialogueTree = new Dictionary<int, DialogueTree>();
            if (nodes.TryGetValue(select.resultParam, out next))
            {
                option.next_dialogueTree[select.resultParam] = next;
            }

            node.nextId.Add(select.resultParam);
            node.next_dialogueTree[select.resultParam] = option;
        }
    }

    #endregion

    #region 对话播放

    /// <summary>
    /// 开始冒泡或剧情对话，返回对话 guid。剧情对话打开 ChatPanel，隐藏主界面，结束时恢复 NPC。
    /// </summary>
    public long OnChatStartShowDialogue(List<string> npcList, int systemDialogueID, Action onChatFinish = null,
        string title = "", bool isStory = false, Action<string, long> currentNpc = null, bool isAfterNPCBuy = false,
        double clickDurationShow = 0)
    {
        long guid = ++m_guid;
        var data = new DialogueModuleData();
        m_chats.Add(guid, data);

        UIWindow uiWindow = null;
        if (isStory)
        {
            // ChatPanel reads Title and windowGuid when its view opens.
            Title = title;
            windowGuid = guid;
            uiWindow = OhayooUGUI.GetOrOpenPanelUIWindow(CHAT_PANEL, LAYER_NAME);
            Messenger.Broadcast("MN_Hide_AllUI_Real", true);
        }

        data.OnChatStartShowDialogue(npcList, systemDialogueID, onChatFinish, m_dialogueMap, RemoveChat, guid,
            uiWindow, title, isStory, currentNpc, isAfterNPCBuy, clickDurationShow);

        // Without NPCs or a group the data neither plays nor finishes, so it is dropped here.
        if (npcList == null || !m_dialogueMap.ContainsKey(systemDialogueID))
        {
            if (isStory)
            {
                OhayooUGUI.ClosePanelUIWindow(CHAT_PANEL, -1, LAYER_NAME);
            }
            RemoveChat(guid);
        }

        return guid;
    }

    /// <summary>
    /// 获得物品/装饰后的对话面板。npcList 为 NPCConfig 的 ID。
    /// </summary>
    public void OnChatUIShowDialogue(List<int> npcList, int dialogId, bool isDecoration, int itemId)
    {
        // An unknown group would stall the item-get show, so it moves on at once.
        if (!m_dialogueMap.ContainsKey(dialogId))
        {
            Debug.LogError("[错误]: 没有找到对应的对话:" + dialogId);
            ZalvaNor.Game.Game.Instance.GetModule<ItemGetProcessModule>().MoveNext();
            return;
        }

        long guid = ++m_guid;
        var data = new DialogueModuleUIData();
        m_chats.Add(guid, data);
        var uiWindow = OhayooUGUI.GetOrOpenPanelUIWindow(DIALOGUE_PANEL, LAYER_NAME);
        data.OnUIChatShow(npcList, dialogId, m_dialogueMap, RemoveChat, guid, isDecoration, itemId, uiWindow);
    }

    /// <summary>
    /// 玩家点击，播放下一句
    /// </summary>
    public void MoveNext(long guid)
    {
        DialogueDataBase data;
        if (m_chats.TryGetValue(guid, out data))
        {
            data.MoveNext();
        }
    }

    /// <summary>
    /// 玩家选择了剧情分支的选项
    /// </summary>
    public void OnSelectItemId(int id, long guid)
    {
        DialogueDataBase data;
        if (m_chats.TryGetValue(guid, out data))
        {
            data.OnSelectItemId(id);
        }
    }

    public void SetUpdatePauseState(bool pause)
    {
        m_pauseUpdate = pause;
    }

    public override void OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);
        if (m_pauseUpdate)
        {
            return;
        }

        // A chat that finishes removes itself from m_chats, so the loop runs over a copy.
        var chats = new List<KeyValuePair<long, DialogueDataBase>>(m_chats);
        foreach (var chat in chats)
        {
            if (!chat.Value.OnUpdate(deltaTime))
            {
                m_chats.Remove(chat.Key);
            }
        }
    }

    /// <summary>
    /// 对话结束后移除。剧情对话恢复主界面和暂停的 NPC。
    /// </summary>
    private void RemoveChat(long guid)
    {
        DialogueDataBase data;
        if (!m_chats.TryGetValue(guid, out data))
        {
            return;
        }

        m_chats.Remove(guid);
        logger.Log("Remove chat: " + guid);
        if (guid == windowGuid)
        {
            Title = string.Empty;
            windowGuid = 0;
        }

        if (data.isStory)
        {
            Messenger.Broadcast("MN_Hide_AllUI_Real", false);
            ZalvaNor.Game.Game.Instance.GetModule<NPCModule>().ResumeAllNPC();
        }
    }

    #endregion
}
