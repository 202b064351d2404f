/*
 * Runs the game's guided tutorials, and also holds three small helpers: GUID-based IDs, hex color
 * parsing and a GM button that hides itself. TutorialModule is driven by Messenger events. A
 * main-start message resumes the first unfinished tutorial in a fixed chain, each end message
 * starts the next name in that chain, and NPC arrivals or ellipsis bubbles may start a tutorial
 * chosen by the NPC's order type. StartTutorialByName gates a start, StartTutorial sets
 * WaitToOpenTutorial, and InnerStart loads the config steps into _steps and skips those already
 * done. NextTutorial and ProcessNextTutorial then take one step at a time until none are left, and
 * Stop ends the run. Progress is saved through PPE after each step, under the name last passed to
 * StartTutorialByName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Game.Framework;
using JacobGames.SuperInvoke;
using DalneFen.Framework.Localization;
using Ohayoo.Base.Asset;
using Ohayoo.Base.Localization;
using Ohayoo.Merge.Tutorial;
using Ohayoo.Merge.Tutorial.Data;
using Ohayoo.MergeLevel;
using Ohayoo.RDCenter.uGUI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZalvaNor.Game;
using ZBS;
using DebugUtils;
using Object = System.Object;

/// <summary>
/// Helpers that build identifiers from a fresh GUID, so each call gives a new value.
/// </summary>
public class GuidTools
{
    /// <summary>
    /// Returns a new GUID in its standard hyphenated text form.
    /// </summary>
    private static string GetGuid()
    {
        var g = System.Guid.NewGuid();
        return g.ToString();
    }
    public static string GuidTo16String()
    {
         // Multiplies (byte + 1) for all 16 GUID bytes, so each factor is 1 to 256; long
         // arithmetic wraps silently on overflow in the default unchecked context.
         long i = 1;
         foreach (var b in System.Guid.NewGuid().ToByteArray())
             i *= (b + 1);
         // Subtracts the current local time in ticks and prints the result as lowercase hex; a
         // negative difference prints in its two's-complement form.
         return string.Format("{0:x}", i - System.DateTime.Now.Ticks);
    }
    public static long GuidToLongID()
    {
        // Reads the first 8 of the GUID's 16 bytes as a signed long in machine byte order, so the
        // result can be negative.
        return BitConverter.ToInt64(Guid.NewGuid().ToByteArray(), 0);
    }
}


public class ColorUtil
{
    /// <summary>
    /// Parses HTML-style color strings such as "#RRGGBB" or "#RRGGBBAA"; the success flag is
    /// discarded, so the out value is returned even when parsing fails.
    /// </summary>
    public static Color GetColorFromHexadecimal(string h)
    {
        UnityEngine.ColorUtility.TryParseHtmlString (h,out var color);
        return color;
    }
}
/// <summary>
/// Button behaviour that opens the GM panel when clicked; Start deactivates its own GameObject, so
/// it is only visible if something reactivates it later.
/// </summary>
public class GMSkip : MonoBehaviour
{
    private void Start()
    {
        gameObject.SetActive(false);
    }

    public void OnClick()
    {
        GM.ShowGMPanel();
    }
}
/// <summary>
/// Game module that runs at most one tutorial at a time; the fields below are shared by the
/// Messenger handlers, the start path and the per-step loop.
/// </summary>
public class TutorialModule : GameModuleBase
{
    private DebugHelper debugHelper = ADebug.DebugCreater("TutorialModule");
    /// <summary>
    /// Asset keys of the only windows that may be open when a tutorial starts;
    /// CheckOnlyOpenPanelWindow refuses the start if any other window is open.
    /// </summary>
    string mainPanel = "MainPanel";
    string balancePanel = "BalancePanel";
    private MapTutorial _mapTutorial;
    
    private List<string> tutorialQ = new List<string>();
    /// <summary>
    /// Per-tutorial progress, loaded from PPE under "TutorialModle_Data" in Initialize and written
    /// back by SaveData.
    /// </summary>
    public TutorialProgressListData tutorialData;

    /// <summary>
    /// Held while an NPC-triggered tutorial is pending; while true, StartTutorialByName refuses
    /// every start.
    /// </summary>
    private bool lockNPC;
    public TutorialView _tutorialView;
    public NPCBase currentNPC;
    /// <summary>
    /// Step that is shown or waiting; Update loads it into the view, OnUpdate times it by its
    /// duration, and NextTutorial records it as ended.
    /// </summary>
    private OTutorialSteps _nextStep;
    private ITutorialProcessor _stepProcessor;
    private Action _handleFinished;
    private GameObject s_arrowPrefab;
    private GameObject s_handPrefab;
    private GameObject guidObj;
    private bool _hideWeak;
    private string replaceName;
    /// <summary>
    /// Steps of the running tutorial keyed by step index; entries are removed as they are taken or
    /// skipped, and an empty map ends the tutorial.
    /// </summary>
    private Dictionary<int, OTutorialSteps> _steps = new Dictionary<int, OTutorialSteps>();
    private DefaultTutorialProcessor s_defaultStepProcessor = new DefaultTutorialProcessor();
    private string _cfgName = string.Empty;
    
    public List<IJob> superInvoke_Job = new List<IJob>();
    /// <summary>
    /// Fixed main chain in play order: OnStartCheck resumes at the first unfinished name, and
    /// OnTutorialFinish starts the name after the one that finished.
    /// </summary>
    private List<string> tutorialList = new List<string>()
    {
        "tutorial_StartGame",
        "tutorial_LoadItem",
        "tutorial_BuyItem",
        "tutorial_Decorate",
        "tutorial_Drainage1",
        "tutorial_Drainage2"
    };

    /// <summary>
    /// Maps an NPC order type to the tutorial that NPC may trigger; type 4 starts only through
    /// NPCHeadShowEllipsis, the others only through OnNPCEnter.
    /// </summary>
    Dictionary<int,string> tutorialRandom = new Dictionary<int, string>()
    {
        {4, "tutorial_Talk"},
        {7, "tutorial_Game"},
        {5, "tutorial_Goose"},
        {6, "tutorial_Rich"},
    };

    /// <summary>
    /// Within this class these names are only marked finished by FinishAll.
    /// </summary>
    List<string> tutorialRandomList = new List<string>()
    {
        "tutorial_DoubleCash",
        "tutorial_LittleGame",
    };

    public override void Init()
    {
        base.Init();
        Initialize();
        
        
    }


    /// <summary>
    /// Creates the map tutorial, subscribes the handlers that drive tutorials, and loads saved
    /// progress.
    /// </summary>
    public void Initialize()
    {

        _mapTutorial = new MapTutorial();
        _mapTutorial.Init();

        Messenger.AddListener<string>(MessageName.MN_TUTORIAL_END, OnTutorialFinish);
        Messenger.AddListener("MN_Tutorial_MainStart", MainStart);

        Messenger.AddListener<NPCBase>("MN_NPCCreated",OnNPCEnter);
        Messenger.AddListener<List<NPCBase>>("MN_Tutorial_UnLockNPC", NPCUnlock);
        Messenger.AddListener<NPCBase>("MN_Tutorial_ClickImage", TutorialClickImage);
        
        Messenger.AddListener<NPCBase>("MN_Tutorial_Ellipsis",NPCHeadShowEllipsis);

        // The as-cast gives null if the stored object has another type; FinishAll and
        // FinishFixTutorial recreate it when null.
        tutorialData = PPE.GetObject("TutorialModle_Data", new TutorialProgressListData()) as TutorialProgressListData;

        tutorialQ.Clear();
    }


    /// <summary>
    /// Starts the type-4 tutorial for an NPC that shows the ellipsis bubble. The type comes from
    /// the NPC's order or, when that isn't 4, from its chat order; any other type, or a missing
    /// chat order, returns without starting.
    /// </summary>
    private void NPCHeadShowEllipsis(NPCBase npc)
    {
        if(this == null)
            return;
        if (npc == null)
            return;
        
        if (Singleton<MetaDataManager>.instance.NPCOrder_Map.TryGetValue(npc.orderId, out var orderData))
        {
            if(lockNPC)
            {
                return;
            }
            int type = orderData.Type;
            if (orderData.Type != 4)
            {
                var npcData = npc.NpcData();
                if (npcData.ChatOrder != null)
                {
                    type = npcData.ChatOrder.Type;
                    if (type != 4)
                    {
                        return;
                    }
                }
                else
                {
                    return;
                }
            }


            if (tutorialRandom.ContainsKey(type))
            {
                if (WaitToOpenTutorial)
                    return;
                if (lockNPC)
                    return;
                var name = tutorialRandom[type];
                // This first call only checks that a start would pass (checkNPCEnter); nothing has
                // started yet.
                if (StartTutorialByName(name, npc.name, false, true))
                {
                    currentNPC = npc;
                    lockNPC = true;
                    // The lock is taken and released at once, with no delay as in OnNPCEnter, so
                    // the real start below isn't refused by its own lockNPC check.
                    if (this != null && lockNPC)
                    {
                        lockNPC = false;
                        if (currentNPC != null)
                        {
                            StartTutorialByName(name, currentNPC.name, false, false);
                            return;
                        }
                    }
                }
                else
                {
                    lockNPC = false;
                }
            }

        }
    }

    /// <summary>
    /// Clicking the image of the NPC that holds the lock releases it, so the pending 4-second start
    /// in OnNPCEnter finds lockNPC false and starts nothing.
    /// </summary>
    private void TutorialClickImage(NPCBase npc)
    {
        if (currentNPC == npc)
        {
            lockNPC = false;
        }
    }

    /// <summary>
    /// Only clears lockNPCState; the NPC list is not read. Stop's unlock broadcast also ends up
    /// here.
    /// </summary>
    private void NPCUnlock(List<NPCBase> npcs)
    {
        lockNPCState = false;
    }

    /// <summary>
    /// For a new NPC whose order type maps to a tutorial (other than type 4), checks the start
    /// after 0.02 s, then holds lockNPC and starts the tutorial after 4 s unless the lock was
    /// released in the meantime.
    /// </summary>
    private void OnNPCEnter(NPCBase npc)
    {
        if (this == null)
            return;
        if (npc == null)
            return;
        if (Singleton<MetaDataManager>.instance.NPCOrder_Map.TryGetValue(npc.orderId, out var orderData))
        {
            if(lockNPC)
            {
                return;
            }
            if (tutorialRandom.ContainsKey(orderData.Type))
            {
                if (WaitToOpenTutorial)
                    return;
                if (lockNPC)
                    return;
                if (orderData.Type == 4)
                {
                    return;
                }
                SuperInvoke.Run(() =>
                {
                    if (this == null) return;
                    var name = tutorialRandom[orderData.Type];
                    if (StartTutorialByName(name, npc.name, false, true))
                    {
                        currentNPC = npc;
                        lockNPC = true;
                        // The job is kept so that NextTutorial can kill it if a tutorial step
                        // moves on first.
                        IJob job = SuperInvoke.Run(() =>
                        {
                            if (this == null)
                                return;
                            if (lockNPC)
                            {
                                lockNPC = false;
                                if (currentNPC != null)
                                {
                                    StartTutorialByName(name, currentNPC.name, false, false);
                                }
                            }
                        }, 4f);
                        superInvoke_Job.Add(job);
                    }
                    else
                    {
                        lockNPC = false;
                    }
                }, 0.02f);
            }            
        }
    }

    #region Map


    /// <summary>
    /// Handler for MN_Tutorial_MainStart; resumes the main chain.
    /// </summary>
    private void MainStart()
    {
        OnStartCheck();
    }


    #endregion

    #region Cache
    public List<string> eventTutorial = new List<string>();

    /// <summary>
    /// True from InnerStart until Stop; Update does nothing while it is false.
    /// </summary>
    public bool Running { get; private set; }
    public OTutorial Data { get; private set; }
    /// <summary>
    /// Read through the view, so it is null until the tutorial panel has been loaded.
    /// </summary>
    public OTutorialSteps CurrentStepData
    {
        get { return _tutorialView != null ? _tutorialView.StepData : null; }
    }

    /// <summary>
    /// Last name that passed the lock and animation checks in StartTutorialByName, even if that
    /// start was then refused.
    /// </summary>
    public string CurrentTutorial
    {
        get { return _cfgName; }
    }

    #endregion

    #region NewTutorial

    /// <summary>
    /// Example: "tutorial_BuyItem" sets isNext at index 2, so "tutorial_Decorate" starts next. The
    /// last name in the chain, or any name outside it, leaves nextName empty and broadcasts
    /// MN_Tutorial_FinishFix instead.
    /// </summary>
    void OnTutorialFinish(string cfgName)
    {
        bool isNext = false;
        string nextName = string.Empty;
        for (int i = 0; i < tutorialList.Count; i++)
        {
            if (isNext)
            {
                nextName = tutorialList[i];
                break;
            }
            if (tutorialList[i] == cfgName)
            {
                isNext = true;
            }
        }

        if (!string.IsNullOrEmpty(nextName))
        {
            StartTutorialByName(nextName);
        }
        else
        {
            Messenger.Broadcast("MN_Tutorial_FinishFix");
        }
    }


    /// <summary>
    /// Marks every known tutorial finished and saves, stops any running one, then broadcasts a
    /// start/end pair for each name so listeners react as if each had played. Each end message also
    /// reaches OnTutorialFinish, whose start call is refused because the name is already finished.
    /// </summary>
    public void FinishAll()
    {
        if (tutorialData == null)
        {
            tutorialData = new TutorialProgressListData();
        }

        foreach (var tutorialName in tutorialList)
        {
            tutorialData.FinishTutorial(tutorialName);
        }

        foreach (var tutorialName in tutorialRandom)
        {
            tutorialData.FinishTutorial(tutorialName.Value);
        }

        foreach (var tutorialName in tutorialRandomList)
        {
            tutorialData.FinishTutorial(tutorialName);
        }

        this.SaveData();
        #region  防止优先级问题，不改了
        // Outside play mode only the saved progress changes; no stop or broadcast happens.
        if (Application.isPlaying)
        {
            Stop(0);
        }
        foreach (var tutorialName in tutorialList)
        {
            if (Application.isPlaying)
            {
                Messenger.Broadcast(MessageName.MN_TUTORIAL_START, tutorialName);
                Messenger.Broadcast(MessageName.MN_TUTORIAL_END, tutorialName);
            }
        }

        foreach (var tutorialName in tutorialRandom)
        {
            if (Application.isPlaying)
            {
                Messenger.Broadcast(MessageName.MN_TUTORIAL_START, tutorialName.Value);
                Messenger.Broadcast(MessageName.MN_TUTORIAL_END, tutorialName.Value);
            }
        }

        foreach (var tutorialName in tutorialRandomList)
        {
            if (Application.isPlaying)
            {
                Messenger.Broadcast(MessageName.MN_TUTORIAL_START, tutorialName);
                Messenger.Broadcast(MessageName.MN_TUTORIAL_END, tutorialName);
            }
        }
        #endregion
    }

    /// <summary>
    /// Same as FinishAll but limited to the chain in tutorialList; NPC tutorials keep their
    /// progress.
    /// </summary>
    public void FinishFixTutorial()
    {
        if (tutorialData == null)
        {
            tutorialData = new TutorialProgressListData();
        }

        foreach (var tutorialName in tutorialList)
        {
            tutorialData.FinishTutorial(tutorialName);
        }
        this.SaveData();
        #region  防止优先级问题，不改了
        if (Application.isPlaying)
        {
            Stop(0);
        }
        foreach (var tutorialName in tutorialList)
        {
            if (Application.isPlaying)
            {
                Messenger.Broadcast(MessageName.MN_TUTORIAL_START, tutorialName);
                Messenger.Broadcast(MessageName.MN_TUTORIAL_END, tutorialName);
            }
        }
        #endregion
     
    }

    /// <summary>
    /// True once every name in tutorialList is finished; tutorialData must already be loaded.
    /// </summary>
    public bool FinishedFixtutorial()
    {
        foreach (var tutorialName in tutorialList)
        {
            if(!tutorialData.IsFinished(tutorialName))
                return false;
        }
        return true;
    }
    
    /// <summary>
    /// Starts the first unfinished chain tutorial. If all are finished, nextName stays at the first
    /// name and StartTutorialByName refuses it as finished.
    /// </summary>
    void OnStartCheck()
    {
        string nextName = tutorialList[0];
        for (int i = 0; i < tutorialList.Count; i++)
        {
            if (!tutorialData.IsFinished(tutorialList[i]))
            {
                nextName = tutorialList[i];
                break;
            }
        }

        if (!string.IsNullOrEmpty(nextName))
        {
            StartTutorialByName(nextName);
        }
    }

    #endregion

    #region StartTutorial

    /// <summary>
    /// Returns true when the tutorial started, or when checkNPCEnter is set and it could start. It
    /// is refused while another tutorial runs, an NPC lock is held or an item-get animation plays
    /// (and then leaves the running tutorial's name and NPC as they are). Outside editor mode it
    /// is also refused if the tutorial is finished, if any window other than MainPanel or
    /// BalancePanel is open, during an NPC game, or when outside the shop.
    /// </summary>
    public bool StartTutorialByName(string cfgName, string replaceName = "", bool editor = false,
        bool checkNPCEnter = false)
    {
        // Refused while an NPC start is pending, or while a started tutorial hasn't reached Stop.
        if(lockNPC || WaitToOpenTutorial)
        {
            return false;
        }
        var gameProcessModel = ZalvaNor.Game.Game.Instance.GetModule<ItemGetProcessModule>();
        // No tutorial may start while the item-get animation is playing.
        if (gameProcessModel.OnAnimation)
        {
            return false;
        }
        // _cfgName is overwritten even when the start is refused, and RecordTutorialEnd saves
        // progress under this name.
        _cfgName = cfgName;
        if (!editor)
        {
            if (tutorialData.IsFinished(_cfgName))
            {
                debugHelper.Log($"{_cfgName} 引导已经完成");
                currentNPC = null;
                return false;
            }

            var npcModule = ZalvaNor.Game.Game.Instance.GetModule<NPCModule>();
            var outsideShopModule = ZalvaNor.Game.Game.Instance.GetModule<OutsideShopModule>();
            // Only MainPanel or BalancePanel may be open, and no NPC game or outside-shop mode may
            // be active.
            if (CheckOnlyOpenPanelWindow(new List<string>() { mainPanel, balancePanel })&&!npcModule.IsPlayingNPCGame&&!outsideShopModule.IsOutsideShop)
            {
                var data = Singleton<OGameConfigManager>.instance.GetTutorialData(cfgName);
                if (data != null)
                {
                    debugHelper.Log($"[进入引导:] {cfgName}");
                    this.replaceName = replaceName;
                    // A check-only call stores replaceName and reports success without starting
                    // anything.
                    if (checkNPCEnter)
                    {
                        return true;
                    }
                    StartTutorial(data);
                
                    return true;
                }
                else
                {
                    currentNPC = null;
                }
            }
            else
            {
                currentNPC = null;
            }
            

            
        }
        else
        {
            // Editor mode skips the finished, window and scene checks; here a check-only call
            // returns false.
            var data = Singleton<OGameConfigManager>.instance.GetTutorialData(cfgName);
            if (data != null)
            {
                debugHelper.Log($"[进入引导:] {cfgName}");
                this.replaceName = replaceName;
                if (!checkNPCEnter)
                {
                    StartTutorial(data);
                    return true;
                }
            }
            else
            {
                currentNPC = null;
            }
        }

        return false;
    }
    
    #region Start
    /// <summary>
    /// Set by StartTutorial and cleared only by Stop; while set, StartTutorialByName refuses and
    /// the NPC handlers back off.
    /// </summary>
    public bool WaitToOpenTutorial;

    private void StartTutorial(OTutorial data, Action handleFinished = null,
        ITutorialProcessor stepProcessor = null)
    {
        // Setting the flag before any view loading keeps a second start out until Stop.
        if (WaitToOpenTutorial)
            return;
        
        
        WaitToOpenTutorial = true;
        
        StartTutorialImpl(data, handleFinished, stepProcessor);
    }

    /// <summary>
    /// Locks the camera, clears the event-tutorial list and subscribes to MN_TUTORIAL_NEXTSTEP,
    /// which Stop removes again. It then loads the panel on first use and runs InnerStart.
    /// </summary>
    private void StartTutorialImpl(OTutorial data, Action handleFinished = null,
        ITutorialProcessor stepProcessor = null, string replaceName = "")
    {
        Messenger.Broadcast(MessageName.MN_TUTORIAL_LOCKCAMERA, true);
        eventTutorial.Clear();
        ADebug.Log("Tutorial", "Start tutorial {0} ", data.id);
        Messenger.AddListener(MessageName.MN_TUTORIAL_NEXTSTEP, EventToNextTutorial);
        if (data == null)
            return;
        // The panel is created once and kept across scene loads, so later starts go straight to
        // InnerStart.
        if (_tutorialView == null)
        {
            CheckInitTutorial(() => { InnerStart(data, handleFinished, stepProcessor); });
        }
        else
        {
            InnerStart(data, handleFinished, stepProcessor);
        }
    }

    /// <summary>
    /// True while the current step waits for an outside trigger instead of being shown by Update.
    /// </summary>
    public bool waitForNextStep;
    public bool isSkip;




    /// <summary>
    /// Resets per-run state, fills _steps from the config, chooses the step index to resume from
    /// saved progress, then starts the processor and moves to the first step.
    /// </summary>
    private void InnerStart(OTutorial data, Action handleFinished = null, ITutorialProcessor stepProcessor = null)
    {
        if (_tutorialView == null)
            return;
        _tutorialView.ClearMask();
  
        _handleFinished = handleFinished;
        _stepProcessor = s_defaultStepProcessor;
        var index = 0;
        var tutorial = tutorialData.GetTutorialData(data.id);
        Data = data;
        _tutorialView.isShowSkip = Data.isShowSkip;
        _steps.Clear();
        _nextStep = null;
        // Step indices must be unique; Dictionary.Add throws on a duplicate.
        for (int i = 0; i < Data.steps.Count; i++)
        {
            _steps.Add(Data.steps[i].index, Data.steps[i]);
        }

        // With saved progress and reStartNotFinish off, resumes at the saved index. Earlier steps
        // are removed, but those flagged onReStart show their main-panel buttons again.
        if (tutorial != null && !data.reStartNotFinish)
        {
            index = tutorial.currentIndex;
            //中途进入 需要延续上次的按钮
            for (int i = 0; i < index; i++)
            {
                // Assumes steps are indexed 0 to index-1; a missing index throws
                // KeyNotFoundException.
                if (_steps[i].tutorialStartData != null && _steps[i].tutorialStartData.onReStart)
                {
                    foreach (var buttonInfo in _steps[i].tutorialStartData.ActivateDisplayButton)
                    {
                        if (!string.IsNullOrEmpty(buttonInfo))
                        {
                            // Each entry is "buttonKey;childNodes": "Shop;Icon/Badge" sends "Shop"
                            // and "Icon/Badge", and an entry without ';' sends an empty
                            // childNodes.
                            var info = buttonInfo.Split(';');
                            var buttonKey = string.Empty;
                            var childNodes = string.Empty;
                            if (info.Length >= 1)
                            {
                                buttonKey = info[0];
                            }

                            if (info.Length >= 2)
                            {
                                childNodes = info[1];
                            }
                            Messenger.Broadcast("MN_MainPanel_ShowBtn", buttonKey, childNodes);
                        }
                    }
                }
                _steps.Remove(i);
            }
        }
        else
        {
            if (tutorial != null)
            {
                index = tutorial.currentIndex;
                // Here the saved index is adjusted through the step flags. -2 means the step does
                // not exist and -1 that a finishable step was reached; either way the tutorial is
                // stopped and marked finished.
                index = GetNextStepId(tutorial, index);
                if (index == -2)
                {
                    Stop(0);
                    return;
                }
                else if (index == -1)
                {
                    Stop(0);
                    return;
                }

                //中途进入 需要延续上次的按钮
                for (int i = 0; i < index; i++)
                {
                    if (_steps[i].tutorialStartData != null && _steps[i].tutorialStartData.onReStart)
                    {
                        foreach (var buttonInfo in _steps[i].tutorialStartData.ActivateDisplayButton)
                        {
                            if (!string.IsNullOrEmpty(buttonInfo))
                            {
                                var info = buttonInfo.Split(';');
                                var buttonKey = string.Empty;
                                var childNodes = string.Empty;
                                if (info.Length >= 1)
                                {
                                    buttonKey = info[0];
                                }

                                if (info.Length >= 2)
                                {
                                    childNodes = info[1];
                                }
                                Messenger.Broadcast("MN_MainPanel_ShowBtn", buttonKey, childNodes);
                            }
                        }
                    }
                    _steps.Remove(i);
                }
                
            }

            // The saved record is cleared once the resume index is chosen; RecordTutorialEnd
            // writes new progress as steps end.
            tutorialData.ClearTutorialData(data.id);
            this.SaveData();
        }
        // From here on the processor's StepToNext decides which index ProcessNextTutorial takes.
        _stepProcessor.OnStart(_tutorialView, index);
        Messenger.Broadcast(MessageName.MN_TUTORIAL_START, Data.id);
        // Tutorials set to record on start report here; those set to record on end report in Stop.
        if (Data.recordTime == ETutorialRecordTime.TRT_Start)
        {
            Messenger.Broadcast(MessageName.MN_TUTORIAL_RECORD, Data.id);
        }
        
        Running = true;
        // immediately skips the hide animation before the first step.
        NextTutorial(true);
    }

    /// <summary>
    /// Walks from the saved step. A canFinish step gives -1 and an unknown index gives -2.
    /// Breakable steps skip forward. Reset steps step back until a step without resetFlage is
    /// found. Any other step resumes from 0. A call without nextStepId starts at the saved index.
    /// </summary>
    private int GetNextStepId(TutorialProgressData tutorial, int nextStepId = int.MinValue)
    {
        if (tutorial != null)
        {
            if (nextStepId == int.MinValue)
            {
                nextStepId = tutorial.currentIndex;
            }

            if (this._steps.TryGetValue(nextStepId, out var stepData))
            {
                if (stepData.canFinish)
                {
                    return -1;
                }
                else
                {
                    // A continueMove step resumes exactly at the saved index.
                    if (!stepData.continueMove)
                    {
                        if (stepData.canBreak)
                        {
                            nextStepId++;
                            nextStepId = GetNextStepId(tutorial, nextStepId);
                        }
                        else
                        {
                            // Example: saved index 5 has resetFlage and step 4 doesn't, so 4 is
                            // returned; if step 4 also has it, the recursion continues from 4 and
                            // looks at step 3.
                            if (stepData.resetFlage)
                            {
                                nextStepId -= 1;
                                if (this._steps.TryGetValue(nextStepId, out var previousStepData))
                                {
                                    if (previousStepData.resetFlage == false)
                                    {
                                        return nextStepId;
                                    }
                                    else
                                    {
                                        nextStepId = GetNextStepId(tutorial, nextStepId);
                                    }
                                }
                                else
                                {
                                    // A previous index that isn't in _steps makes the recursive
                                    // call return -2.
                                    nextStepId = GetNextStepId(tutorial, nextStepId);
                                }
                            }
                            else
                            {
                                nextStepId = 0;
                            }
                        }
                    }
                }
            }
            else
            {
                return -2;
            }
        }

        return nextStepId;
    }

    #endregion

    #region Stop

    /// <summary>
    /// Ends the running tutorial: marks it finished and saves, unlocks the camera and NPC, ends the
    /// processor and hides the view, then reports and broadcasts MN_TUTORIAL_END.
    /// </summary>
    public void Stop(float during = 0.5f)
    {
        replaceName = string.Empty;
        WaitToOpenTutorial = false;
        if (Data != null)
        {
            // Stopping always counts as finishing, whether or not the last step was reached.
            tutorialData.FinishTutorial(Data.id);
            SaveData();
        }

        Messenger.Broadcast(MessageName.MN_TUTORIAL_LOCKCAMERA, false);
        Messenger.RemoveListener(MessageName.MN_TUTORIAL_NEXTSTEP, EventToNextTutorial);

        if (currentNPC)
        {
            Messenger.Broadcast<List<NPCBase>>("MN_Tutorial_UnLockNPC", new List<NPCBase>() { currentNPC });
        }

        currentNPC = null;
        eventTutorial.Clear();
        
        if (_stepProcessor != null)
        {
            _stepProcessor.OnEnd();
            _stepProcessor.OnClearStep();
            _stepProcessor = null;
        }

        waitForNextStep = false;
        Running = false;
        _steps.Clear();
        if (_nextStep != null)
        {
            _nextStep = null;
        }

        if (_tutorialView != null)
        {
            if (_tutorialView.gameObject.activeSelf)
            {
                _tutorialView.gameObject.SetActive(false);
            }
        }

        isSkip = false;
        if (_tutorialView)
        {
            _tutorialView.HandAnimator = null;
        }

        if (Data != null)
        {
            var id = Data.id;
            if (Data.recordTime == ETutorialRecordTime.TRT_End)
            {
                Messenger.Broadcast(MessageName.MN_TUTORIAL_RECORD, id);
            }

            // Data and WaitToOpenTutorial are cleared before the end broadcast, because its
            // listener OnTutorialFinish may start the next chain tutorial at once.
            Data = null;
            Messenger.Broadcast(MessageName.MN_TUTORIAL_END, id);
        }
    }

    public string m_LastSleepEle;

    #endregion
    #endregion

    #region Update

    private int cdtime = 0;

    /// <summary>
    /// Advances timed steps: a step with a positive duration broadcasts MN_TUTORIAL_NEXTSTEP after
    /// that many seconds, and EventToNextTutorial turns it into NextTutorial. Example: duration 3
    /// with 0.5 s frames fires on the sixth frame.
    /// </summary>
    public override void OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);
        if (updateTimeToMoveNext)
        {
            indexTime += deltaTime;
            if (_nextStep!=null&&indexTime >= _nextStep.duration)
            {
                Messenger.Broadcast(MessageName.MN_TUTORIAL_NEXTSTEP);
                indexTime = 0;
                updateTimeToMoveNext = false;
            }

            if (_nextStep == null)
            {
                updateTimeToMoveNext = false;
            }
        }
    }
    
    private float indexTime = 0;
    private bool updateTimeToMoveNext = false;

    private bool lockNPCState = false;
    /// <summary>
    /// Within this class it is called from ProcessNextTutorial for time-triggered steps; it shows
    /// the pending step while the view isn't yet accepting clicks.
    /// </summary>
    void Update()
    {
        if (!Running)
            return;
        if (!waitForNextStep && _nextStep != null && _tutorialView != null)
        {
            if (!_tutorialView.EnableClick)
            {
                _tutorialView.OnLoadStep(_nextStep);
                if (!_tutorialView.gameObject.activeSelf)
                {
                    _tutorialView.gameObject.SetActive(true);
                }

                // Locks or unlocks the tutorial's NPC according to the step's lockNPC flag.
                if (currentNPC != null)
                {
                    if (_nextStep.lockNPC)
                    {
                        lockNPCState = true;
                        Messenger.Broadcast<List<NPCBase>>("MN_Tutorial_LockNPC", new List<NPCBase>() { currentNPC });
                    }
                    else
                    {
                        lockNPCState = false;
                        if (currentNPC)
                        {
                            Messenger.Broadcast<List<NPCBase>>("MN_Tutorial_UnLockNPC", new List<NPCBase>() { currentNPC });
                        }
                    }
                }
                _tutorialView.UpdateStepInfo();
                _stepProcessor.OnLoadStep(_nextStep);
            }
        }
    }

    private void EventToNextTutorial()
    {
        NextTutorial(false);
    }

    #endregion

    #region Next

    /// <summary>
    /// Kills pending delayed NPC starts, records the step that ended, then moves on, either at once
    /// or after the default view's 0.05 s hide.
    /// </summary>
    public void NextTutorial(bool immediately = false)
    {
        foreach (var job in superInvoke_Job)
        {
            job.Kill();
        }
        superInvoke_Job.Clear();
        if (_nextStep != null)
        {
            // Progress is saved before the next step is chosen, so a restart resumes after this
            // step.
            RecordTutorialEnd(_nextStep);
        }
        if (immediately)
        {
            ProcessNextTutorial();
            return;
        }
        
        if (_stepProcessor is DefaultTutorialProcessor)
        {
            _tutorialView.HideAsync(tutorialCallBack, 0.05f);
        }
        else
        {
            _tutorialView.ClearMask();
            tutorialCallBack();
        }

        void tutorialCallBack()
        {
            ProcessNextTutorial();
        }
    }

    /// <summary>
    /// Takes the index that StepToNext returns. A time-triggered step is shown at once; any other
    /// trigger hides the view and sets waitForNextStep, so Update won't show it.
    /// </summary>
    private void ProcessNextTutorial()
    {
        if(this == null)
            return;
        _tutorialView._stepData = null;
        if (_stepProcessor == null)
            return;
        if (_tutorialView != null)
        {
            _tutorialView.EnableClick = false;
            _stepProcessor.OnClearStep();
        }

        _tutorialView.ClearOnStart();
        
        var nextStepIndex = _stepProcessor.StepToNext();
        if (_steps.TryGetValue(nextStepIndex, out var data))
        {

            // Object names may hold a {0} placeholder filled with the NPC's name: "NPC_{0}/Head"
            // with replaceName "Npc07" becomes "NPC_Npc07/Head". The result is written back into
            // the step object.
            if (!string.IsNullOrEmpty(replaceName))
            {
                if (data.arrows != null)
                {
                    for (int i = 0; i < data.arrows.Count; i++)
                    {
                        data.arrows[i].ui_obj = string.Format(data.arrows[i].ui_obj, replaceName);
                    }
                }

                if (data.sceneItemList != null)
                {
                    for (int i = 0; i < data.sceneItemList.Count; i++)
                    {
                        data.sceneItemList[i].scene_obj = string.Format(data.sceneItemList[i].scene_obj, replaceName);
                    }   
                }

                if (!string.IsNullOrEmpty(data.waiteNPCShowBuy))
                {
                    data.waiteNPCShowBuy = string.Format(data.waiteNPCShowBuy, replaceName);
                }

            }
            
            if (data.trigger_type ==
                TutorialTrigger.TriggerType.time)
            {
                waitForNextStep = false;
                _nextStep = data;
                _steps.Remove(nextStepIndex);
                // A time step with a delay starts with the mask hidden.
                if (data.delay != 0)
                {
                    _tutorialView.HideMask();
                }
                Update();
            }
            else
            {
                _nextStep = data;
                _steps.Remove(nextStepIndex);
                waitForNextStep = true;
                _tutorialView.gameObject.SetActive(false);
            }

            // Arms the OnUpdate timer only for steps with a positive duration.
            updateTimeToMoveNext = data.duration>0?true:false;
            indexTime = 0;
        }
        else
        {
            // No step has that index: the tutorial stops if no steps remain, otherwise it idles
            // with no current step.
            if (_steps.Count < 1)
            {
                Stop(0.5f);
            }
            else
            {
                waitForNextStep = true;
                _nextStep = null;
                _tutorialView.gameObject.SetActive(false);
            }
        }
    }

    #endregion

    #region Show

    /// <summary>
    /// Loads and instantiates the tutorial panel once; it persists across scenes and starts hidden.
    /// handleInited runs even if loading failed, but not when the view already exists.
    /// </summary>
    public void CheckInitTutorial(Action handleInited)
    {
        if (_tutorialView != null)
        {
            return;
        }

        var tutorialPanelObj = Game.Framework.AssetLoaderUtil.LoadAsset<GameObject>("ABAsset/UI/Prefab/TutorialStepPanel/TutorialStepM.prefab");
        if (tutorialPanelObj != null)
        {
            var obj = GameObject.Instantiate(tutorialPanelObj);
            _tutorialView = obj.GetComponent<TutorialView>();
            GameObject.DontDestroyOnLoad(obj);
            obj.SetActive(false);
        }


        handleInited?.Invoke();
    }

    #endregion

    #region EVent

    public void RecordTutorialStart(OTutorialSteps step)
    {

    }

    /// <summary>
    /// Saves the index after the ended step as the resume point, held at the step's own index when
    /// it would reach the step count. Example: with 6 steps, ending step 2 saves 3 and ending step
    /// 5 saves 5.
    /// </summary>
    public void RecordTutorialEnd(OTutorialSteps step)
    {
        var nextStepID = step.index + 1;
        nextStepID = nextStepID >= Data.steps.Count ? step.index : nextStepID;
        // A non-zero tutorial_index is also reported through BIHelper.
        if (step.tutorial_index != 0)
            BIHelper.instance.TutorialBIReport(step.tutorial_index);
        
        Debug.Log("记录到的步数：" + nextStepID);
        tutorialData.SaveToData(_cfgName, nextStepID);
        SaveData();
    }

    #endregion

    /// <summary>
    /// Writes the whole progress object under the same key that Initialize reads.
    /// </summary>
    private void SaveData()
    {
        PPE.SetObject("TutorialModle_Data", tutorialData);
    }

    /// <summary>
    /// Adds the running tutorial's id once; Data must be set. The list is cleared on each start and
    /// on Stop.
    /// </summary>
    public void AddEventTutorial()
    {
        if (!eventTutorial.Contains(Data.id))
        {
            eventTutorial.Add(Data.id);
        }
    }

    /// <summary>
    /// Walks every window in every UI layer and returns false at the first asset key not in
    /// assetKey; no UI root also gives false. Example: with only MainPanel open, count is 1 and the
    /// result is true; with MainPanel and a shop window open it returns false at the shop window.
    /// </summary>
    public bool CheckOnlyOpenPanelWindow(List<string> assetKey)
    {
        bool result = false;
        var uiRoot = UIRoot.Instance;
        if (!uiRoot)
            return false;
        int count = 0;
        using (List<UILayer>.Enumerator enumerator = uiRoot.uiLayers.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                using (List<UIWindow>.Enumerator enumerator2 = enumerator.Current.GetWindowContainer().childWindows.GetEnumerator())
                {
                    while (enumerator2.MoveNext())
                    {
                        if (assetKey.Contains(enumerator2.Current.assetKey))
                        {
                            count ++;
                        }
                        if (!assetKey.Contains(enumerator2.Current.assetKey))
                        {
                            return false;
                        }
                    }
                }
            }
        }

        if (assetKey.Count >= count)
        {
            return true;
        }
        return result;
    }
}
