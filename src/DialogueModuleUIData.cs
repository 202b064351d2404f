/*
 * Plays a dialogue tree in the DialoguePanel window instead of in speech bubbles, naming speakers
 * by NPC config id rather than by scene NPC. OnUIChatShow starts at the group's root and shows
 * child id 1 at once. Each MoveNext follows the same ids as the bubble player: -1 stops advancing
 * and -2 finishes on the next call. Text goes straight to the panel when its view exists, and
 * otherwise into the window's user data. Finishing closes the window, fires the removal callback
 * once and advances the item-get process.
 */
#define LogicDebug

using System;
using System.Collections.Generic;
using Ohayoo.RDCenter.uGUI;
using UnityEngine;
using ZalvaNor.Game;

public class DialogueModuleUIData:DialogueDataBase
{
    #region log设置

    DebugUtils.DebugHelper logger = ADebug.DebugCreater("DialogueModule");

    #endregion

    #region 数据相关信息
    /// <summary>
    /// 参数数据
    /// </summary>
    private Dictionary<int, DialogueTree> Dialogue_Map;

    /// <summary>
    /// 完成对话的回调
    /// </summary>
    private Action<long> OnChatFinishRemove;

    /// <summary>
    /// Path and layer used to close the dialogue window at the end.
    /// </summary>
    private string windowPath="DialoguePanel";
    
    private string layerUIName="Normal";
    #endregion
    /// <summary>
    /// UI窗口，用与关闭窗口
    /// </summary>
    Ohayoo.RDCenter.uGUI.UIWindow uiWindow;

    /// <summary>
    /// 下一段对话ID
    /// </summary>
    private int nextDialogue_Id;
    /// <summary>
    /// 当前的对话节点
    /// </summary>
    private DialogueTree dialogueTree;
    /// <summary>
    /// 当前选择的ID
    /// </summary>
    private int currentSelectId;
    /// <summary>
    /// 结束指向
    /// </summary>
    private bool isFinishPos;
    /// <summary>
    /// 对话的NpcList列表
    /// </summary>
    private List<int> npcList;
    /// <summary>
    /// Taken from the window view on first use and cached.
    /// </summary>
    private DialoguePanel dialoguePanel;


    /// <summary>
    /// Passed to the panel together with itemId as the decoration flag; stored as 1 or 0 when the
    /// view is not ready.
    /// </summary>
    private bool isDecoration;
    private int itemId;


    /// <summary>
    /// 调用UI对话
    /// </summary>
    /// <param name="npcList">当前对话NPC列表对应的ID</param>
    /// <param name="systemDialogueID">调用的对话ID</param>
    /// <param name="Dialogue_Map">系统对话的参数</param>
    /// <param name="OnChatFinishRemove">完成对话接口</param>
    /// <param name="guid">guid数据，返回时使用</param>
    /// <param name="uiWindow">窗口对象</param>
    /// <param name="isDecoration">物件还是NPC</param>
    /// <param name="itemId">相关类型值</param>
    public void OnUIChatShow(List<int> npcList, int systemDialogueID, Dictionary<int, DialogueTree> Dialogue_Map, Action<long> OnChatFinishRemove, long guid,bool isDecoration,int itemId, UIWindow uiWindow = null)
    {
        this.Init(systemDialogueID, guid, false);
        this.Dialogue_Map = Dialogue_Map;
        this.OnChatFinishRemove = OnChatFinishRemove;
        this.uiWindow = uiWindow;
        this.isDecoration = isDecoration;
        this.itemId = itemId;
        this.npcList = npcList;
        // The indexer throws if the group id is missing from the map.
        dialogueTree = Dialogue_Map[systemDialogueID];
        isFinishPos = false;//结束指向
        nextDialogue_Id = 1;//下一段
        // The first line is shown without the step sound.
        MoveNext(true);
    }

    /// <summary>
    /// 对话跳转到下一段
    /// </summary>
    public override  void MoveNext(bool skipTime=false)
    {
        // The base step runs on every call, always as a timed step.
        base.MoveNext(false);
        if (nextDialogue_Id == -2)
        {
            FinishState();
        }
        else
        {
            if (nextDialogue_Id != -1)
            {

                DialogueTree child;
                if (dialogueTree.next_dialogueTree != null)
                {
                    if (dialogueTree.next_dialogueTree.TryGetValue(nextDialogue_Id, out child))
                    {
                        if (child != null)
                        {
                            if (child.currentDialogueData != null)
                            {
                                dialogueTree = child;
                                currentSelectId = nextDialogue_Id;
                                // The line is shown as soon as the node is entered, before the
                                // branch and end checks.
                                ShowDialogueToWindow(npcList,child.currentDialogueData.npc_Id, child.currentDialogueData.dialogueStr);
                                
                                logger.Log("Guid: <" + guid + "> ;NPC ID:" + child.currentDialogueData.npc_Id + " ShowChat; " + child.currentDialogueData.dialogueStr + " Result = " + child.currentDialogueData.npcResult+" , "+child.currentDialogueData.npcResultValue,Array.Empty<object>());
                                
                                bool hasSelect = false;
                                //判断是否有剧情分支
                                if (child.dialogueSelects != null && child.dialogueSelects.Count > 1)
                                {
                                    hasSelect = true;
                                }
                                else if(child.currentDialogueData.npcResult!=0)
                                {
                                    isFinishPos = true;
                                }

                                if (hasSelect)
                                {
                                    // While -1 holds, later calls run only the base step and
                                    // change nothing here.
                                    nextDialogue_Id = -1;
                                }else
                                {
                                    if (!isFinishPos)
                                    {
                                        if (child.nextId != null && child.nextId.Count >= 1)
                                        {
                                            nextDialogue_Id = child.nextId[0];
                                        }
                                    }
                                    else
                                    {
                                        nextDialogue_Id = -2;
                                    }



                                    // The sound plays for every non-first step without a branch,
                                    // including the last line.
                                    if (!skipTime)
                                    {
                                        ZalvaNor.Game.Game.Instance.GetModule<AudioModule>().PlaySound(3009, false, false);
                                    }

                                    
                                }
                            }
                        }
                    }
                }
            }
        }
    }


    void ShowDialogueToWindow(List<int> npcList, int npc_Id, string dialogueStr)
    {
        // npc_Id indexes npcList; an index past the end shows nothing. npc_Id 0 is passed to the
        // panel as a flag.
        if (npcList.Count <= npc_Id)
        {
            return;
        }

        if (dialoguePanel != null)
        {
            dialoguePanel.ShowText(guid,dialogueStr,npcList[npc_Id],npc_Id==0,isDecoration,itemId);
        }
        else
        {
            if (uiWindow != null)
            {
                if (uiWindow && uiWindow.viewBehaviour)
                {
                    dialoguePanel = uiWindow.viewBehaviour.GetComponent<DialoguePanel>();
                    dialoguePanel.ShowText(guid,dialogueStr,npcList[npc_Id],npc_Id==0,isDecoration,itemId);
                }
                else
                {
                    if (uiWindow != null)
                    {
                        // When the view is not built yet, the text, guid, speaker config id,
                        // speaker index, item id and decoration flag are stored in the window's
                        // user data for the panel to read.
                        uiWindow.GetUserData("DialogueModuleUIData", true).userString = dialogueStr;
                        uiWindow.GetUserData("DialogueModuleUIData", true).userLong = guid;
                        uiWindow.GetUserData("DialogueModuleUIData", true).userID = npcList[npc_Id];
                        uiWindow.GetUserData("DialogueModuleUIData", true).userNumber = npc_Id;
                        uiWindow.GetUserData("DialogueModuleUIDataItemId", true).userID = itemId;
                        uiWindow.GetUserData("DialogueModuleUIDataItemType", true).userID = isDecoration?1:0;
                    }
                }
            }
        }
    }

    void FinishState()
    {
        nextDialogue_Id = -2;
        // 关闭对话UI
        OhayooUGUI.ClosePanelUIWindow(windowPath, -1, layerUIName);
        
        OnChatFinish();
        isFinishPos = true;
    }

    /// <summary>
    /// 对话结束
    /// </summary>
    void OnChatFinish()
    {
        OnChatFinishRemove?.Invoke(guid);
        OnChatFinishRemove = null;
        // The item-get process moves to its next step once the chat has ended.
        ZalvaNor.Game.Game.Instance.GetModule<ItemGetProcessModule>().MoveNext();
    }
}
