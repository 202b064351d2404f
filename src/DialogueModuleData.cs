/*
 * Plays a dialogue tree as speech bubbles over scene NPCs; in story mode it also shows NPC names,
 * plays a step sound, and grants and reports a reward at the end. The public entry resolves NPC
 * uids and takes the reporting ids from the second listed uid. It then starts playback on the
 * group's root node after a short delay. MoveNext walks from the current node to the child chosen
 * by nextDialogue_Id, where -1 means waiting for a choice in the ChatPanel and -2 means the next
 * call finishes. Choices return through OnSelectItemId and timed steps through OnUpdate, while
 * FinishState closes bubbles and the panel, then broadcasts the result and fires the removal
 * callback.
 */
#define LogicDebug

using System;
using System.Collections.Generic;
using JacobGames.SuperInvoke;
using Ohayoo.RDCenter.uGUI;
using UnityEngine;
using ZalvaNor.Game;

public class DialogueModuleData:DialogueDataBase
{
    #region log设置

    DebugUtils.DebugHelper logger = ADebug.DebugCreater("DialogueModule");

    #endregion

    #region 数据定义

    /// <summary>
    /// Dialogue groups keyed by group id; each value is a root node whose next_dialogueTree holds
    /// the playable lines keyed by dialogue id.
    /// </summary>
    Dictionary<int, DialogueTree> Dialogue_Map;

    /// <summary>
    /// 调用的对话组ID
    /// </summary>
    public int currentDialogueGroup_Id;


    /// <summary>
    /// 对话的NPC对象
    /// </summary>
    List<ZalvaNor.Game.NPCBase> currentChatNPCList;

    /// <summary>
    /// 对话面板
    /// </summary>
    private ChatPanel chatPanel;

    /// <summary>
    /// 完成对话事件
    /// </summary>
    private Action onChatFinish;

    /// <summary>
    /// Path and layer passed to ClosePanelUIWindow when the chat finishes.
    /// </summary>
    private string windowPath="ChatPanel";
    
    private string layerName="Normal";


    /// <summary>
    /// UI窗口，用与关闭窗口
    /// </summary>
    Ohayoo.RDCenter.uGUI.UIWindow uiWindow;

    /// <summary>
    /// 当前选择的ID
    /// </summary>
    private int currentSelectId;

    /// <summary>
    /// 下一段对话ID
    /// </summary>
    private int nextDialogue_Id;

    /// <summary>
    /// 当前的对话节点
    /// </summary>
    private DialogueTree dialogueTree;

    /// <summary>
    /// 结束指向
    /// </summary>
    private bool isFinishPos;

    /// <summary>
    /// 调用中的Npc列表
    /// </summary>
    private List<string> currentGroupNPC;

    /// <summary>
    /// 结束回调函数
    /// </summary>
    private Action<long> OnChatFinishRemove;

    /// <summary>
    /// 显示当前的NPC ID
    /// </summary>
    private Action<string, long> currentNpc;

    /// <summary>
    /// Config id of the NPC at the second position of the uid list; it is reported and also used as
    /// the source tag of the reward.
    /// </summary>
    private int npcID;

    /// <summary>
    /// Order id of that same NPC; it is reported as NPCIDparam1 only when the chat follows an NPC
    /// purchase.
    /// </summary>
    private int npcOrderID;
    
    
    /// <summary>
    /// 对话检测NPCOrderId
    /// </summary>
    private int dialogueNpcOrderID;

    /// <summary>
    /// 对话检测NPCGUID
    /// </summary>
    private string npcGuid;
    
    
    
    

    /// <summary>
    /// 第一次点击间隔
    /// </summary>
    private double clickDurationShow;


    /// <summary>
    /// Chooses whether the report carries the order id and purchase round or the fixed values 1 and
    /// -1.
    /// </summary>
    private bool isAfterNPCBuy;

    /// <summary>
    /// 打开选项的详细显示
    /// </summary>
    private DateTime currentShow;
    #endregion

    #region 自动播放事件
    /// <summary>
    /// 是否开启窗口
    /// </summary>
    private bool openWindow = true;

    #endregion

    #region 选择自动跳转事件
    private List<float> selectTime = new List<float>();

    #endregion



    /// <summary>
    /// 调用自动播放
    /// </summary>
    public void OnChatStartShowDialogue(List<string> npcList, int systemDialogueID, Action OnChatFinish, Dictionary<int, DialogueTree> Dialogue_Map, Action<long> OnChatFinishRemove, long guid, UIWindow uiWindow = null, string title = "", bool isStory = false, Action<string, long> currentNpc = null,bool isAfterNPCBuy=false,double clickDurationShow=0)
    {
        this.Init(systemDialogueID, guid, isStory);
        this.isAfterNPCBuy= isAfterNPCBuy;
        // Story mode sets openWindow, which later enables NPC names, the step sound, and the end
        // reward and report.
        this.openWindow = isStory;
        //主界面，冒泡剧情
        this.Dialogue_Map = Dialogue_Map;
        this.OnChatFinishRemove = OnChatFinishRemove;
        this.uiWindow = uiWindow;
        this.currentNpc = currentNpc;
        this.clickDurationShow = clickDurationShow;

        // With a null list nothing starts and no finish callback fires.
        if (npcList != null)
        {
            currentGroupNPC = npcList;
            var npcModule = ZalvaNor.Game.Game.Instance.GetModule<NPCModule>();
            List<NPCBase> chatNPCList = new List<NPCBase>();
            var npcIndex = 0;
            foreach (var npc in npcList)
            {
                var npcObject = npcModule.GetNPCByUID(npc);
                if (npcObject)
                {
                    chatNPCList.Add(npcObject);
                    // npcIndex counts positions in npcList, including uids that have no NPC, so
                    // the reporting ids come only from the second uid; if that uid has no NPC, the
                    // fields keep whatever values they already held.
                    if (npcIndex==1)
                    {
                        npcGuid=npc;
                        npcID = npcObject.cfgId;
                        npcOrderID = npcObject.orderId;
                        // A pending chat order replaces the NPC's own order id in the NPCOrderID
                        // report.
                        if(npcObject.NpcData().ChatOrder!=null)
                        {
                            dialogueNpcOrderID= npcObject.NpcData().ChatOrder.Id;
                        }
                        else
                        {
                            dialogueNpcOrderID=npcOrderID;
                        }
                        
                    }
                }
                npcIndex++;
            }

            currentDialogueGroup_Id = systemDialogueID;
            if (isStory)
            {
                // Story mode pauses NPCs, passing this chat's uid list along, then writes each
                // chatting NPC's configured name over it.
                npcModule.PauseAllNPC(NPCPauseType.PAUSE_AND_HIDE, currentGroupNPC);
                foreach (var npcBase in chatNPCList)
                {
                    var npc_Id = npcBase.cfgId;
                    var npcConfig = MetaDataManager.instance.NPCConfig_Map[npc_Id];
                    npcBase.UIRoot.SetNPCName(npcConfig.Name);
                }
            }

            // chatNPCList holds only the NPCs that were found, so a node's npc_Id indexes this
            // list and a missing NPC shifts the later indices.
            OnChatStartShowDialogue(chatNPCList, OnChatFinish);
        }
    }

    void OnChatStartShowDialogue(List<NPCBase> chatNPCList, Action OnChatFinish)
    {
        // Playback looks up dialogue id 1 among the root's children first; the finish flag and the
        // callback are reset for this run.
        nextDialogue_Id = 1;
        currentChatNPCList = chatNPCList;
        isFinishPos = false;
        onChatFinish = OnChatFinish;

        // A missing or null group ends at once: onChatFinish fires, but the panel is not closed
        // and the removal callback and end broadcast do not run.
        if (Dialogue_Map.TryGetValue(currentDialogueGroup_Id, out dialogueTree))
        {
            if (dialogueTree != null)
            {
                if (currentChatNPCList != null)
                {
                    int i = 0;
                    foreach (var item in currentChatNPCList)
                    {
                        if (item)
                        {
                            try
                            {
                                // Bubbles left from an earlier chat are closed; a failing UIRoot
                                // is only logged, so the remaining NPCs are still handled.
                                item.UIRoot.CloseDialogue();
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("[OnChatStartShowDialogue] npc:" + item.name + " , uiRoot 出错，检查是否为空:" +
                                               e.Message);
                            }
                        }

                        i++;
                    }
                }
                
                // The first step runs 0.02 seconds later, after the bubbles have closed;
                // currentShow is stamped then, so the first timed step measures from the moment
                // the line appears.
                SuperInvoke.Run(() =>
                {
                    if (this == null)
                    {
                        return;
                    }
                    currentShow=GameTimeUtil.GetCurrentDateTime();
                    MoveNext(true);
                },0.02f);
            }
            else
            {
                Debug.LogError("[错误]: 没有找到对应的对话:" + currentDialogueGroup_Id);
                onChatFinish?.Invoke();
            }
        }
        else
        {
            Debug.LogError("[错误]: 没有找到对应的对话:" + currentDialogueGroup_Id);
            onChatFinish?.Invoke();
        }
    }

    public override void OnSelectItemId(int id)
    {
        // The panel component is fetched from the window view on first use and cached.
        if (!chatPanel)
        {
            if (uiWindow && uiWindow.viewBehaviour)
            {
                chatPanel = uiWindow.viewBehaviour.GetComponent<ChatPanel>();
            }
        }


        if (chatPanel)
        {
            // The option list closes before the chosen branch plays.
            chatPanel.CloseChat();
        }

        // Resets the timing base, so the time spent choosing is not counted in the next timed
        // step.
        currentShow=GameTimeUtil.GetCurrentDateTime();

        nextDialogue_Id = id;
        // Two steps run back to back. The first enters the chosen option's node and reads its
        // follow-up id; the second moves on to the line after it, or finishes if that node set -2.
        // Example: choosing 5, whose nextId is [6], shows node 5 and then node 6 at once.
        MoveNext(true);
        MoveNext(true);
    }


    #region 播放相关的参数
    /// <summary>
    /// 对话跳转到下一段
    /// </summary>
    public override  void MoveNext(bool skipTime=false)
    {
        
        // -2 means the previous step was the last one.
        if (nextDialogue_Id == -2)
        {
            FinishState();
        }
        else
        {
            // Any other id except -1 is looked up among the current node's children; an id that is
            // not there leaves all state unchanged.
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
                        
                                // npc_Id indexes currentChatNPCList; if it is negative or past the
                                // end, no bubble is shown for this step, but the rest of the step
                                // still runs.
                                if (child.currentDialogueData.npc_Id >= 0)
                                {
                                    if (currentChatNPCList != null)
                                    {
                                        if (currentChatNPCList.Count > child.currentDialogueData.npc_Id)
                                        {
                                            var testCount = 0;
                                            // All bubbles close before the speaker's bubble opens,
                                            // so only one line is visible at a time.
                                            foreach (var item in currentChatNPCList)
                                            {
                                                testCount ++;
                                                if (isStory||testCount!=0)
                                                {
                                                    if (item != null)
                                                    {
                                                        item.UIRoot.CloseDialogue();
                                                    }

                                                }
                                            }
                                            //显示NPC的对话
                                            NPCBase npc = currentChatNPCList[child.currentDialogueData.npc_Id];
                                            if (npc!=null)
                                            {
                                                // The speaker's uid is passed with the chat guid, so
                                                // the caller can mark the current speaker.
                                                currentNpc?.Invoke(npc.uid, guid);
                                                npc.UIRoot.ShowDialogue(child.currentDialogueData.dialogueStr, false, openWindow);
                                            }

                                        }
                                    }
                                }
                                    
                                
                                if (openWindow)
                                {
                                    foreach (var item in currentChatNPCList)
                                    {
                                        var npc_Id = item.cfgId;
                                        var npcConfig = MetaDataManager.instance.NPCConfig_Map[npc_Id];
                                        item.UIRoot.SetNPCName(npcConfig.Name);
                                    }
                                }

                                // A nonzero item_Id shows that item's icon on the counter desk;
                                // zero hides it.
                                if (child.currentDialogueData.item_Id!=0)
                                {
                                    ZalvaNor.Game.Game.Instance.GetModule<DecorationsModule>().GetCounterDesk()?.ShowChatTargetIcon(child.currentDialogueData.item_Id);
                                }
                                else
                                {
                                    ZalvaNor.Game.Game.Instance.GetModule<DecorationsModule>().GetCounterDesk()?.HideChatTargetIcon();
                                }
                        
                                // Only steps without skipTime are timed: the gap since currentShow
                                // goes into timeList for the clicktime report. For example, a line
                                // shown at 10.0 s and advanced at 12.5 s records 2.5.
                                if (!skipTime)
                                {
                                    var time = (GameTimeUtil.GetCurrentDateTime()-currentShow).TotalSeconds;
                                    currentShow=GameTimeUtil.GetCurrentDateTime();
                                    timeList.Add(time);
                                }
                        
                                logger.Log("Guid: <" + guid + "> ;NPC ID:" + child.currentDialogueData.npc_Id + " ShowChat; " + child.currentDialogueData.dialogueStr + " currentId = " + child.id,Array.Empty<object>());
                                bool hasSelect = false;
                                //判断是否有剧情分支
                                if (child.dialogueSelects != null && child.dialogueSelects.Count > 1)
                                {
                                    hasSelect = true;
                                }
                                else if (child.currentDialogueData.npcResult != 0)
                                {
                                    isFinishPos = true;
                                }

                                if (hasSelect)
                                {
                                    // -1 pauses playback until OnSelectItemId; ShowSelectWindow
                                    // below offers this node's children as the options.
                                    nextDialogue_Id = -1;
                                }
                                else
                                {
                                    if (openWindow)
                                    {
                                        // The step sound plays only for timed steps in story mode,
                                        // so the first line and choice-driven steps are silent.
                                        if (!skipTime)
                                        {
                                            ZalvaNor.Game.Game.Instance.GetModule<AudioModule>().PlaySound(3009, false, false);
                                        }
                                    }

                                    if (!isFinishPos)
                                    {
                                        // Only the first follow-up id is used; with no follow-up,
                                        // the id keeps its value and is looked up among the new
                                        // node's children on the next call.
                                        if (child.nextId != null && child.nextId.Count >= 1)
                                        {
                                            nextDialogue_Id = child.nextId[0];
                                        }
                                    }
                                    else
                                    {
                                        // -2 defers the finish to the next MoveNext, so the last
                                        // line stays visible until then.
                                        nextDialogue_Id = -2;
                                    }
                                }
                                logger.Log("nextId = " + nextDialogue_Id,Array.Empty<object>());
                                switch (nextDialogue_Id)
                                {
                                    case -1:
                                        ShowSelectWindow();

                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached while a choice is pending (-1): names are refreshed, the speaker mark is
                // cleared with an empty uid, and the options are shown again.
                if (openWindow)
                {
                    foreach (var item in currentChatNPCList)
                    {
                        var npc_Id = item.cfgId;
                        var npcConfig = MetaDataManager.instance.NPCConfig_Map[npc_Id];
                        item.UIRoot.SetNPCName(npcConfig.Name);
                    }
                }
                currentNpc?.Invoke(string.Empty, guid);
                ShowSelectWindow();
            }
        }
    }

    void FinishState()
    {
        logger.Log("Guid: <" + guid + "> ;结束了 ----->>>>>>>>",Array.Empty<object>());
        if (currentChatNPCList != null)
        {
            var i = 0;
            foreach (var item in currentChatNPCList)
            {
                if (item != null)
                {
                    // Every chatting NPC's bubbles are closed before the callbacks run.
                    item.UIRoot.CloseAllFinish();
                }

                i++;
            }
        }

        nextDialogue_Id = -2;
        onChatFinish?.Invoke();
        // Cleared after the call so that it fires only once per run; the panel then closes, and
        // the end broadcast, reward and report run before the chat is marked finished.
        onChatFinish = null;
        // 关闭面板
        OhayooUGUI.ClosePanelUIWindow(windowPath, -1, layerName);
        
        OnChatFinish();
        finish = true;
    }

    void ShowSelectWindow()
    {
        // Uses the cached panel, or fetches it from the window view; if the view does not exist
        // yet, the options are stored in the window's "_" user data for the panel to read.
        if (chatPanel != null)
        {
            chatPanel.ShowChat(dialogueTree.next_dialogueTree);
        }
        else
        {
            if (uiWindow&&uiWindow.viewBehaviour)
            {
                chatPanel=uiWindow.viewBehaviour.GetComponent<ChatPanel>();
                chatPanel.ShowChat(dialogueTree.next_dialogueTree);
            }
            else
            {
                if (uiWindow != null)
                {
                    uiWindow.GetUserData("_", true).userObject = dialogueTree.next_dialogueTree;
                }
            }
        }
    }
    /// <summary>
    /// 对话结束
    /// </summary>
    void OnChatFinish()
    {

        //广播对话结束事件
        if (dialogueTree != null && dialogueTree.currentDialogueData != null)
        {
            // The end event carries the last node's npcResult and npcResultValue, so the final
            // line decides the outcome.
            Messenger.Broadcast("MN_OnChatEnd", currentDialogueGroup_Id, currentGroupNPC,
                dialogueTree.currentDialogueData.npcResult,
                dialogueTree.currentDialogueData.npcResultValue);
        }

        // The removal callback fires once and is then cleared.
        OnChatFinishRemove?.Invoke(guid);
        OnChatFinishRemove = null;
        
        
        //故事模式结束计算奖励积分
         if(openWindow) {
            // Reward = offline gold rate × ChatRewardParam, truncated to an integer; for example,
            // rate 120 and param 0.25 give 30 gold. With the default param of 0 the reward is 0,
            // so no gold is added and no award panel opens.
            var rewardParam = OConstTable.GetFloatConst("ChatRewardParam", 0f);
            var balanceModule = ZalvaNor.Game.Game.Instance.GetModule<BalanceModule>();
            var award = (int) ( balanceModule.GetCurrencyOfflineEff () *rewardParam );
            if(award > 0) {
                balanceModule.AddCurrency (BalanceModule.ECurrencyType.eCT_Gold, award, false, false, 0f, 0f, null, "剧情结算奖励",npcID+"");
                
                var win = OhayooUGUI.GetOrOpenPanelUIWindow("DialogueAwardsPanel", "Normal");
                // The award amount reaches the panel through its user data.
                win.GetUserData("_", true).userNumber = award;
            }
            //剧情模式结束进行数据上报
            var npcModule = ZalvaNor.Game.Game.Instance.GetModule<NPCModule>();

            // Sum of the per-step seconds recorded in timeList.
            double averageTime = 0;
            foreach (var time in timeList)
            {
                averageTime += time;
            }

            // Average seconds per timed step. It is reported below in milliseconds, so 1.25 s
            // becomes 1250.
            // With no timed step the average stays 0.
            if (timeList.Count > 0)
            {
                averageTime /= timeList.Count;
            }

            var logInfo = BIHelper.instance.GetLogHead();
             logInfo.Add("NPCOrderID", dialogueNpcOrderID);
             logInfo.Add("NPCID", npcID);
             // Order id and purchase round are sent only after an NPC purchase; otherwise the
             // fixed values 1 and -1 are sent (-1 also when the NPC is no longer there).
             logInfo.Add("NPCIDparam1", isAfterNPCBuy ? npcOrderID : 1);
             var npc=npcModule.GetNPCByUID(npcGuid);
             logInfo.Add("NPCIDparam2", isAfterNPCBuy && npc != null ? npc.NpcData().biData.curPurchaseRound : -1);
            // Seconds are converted to whole milliseconds, so 0.8 s becomes 800.
            logInfo.Add("firstclick", (int)(clickDurationShow * 1000));
            logInfo.Add("clicktime", (int)(averageTime * 1000));
            logInfo.Add("reward", award);
            BIHelper.instance.ReportWithHead("ohayoo_game_longchat", logInfo);
            
         }
    }
    /// <summary>
    /// Auto-advance: while the base update allows it and the chat is not finished, time spent on a
    /// node with positive showTime adds up until it exceeds showTime. MoveNext then runs as a timed
    /// step. Example: showTime 3 with 0.5 s frames advances on the seventh frame, at 3.5 s. A
    /// showTime of 0 waits for input.
    /// </summary>
    public override bool OnUpdate(float deltaTime)
    {
        if (!base.OnUpdate(deltaTime))
        {
            return false;
        }

        
        if (!finish)
        {
            if (dialogueTree.showTime > 0)
            {
                timeShowTime += deltaTime;
                if (timeShowTime >dialogueTree.showTime)
                {
                    timeShowTime = 0;
                    MoveNext();
                }
            }
        }
        

        return true;
    }

    #endregion

    #region 自动播放处理
    /// <summary>
    /// Seconds spent on the current node; reset after each automatic step.
    /// </summary>
    private float timeShowTime=0;

    
    #endregion

    #region 播放统计
    /// <summary>
    /// 显示时间
    /// </summary>
    private List<double> timeList = new List<double>();
    #endregion
}
