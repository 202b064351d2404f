/*
 * Manages the shop's NPC customers and the Tetris mini-game. Each frame OnUpdate waits until the
 * normal-NPC system is unlocked. After that it stops whenever a mini-game, an item-get process, an
 * NPC in the "Chat" state or a tutorial lock pauses it; otherwise it grows a waiting-customer
 * queue over time and spawns purchase, angry, only-chat, chat, interactive-chat and special NPCs,
 * each on its own countdown. Every spawn goes through CreateNPC, which loads the prefab
 * asynchronously, while RegisterNPC fills m_npc, which the checks iterate. HasSameNPCInScene
 * checks registered, loading and recently departed NPCs so one config id does not appear twice.
 * Progress is written through PPE under string keys and read back in Init.
 */
#define LogicDebug

using System.Collections.Generic;
using UnityEngine;
using Ohayoo.RDCenter.uGUI;
using ZBS;
using ConfigToolGenerator;
using Tetris;
using Game.Framework;

namespace ZalvaNor.Game
{
    public class NPCModule : GameModuleBase
    {
        #region  方块游戏
        /// <summary>
        /// Prefab cached after the first successful async load, so later plays instantiate it
        /// directly instead of loading again.
        /// </summary>
        private GameObject m_tetrisGameObjRes;
        /// <summary>
        /// Live Tetris instance; null before the first load completes and after DestroyTetrisGame.
        /// It is deactivated, not destroyed, when a round ends, so TryAgain can reuse it.
        /// </summary>
        private TetrisGame m_tetrisGame;
        private const string tetrisGamePath = "TetrisGame/Tetris.prefab";
        /// <summary>
        /// Set in BeginTetrisGame and TryAgain and cleared in OnTetrisGameOver.
        /// IsNPCCheckingLogicPause reads it through IsPlayingNPCGame and stops every spawn check
        /// while it is true.
        /// </summary>
        private bool m_isPlayingTetris = false;
        public bool IsPlayingNPCGame { get { return m_isPlayingTetris; } }

        /// <summary>
        /// Loaded in InitBIInfo; the play counts are updated and saved under "NPCGameBI" by
        /// ProcessTetrisGameOverBIData.
        /// </summary>
        private NPCGameBIData m_gameBIData;
        public NPCGameBIData GameBIData { get { return m_gameBIData; } }

        /// <summary>
        /// The game may start later, inside the async load callback, so callers cannot assume the
        /// game is running when this returns.
        /// </summary>
        public void PlayTetrisGame(float timeDuration)
        {
            LoadTetrisGame(timeDuration);
        }

        public void DestroyTetrisGame()
        {
            if (m_tetrisGame == null)
            {
                return;
            }
            // Destroy takes effect at the end of the frame. The reference is cleared at once so
            // LoadTetrisGame and TryAgain do not use the dying instance.
            GameObject.Destroy(m_tetrisGame.gameObject);
            m_tetrisGame = null;
        }

        private void LoadTetrisGame(float timeDuration)
        {
            // DestroyImmediate removes any previous instance before the new one is created in the
            // same call, so two Tetris objects never coexist.
            if (m_tetrisGame != null)
            {
                GameObject.DestroyImmediate(m_tetrisGame.gameObject);
            }
            if (m_tetrisGameObjRes != null)
            {
                // If the prefab lacks a TetrisGame component, m_tetrisGame becomes null and
                // BeginTetrisGame returns without starting anything.
                GameObject obj = GameObject.Instantiate(m_tetrisGameObjRes);
                m_tetrisGame = obj.GetComponent<TetrisGame>();
                BeginTetrisGame(timeDuration);
            }
            else
            {
                // A failed load starts nothing; the next call loads again.
                AssetLoaderUtil.LoadAssetAsync<GameObject>(tetrisGamePath, (obj, succ, path) =>
                {
                    if (!succ)
                    {
                        return;
                    }
                    // The prefab is cached here, so only the first successful call pays for the
                    // async load.
                    m_tetrisGameObjRes = obj;
                    GameObject newObj = GameObject.Instantiate(m_tetrisGameObjRes);
                    m_tetrisGame = newObj.GetComponent<TetrisGame>();
                    BeginTetrisGame(timeDuration);
                });
            }
        }

        private void BeginTetrisGame(float timeDuration)
        {
            // Covers a prefab with no TetrisGame component; nothing is paused and no camera is
            // hidden in that case.
            if (m_tetrisGame == null)
            {
                return;
            }
            // tryTime starts at 0 for each new session; TryAgain increments it, so it counts only
            // retries of this session and is reported in MN_EndTetris.
            m_tetrisGame.TetrisGameMgr.tryTime = 0;
            m_tetrisGame.TetrisGameMgr.totalTime = timeDuration;
            // Assigned with =, so starting again replaces the handler instead of adding a second
            // one.
            m_tetrisGame.TetrisGameMgr.OnGameFinish = OnTetrisGameOver;
            m_tetrisGame.gameObject.SetActive(true);
            // The main camera is switched off for the game's duration; OnTetrisGameOver switches
            // it back on.
            Game.Instance.MainCamera.gameObject.SetActive(false);
            m_tetrisGame.StartGame();
            m_isPlayingTetris = true;
            // Pushes a Pause state onto every NPC not already paused; OnTetrisGameOver pops it
            // again through ResumeAllNPC.
            PauseAllNPC(NPCPauseType.ONLY_PAUSE);
            // The full-screen mask opened on the "Top" layer here is closed in OnTetrisGameOver
            // with the same name and layer.
            OhayooUGUI.GetOrOpenPanelUIWindow("FullScreenMask", "Top");
            Messenger.Broadcast("MN_BeginTetris");
        }

        /// <summary>
        /// Finish callback installed on TetrisGameMgr. It undoes each step of BeginTetrisGame and
        /// then broadcasts the outcome with the try count and score, so listeners can decide
        /// whether TryAgain follows.
        /// </summary>
        private void OnTetrisGameOver(bool bTimeUp, bool bReturnClick, int tryTimes, int score)
        {
            // Only a higher score is stored. Example: stored 120 and score 150 writes 150; a score
            // of 90 leaves 120.
            int highest = PPE.GetInt("HighestScore", 0);
            if (score > highest)
            {
                PPE.SetInt("HighestScore", score, false);
            }
            Game.Instance.MainCamera.gameObject.SetActive(true);
            // The instance is only hidden, which keeps TetrisGameMgr state such as tryTime for
            // TryAgain.
            m_tetrisGame.gameObject.SetActive(false);
            m_isPlayingTetris = false;
            ResumeAllNPC();
            OhayooUGUI.ClosePanelUIWindow("FullScreenMask", -1, "Top");
            Messenger.Broadcast("MN_EndTetris", bTimeUp, bReturnClick, tryTimes, score);
        }

        /// <summary>
        /// Requires m_tetrisGame to exist, i.e. a game started earlier and was not destroyed. It
        /// repeats BeginTetrisGame's steps but increments tryTime, keeps the OnGameFinish handler
        /// set there, calls RestarGame instead of StartGame and sends no MN_BeginTetris.
        /// </summary>
        public void TryAgain(float timeDuration)
        {
            m_tetrisGame.TetrisGameMgr.tryTime++;
            m_tetrisGame.TetrisGameMgr.totalTime = timeDuration;
            m_tetrisGame.gameObject.SetActive(true);
            m_tetrisGame.RestarGame();
            Game.Instance.MainCamera.gameObject.SetActive(false);
            PauseAllNPC(NPCPauseType.ONLY_PAUSE);
            OhayooUGUI.GetOrOpenPanelUIWindow("FullScreenMask", "Top");
            m_isPlayingTetris = true;
        }

        #endregion

        #region NPC服务系统
        /// <summary>
        /// Registered NPCs keyed by uid. Spawn checks, pause/resume and state queries all iterate
        /// this dictionary, and GetSceneNPCCount subtracts one from its count for the shop keeper.
        /// </summary>
        private Dictionary<string, NPCBase> m_npc = new Dictionary<string, NPCBase>();
        private Transform m_npcRoot;

        /// <summary>
        /// 听说有NPC移动的区域
        /// </summary>
        private Rect m_npcMoveArea;

        /// <summary>
        /// Round counters and served counts, written under "NPCBI" whenever a round advances or a
        /// purchase is served.
        /// </summary>
        private NPCBIData m_npcBIData;
        public NPCBIData npcBIData { get { return m_npcBIData; } }

        /// <summary>
        /// 客人可见区域，屏幕左横边往外延伸区域
        /// </summary>
        public Rect NpcMoveArea
        {
            get
            {
                return m_npcMoveArea;
            }
        }

        /// <summary>
        /// Config id given to the shop keeper in InitShopKeeper;
        /// GetCheckOutNPCStandIndexWithHighestPriority also reuses the value as its "none found"
        /// starting index.
        /// </summary>
        private const int SHOP_KEEPER_NPC_ID = 100;
        private ShopKeeperNPC m_shopKeeper;
        public ShopKeeperNPC ShopKeeper
        {
            get { return m_shopKeeper; }
        }

        //弄购买NPC间隔
        private float m_purchaseCheckTimer = 3.0f;
        /// <summary>
        /// Period in seconds of the purchase, chat and special checks. CheckSpecialNPC also
        /// subtracts it from the special countdown on each check, so that countdown moves in
        /// 3-second steps.
        /// </summary>
        private const float NPC_CHECK_TIMER = 3.0f;
        /// <summary>
        /// Interactive (EE) chat is checked every 5 seconds. After one starts, a 120-second
        /// cooldown must run out before the 5-second timer counts again.
        /// </summary>
        private const float EE_CHAT_CHECK_TIMER = 5.0f;
        private const float EE_CHAT_CD = 120.0f;

        //聊天NPC1号和2号的偏移。
        public const float CHAT_NPC_OFFSET = 3.0f;

        /// <summary>
        /// 购物NPC订单ID使用情况的缓存数据
        /// </summary>
        private List<int> m_npcCfgIDCache;

        /// <summary>
        /// Becomes true once every sequence order has been used; from then on only loop orders are
        /// drawn. It is saved under "bSequenceOrderFinish".
        /// </summary>
        private bool m_bSequenceOrderFinish = false;
        /// <summary>
        /// Ids already spawned from the sequence and loop queues, saved under "UsedSequenceOrder"
        /// and "UsedLoopOrderList".
        /// </summary>
        private List<int> m_usedSequenceOrderIDs = new List<int>();
        private List<int> m_usedLoopOrderIDs = new List<int>();

        /// <summary>
        /// Config ids of NPCs removed recently, with an expiry timer. HasSameNPCInScene treats them
        /// as still present until CheckLeaveNPC resets the record, so a character does not reappear
        /// right after leaving.
        /// </summary>
        private LeaveSceneNPCInfo m_leaveSceneNPCInfo;

        /// <summary>
        /// Order id and uid of each queued purchase or angry NPC, saved under "NPCInScene" so
        /// RecoverSceneNPC can recreate them after a restart. Entries are dropped when the NPC
        /// starts leaving.
        /// </summary>
        private List<SceneNPCInfo> m_npcInScene = new List<SceneNPCInfo>();
        /// <summary>
        /// Customers waiting to enter. UpdateNormalNPCCount raises it over time up to CusWaitMax,
        /// each purchase or angry spawn lowers it by one, and CheckNormalNPC spawns none of those
        /// while it is zero or less.
        /// </summary>
        private int m_normalNPCQueueCount = 0;
        /// <summary>
        /// Unix time of the last queue growth; 0 means the queue has never grown, and the next
        /// growth then adds exactly one customer.
        /// </summary>
        private long m_lastGenQueueCountTime = 0;

        //按顺序生成的NPC订单ID队列
        private List<int> m_sequenceOrderQueue = new List<int>();

        //循环生成的NPC订单ID队列
        private List<int> m_loopOrderQueue = new List<int>();

        /// <summary>
        /// CheckFirstOrderItemUnlock reads the buy lists of this order's NPC to decide when to
        /// unlock the normal-NPC system.
        /// </summary>
        private const int FIRST_ORDER_ID = 100001; //新手引导在打方块游戏后会进入到这个订单，进入订单前NPC还没解锁
        #endregion

        #region 愤怒NPC相关变量
        /// <summary>
        /// Angry-NPC progress, saved under "AngryInfo". RemoveNPC advances it when an angry NPC
        /// leaves, and CheckNormalNPC retargets it when the unlocked-but-unbought item changes.
        /// </summary>
        private AngryNPCInfo m_angryInfo;
        #endregion

        #region 聊天NPC相关变量

        /// <summary>
        /// Finished chat orders, last chat leave time and the count of purchase and angry NPCs
        /// removed so far, saved under "ChatNPCInfo" and tested against chat trigger parameters.
        /// </summary>
        private ChatNPCInfo m_chatNPCInfo;

        /// <summary>
        /// Uids of the customers in the current chat order. While it is non-empty, CheckChatNPC
        /// starts no new chat order.
        /// </summary>
        private List<string> m_curChatNPC = new List<string>();
        /// <summary>
        /// A client-initiative chat order waiting for a matching purchase NPC; FindNextChatNPC
        /// attaches it to one and clears this field.
        /// </summary>
        private ConfigToolGenerator.NPCOrder m_curWaitChatOrder = null;
        private float m_checkChatNPCTimer = 3.0f;
        /// <summary>
        /// Pairs of order id and trigger for every CHAT_NPC order whose trigger exists, sorted by
        /// order id so lower ids are considered first.
        /// </summary>
        private List<KeyValuePair<int, NPCTrigger>> m_chatCheckCache = new List<KeyValuePair<int, NPCTrigger>>();

        #endregion

        #region 互动聊天相关

        /// <summary>
        /// The two NPCs of the last interactive chat. They are used to detect a chat still running
        /// and to avoid repeating the same dialog for the same pair.
        /// </summary>
        private List<NPCBase> m_lastEEChatNPC = new List<NPCBase>();
        private int m_lastEEChatId = 0;
        /// <summary>
        /// Starts at the 5-second period, so the first interactive-chat check waits 5 seconds.
        /// </summary>
        private float m_eeChatTimer = EE_CHAT_CHECK_TIMER;
        /// <summary>
        /// Counted down every frame; while above zero, the 5-second check timer is frozen.
        /// </summary>
        private float m_eeChatCD = 0f; //聊天触发的频率控制

        /// <summary>
        /// Maps a pair of NPC config ids to the dialog ids they can play. It is built from EEDialog
        /// rows in InitChatNPCInfo and looked up with the config ids of two customers.
        /// </summary>
        private Dictionary<EEChatPair, List<int>> m_eeChatCache = new Dictionary<EEChatPair, List<int>>();

        #endregion

        #region 特殊NPC（顾客和富豪）
        /// <summary>
        /// Countdown to the next special-NPC check, reset to 3 seconds after each check and by
        /// ResetNPCCheckTimer.
        /// </summary>
        private float m_specialTimer = NPC_CHECK_TIMER;

        /// <summary>
        /// Uid of the single special NPC allowed at a time. It is set when one is created and
        /// cleared in RemoveNPC, or by CheckSpecialNPC when the uid is not registered.
        /// </summary>
        private string m_curSpecialNPCGuid = null;

        /// <summary>
        /// Special-NPC rotation state, saved under "SpecialNPCInfo": current index, countdown,
        /// unlock item and enter and leave times.
        /// </summary>
        private SpecialNPCInfo m_specialNPCInfo;

        /// <summary>
        /// Pairs of order id and first delay (trigger Param2[0]) for special orders, sorted by
        /// order id; curIndex walks this list in order and wraps around.
        /// </summary>
        private List<KeyValuePair<int, int>> m_specialNPCCache = new List<KeyValuePair<int, int>>();
        /// <summary>
        /// Order types handled by the special rotation instead of the purchase queue.
        /// </summary>
        private HashSet<int> m_specialNPCOrderType = new HashSet<int> { (int)ConstDefine.OrderType.BUY_GOOSE, (int)ConstDefine.OrderType.RICH_MAN, (int)ConstDefine.OrderType.TETRIS };
        #endregion

        #region 只和客服聊天的NPC
        /// <summary>
        /// Only-chat round state, saved under "OnlyChatNPCInfo": finished order ids, last leave
        /// time and prerequisite completion times.
        /// </summary>
        private OnlyChatNPCInfo m_onlyChatNPCInfo;
        /// <summary>
        /// Pairs of order id and trigger for every ONLY_CHAT_NPC order with a valid trigger, sorted
        /// by order id. A round is complete when the finished list reaches this count.
        /// </summary>
        private List<KeyValuePair<int, NPCTrigger>> m_allOnlyChatNPCCache = new List<KeyValuePair<int, NPCTrigger>>();
        private float m_onlyChatCheckTimer = NPC_CHECK_TIMER;
        #endregion

        /// <summary>
        /// Read and written only through GetLastInviteNPCTime and RecordLastInviteNPCTime, and
        /// saved under "LastInviteCustomTime".
        /// </summary>
        private long m_lastInviteCustomTime = 0;

        #region 这期活动NPC只检查不会自动打开NPC系统

        /// <summary>
        /// NPC系统是否已经解锁，如果没有解锁，当任一订购物品被买后就解锁
        /// </summary>
        private bool m_bNPCModuleUnlock = false;
        /// <summary>
        /// Filled once, when empty, from the first element of each non-empty buy list of
        /// FIRST_ORDER_ID's NPC. If no list has entries, it is rebuilt on every attempt.
        /// </summary>
        private List<int> m_firstOrderNeedItemId = new List<int>();

        #endregion

        /// <summary>
        /// 把NPC聊天，打方块锁住方案
        /// </summary>
        private bool m_bNPCLock = false;

        /// <summary>
        /// NPC data whose prefab is still loading, keyed by uid. HasSameNPCInScene counts these
        /// entries so the same config id is not spawned twice during a load.
        /// </summary>
        private Dictionary<string, NPCDataBase> m_creatingNPC = new Dictionary<string, NPCDataBase>();


        #region 方法

        #region 初始化与销毁
        /// <summary>
        /// InitBIInfo runs first because InitSpecialNPCInfo can call MoveNextSpecialNPC, which
        /// writes m_npcBIData. Each Init* method reads its saved state and rebuilds the config
        /// caches it relies on.
        /// </summary>
        public override void Init()
        {
            InitBIInfo();
            InitPurchaseNPCInfo();
            InitAngryNPCInfo();
            InitChatNPCInfo();
            InitSpecialNPCInfo();
            InitOnlyChatNPCInfo();
            // Parent transform under which CreateNPC places every instantiated NPC.
            m_npcRoot = Game.Instance.SceneRefObj.NPCRootRef;
        }

        public override void Inited()
        {
            base.Inited();
            // Each listener added here is removed in OnDestroy with the same message name and
            // handler, so the two lists must stay matched.
            Messenger.AddListener<string>(MessageName.MN_TUTORIAL_START, OnTutorialStart);
            Messenger.AddListener<string>(MessageName.MN_TUTORIAL_END, OnTutorialEnd);
            Messenger.AddListener<List<NPCBase>>("MN_Tutorial_LockNPC", OnTutorialLockNPC);
            Messenger.AddListener<List<NPCBase>>("MN_Tutorial_UnLockNPC", OnTutorialUnlockNPC);
        }

        /// <summary>
        /// 场景加载完成后再去从配置中读取NPC的相关生成位置信息
        /// </summary>
        public void InitNPCSpawnAndRecoverSceneNPC()
        {
            // InitNPCPosCfg runs first because RecoverSceneNPC places recovered NPCs inside the
            // move area it computes.
            InitNPCPosCfg();
            InitShopKeeper();
            RecoverSceneNPC();
        }

        public override void OnDestroy()
        {
            DestroyTetrisGame();
            // Destroys every registered NPC object; m_npc itself is left as it is here.
            foreach (var item in m_npc)
            {
                GameObject.Destroy(item.Value.gameObject);
            }
            Messenger.RemoveListener<string>(MessageName.MN_TUTORIAL_START, OnTutorialStart);
            Messenger.RemoveListener<string>(MessageName.MN_TUTORIAL_END, OnTutorialEnd);
            Messenger.RemoveListener<List<NPCBase>>("MN_Tutorial_LockNPC", OnTutorialLockNPC);
            Messenger.RemoveListener<List<NPCBase>>("MN_Tutorial_UnLockNPC", OnTutorialUnlockNPC);
        }
        #endregion

        #region NPC的创建和销毁
        public void RegisterNPC(NPCBase npc)
        {
            // Invalid NPCs are ignored, and a second registration with the same uid keeps the
            // first entry.
            if (!npc.IsValid())
            {
                return;
            }
            if (!m_npc.ContainsKey(npc.uid))
            {
                m_npc.Add(npc.uid, npc);
            }
        }

        public void UnRegisterNPC(NPCBase npc)
        {
            if (!npc.IsValid())
            {
                return;
            }
            // Removal is by uid only, so a different object with the same uid would also be
            // removed.
            if (m_npc.ContainsKey(npc.uid))
            {
                m_npc.Remove(npc.uid);
            }
        }

        public NPCBase GetNPCByUID(string uid)
        {
            // Returns null for a null or empty uid as well as for one that is not registered.
            if (string.IsNullOrEmpty(uid))
            {
                return null;
            }
            if (m_npc.ContainsKey(uid))
            {
                return m_npc[uid];
            }
            return null;
        }

        /// <summary>
        /// 根据配置文件中服务点位置和屏幕左右横边把购物NPC的活动范围都计算出来
        /// </summary>
        private void InitNPCPosCfg()
        {
            // Without a counter desk the move area keeps its previous value.
            CounterDesk counterDesk = Game.Instance.GetModule<DecorationsModule>().GetCounterDesk();
            if (counterDesk == null)
            {
                return;
            }

            // The area runs horizontally from -halfWidth to +halfWidth, which assumes the camera
            // is centred on x = 0, and vertically from the screen's bottom edge up to the bottom
            // of the desk sprite. Example: viewport corner (-5, -8) and desk bottom -2 give
            // Rect(-5, -8, 10, 6).
            float deskY = counterDesk.GetComponent<SpriteRenderer>().bounds.min.y;
            Vector2 leftBottomPoint = Game.Instance.MainCamera.ViewportToWorldPoint(new Vector2(0, 0));
            float halfWidth = Mathf.Abs(leftBottomPoint.x);
            float yOffset = Mathf.Abs(leftBottomPoint.y - deskY);
            m_npcMoveArea.Set(-halfWidth, leftBottomPoint.y, halfWidth * 2, yOffset);
        }

        /// <summary>
        /// Depth is derived linearly from height: y = -2 gives z = 8.6 and y = -3 gives z = 3.6, so
        /// an NPC lower on the screen gets a smaller z.
        /// </summary>
        public static Vector3 ParseNPCRealPos(Vector2 pos)
        {
            float z = 5 * pos.y + 18.6f;
            return new Vector3(pos.x, pos.y, z);
        }

        /// <summary>
        /// Builds one chat group shared by all its NPCs: the shop keeper first, then one new uid
        /// per NPC. Example: NPCChat 0 gives [keeper, A]; NPCChat 7 gives [keeper, A, B], and B
        /// follows A. Each ChatNPCData keeps a reference to the same list, so a copy is returned
        /// and CheckChatNPC can remove the keeper without changing the shared group.
        /// </summary>
        public List<string> CreateChatNPC(ConfigToolGenerator.NPCOrder orderCfg)
        {
            int npcCount = 1;
            List<string> npcGroup = new List<string>();
            List<int> npcIds = new List<int>();
            npcIds.Add(orderCfg.NPC);
            if (orderCfg.NPCChat > 0)
            {
                npcCount++;
                npcIds.Add(orderCfg.NPCChat);
            }
            npcGroup.Add(ShopKeeper.uid);
            for (int i = 0; i < npcCount; ++i)
            {
                npcGroup.Add(GuidTools.GuidTo16String());
            }
            string followUid = npcGroup[1];

            for (int i = 0; i < npcCount; ++i)
            {
                ChatNPCData data = new ChatNPCData();
                data.orderCfgId = orderCfg.Id;
                data.cfgId = npcIds[i];
                data.uid = npcGroup[i + 1];
                data.NPCGroup = npcGroup;
                data.npcIndex = i;
                if (data.npcIndex > 0)
                {
                    data.followUID = followUid;
                }
                else
                {
                    data.followUID = null;
                }
                CreateNPC<ChatNPC>(data, null);
            }

            return new List<string>(npcGroup);
        }

        /// <summary>
        /// Returns the new uid, or an empty string when no target item can be chosen, the angry
        /// trigger is missing or the order type is not purchase or angry; every caller checks for
        /// the empty string. The BI round is taken from the current counters at spawn time.
        /// </summary>
        public string CreatePurchaseNPC(NPCOrder orderCfg, NPCRecoverData recoverData = null)
        {
            PurchaseNPCData data = new PurchaseNPCData();
            data.cfgId = orderCfg.NPC;
            data.uid = GuidTools.GuidTo16String();
            data.orderCfgId = orderCfg.Id;
            data.recoverData = recoverData;
            if (orderCfg.Type == (int)ConstDefine.OrderType.SEQUENCE_PURCHASE)
            {
                // A sequence order always records round 0, while loop orders record the current
                // purchase round.
                data.biData.curPurchaseRound = 0;
            }
            else if (orderCfg.Type == (int)ConstDefine.OrderType.LOOP_PURCHASE)
            {
                data.biData.curPurchaseRound = m_npcBIData.CurPurchaseRound;
            }
            else if (orderCfg.Type == (int)ConstDefine.OrderType.ANGRY_NPC)
            {
                data.biData.curAngryRound = m_npcBIData.CurAngryRound;
            }

            if (orderCfg.Type == (int)ConstDefine.OrderType.SEQUENCE_PURCHASE || orderCfg.Type == (int)ConstDefine.OrderType.LOOP_PURCHASE)
            {
                data.ItemId = CalPurchaseNPCTargetItemID(orderCfg.NPC);
                if (data.ItemId == -1)
                {
                    return "";
                }
            }
            else if (orderCfg.Type == (int)ConstDefine.OrderType.ANGRY_NPC)
            {
                if (!Singleton<MetaDataManager>.instance.NPCTrigger_Map.ContainsKey(orderCfg.NPCTrigger))
                {
                    ADebug.LogE("NPC", "Invalid trigger id");
                    return "";
                }
                // The angry NPC's target item is the first value of its trigger's Param1; a
                // trigger with an empty Param1 is not handled here.
                data.ItemId = Singleton<MetaDataManager>.instance.NPCTrigger_Map[orderCfg.NPCTrigger].Param1[0];
            }
            else
            {
                return "";
            }
            CreateNPC<PurchaseNPC>(data, null);
            return data.uid;
        }

        /// <summary>
        /// All three special types share PurchaseNPCData, and the order type only chooses which
        /// component CreateNPC attaches. Any other type returns an empty string and creates
        /// nothing.
        /// </summary>
        public string CreateSpecialNPC(NPCOrder orderCfg)
        {
            NPCDataBase data = new PurchaseNPCData();
            data.cfgId = orderCfg.NPC;
            data.uid = GuidTools.GuidTo16String();
            data.orderCfgId = orderCfg.Id;
            data.biData.curSpecialRound = m_npcBIData.CurSpecialRound;
            data.biData.beginTime = GameTimeUtil.GetUnixTime();

            if (orderCfg.Type == (int)ConstDefine.OrderType.BUY_GOOSE)
            {
                CreateNPC<GooseNPC>(data, null);
                return data.uid;
            }
            else if (orderCfg.Type == (int)ConstDefine.OrderType.RICH_MAN)
            {
                CreateNPC<RichManNPC>(data, null);
                return data.uid;
            }
            else if (orderCfg.Type == (int)ConstDefine.OrderType.TETRIS)
            {
                CreateNPC<TetrisNPC>(data, null);
                return data.uid;
            }
            return "";
        }

        /// <summary>
        /// No round or item data is set; only the order and NPC config link the NPC to its trigger.
        /// </summary>
        private string CreateOnlyChatNPC(NPCOrder orderCfg)
        {
            NPCDataBase data = new OnlyChatNPCData();
            data.cfgId = orderCfg.NPC;
            data.uid = GuidTools.GuidTo16String();
            data.orderCfgId = orderCfg.Id;
            CreateNPC<OnlyChatNPC>(data, null);
            return data.uid;
        }

        /// <summary>
        /// Reused on every call to avoid a new list; its contents mean something only during one
        /// call of CalPurchaseNPCTargetItemID.
        /// </summary>
        private List<int> selectItemCache = new List<int>();
        /// <summary>
        /// Weighted random choice among the NPC's buy lists. Each list reads [item id, weight] and
        /// counts only while MerchandiseModule.IsItemBuy is true for its item; the item is added
        /// weight times. Example: BuyList1 [11, 2] and BuyList2 [12, 1], both bought, give [11, 11,
        /// 12], so item 11 is chosen with chance 2/3. A list with fewer than two entries is
        /// skipped.
        /// </summary>
        private int CalPurchaseNPCTargetItemID(int npcID)
        {
            selectItemCache.Clear();
            if (!Singleton<MetaDataManager>.instance.NPCConfig_Map.ContainsKey(npcID))
            {
                return -1;
            }
            MerchandiseModule merchandiseModule = Game.Instance.GetModule<MerchandiseModule>();
            NPCConfig cfg = Singleton<MetaDataManager>.instance.NPCConfig_Map[npcID];

            if (cfg.BuyList1.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList1[0]))
            {
                for (int i = 0; i < cfg.BuyList1[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList1[0]);
                }
            }

            if (cfg.BuyList2.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList2[0]))
            {
                for (int i = 0; i < cfg.BuyList2[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList2[0]);
                }
            }

            if (cfg.BuyList3.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList3[0]))
            {
                for (int i = 0; i < cfg.BuyList3[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList3[0]);
                }
            }

            if (cfg.BuyList4.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList4[0]))
            {
                for (int i = 0; i < cfg.BuyList4[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList4[0]);
                }
            }

            if (cfg.BuyList5.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList5[0]))
            {
                for (int i = 0; i < cfg.BuyList5[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList5[0]);
                }
            }

            if (cfg.BuyList6.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList6[0]))
            {
                for (int i = 0; i < cfg.BuyList6[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList6[0]);
                }
            }

            if (cfg.BuyList7.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList7[0]))
            {
                for (int i = 0; i < cfg.BuyList7[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList7[0]);
                }
            }

            if (cfg.BuyList8.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList8[0]))
            {
                for (int i = 0; i < cfg.BuyList8[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList8[0]);
                }
            }

            if (cfg.BuyList9.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList9[0]))
            {
                for (int i = 0; i < cfg.BuyList9[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList9[0]);
                }
            }

            if (cfg.BuyList10.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList10[0]))
            {
                for (int i = 0; i < cfg.BuyList10[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList10[0]);
                }
            }

            if (cfg.BuyList11.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList11[0]))
            {
                for (int i = 0; i < cfg.BuyList11[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList11[0]);
                }
            }

            if (cfg.BuyList12.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList12[0]))
            {
                for (int i = 0; i < cfg.BuyList12[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList12[0]);
                }
            }

            if (cfg.BuyList13.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList13[0]))
            {
                for (int i = 0; i < cfg.BuyList13[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList13[0]);
                }
            }

            if (cfg.BuyList14.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList14[0]))
            {
                for (int i = 0; i < cfg.BuyList14[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList14[0]);
                }
            }

            if (cfg.BuyList15.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList15[0]))
            {
                for (int i = 0; i < cfg.BuyList15[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList15[0]);
                }
            }

            if (cfg.BuyList16.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList16[0]))
            {
                for (int i = 0; i < cfg.BuyList16[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList16[0]);
                }
            }

            if (cfg.BuyList17.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList17[0]))
            {
                for (int i = 0; i < cfg.BuyList17[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList17[0]);
                }
            }

            if (cfg.BuyList18.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList18[0]))
            {
                for (int i = 0; i < cfg.BuyList18[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList18[0]);
                }
            }

            if (cfg.BuyList19.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList19[0]))
            {
                for (int i = 0; i < cfg.BuyList19[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList19[0]);
                }
            }

            if (cfg.BuyList20.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList20[0]))
            {
                for (int i = 0; i < cfg.BuyList20[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList20[0]);
                }
            }

            if (cfg.BuyList21.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList21[0]))
            {
                for (int i = 0; i < cfg.BuyList21[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList21[0]);
                }
            }

            if (cfg.BuyList22.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList22[0]))
            {
                for (int i = 0; i < cfg.BuyList22[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList22[0]);
                }
            }

            if (cfg.BuyList23.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList23[0]))
            {
                for (int i = 0; i < cfg.BuyList23[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList23[0]);
                }
            }

            if (cfg.BuyList24.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList24[0]))
            {
                for (int i = 0; i < cfg.BuyList24[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList24[0]);
                }
            }

            if (cfg.BuyList25.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList25[0]))
            {
                for (int i = 0; i < cfg.BuyList25[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList25[0]);
                }
            }

            if (cfg.BuyList26.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList26[0]))
            {
                for (int i = 0; i < cfg.BuyList26[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList26[0]);
                }
            }

            if (cfg.BuyList27.Count >= 2 && merchandiseModule.IsItemBuy(cfg.BuyList27[0]))
            {
                for (int i = 0; i < cfg.BuyList27[1]; ++i)
                {
                    selectItemCache.Add(cfg.BuyList27[0]);
                }
            }

            // -1 is returned when no list qualified; CreatePurchaseNPC then creates nothing.
            if (selectItemCache.Count == 0)
            {
                return -1;
            }

            int index = UnityEngine.Random.Range(0, selectItemCache.Count);
            return selectItemCache[index];
        }

        /// <summary>
        /// Idempotent: Unity's object truth test skips a shop keeper that is already set. It takes
        /// the keeper placed in the scene and initialises it with the fixed config id and a new
        /// uid.
        /// </summary>
        public void InitShopKeeper()
        {
            if (m_shopKeeper)
            {
                return;
            }
            ShopKeeperNPC shopKeeper = Game.Instance.SceneRefObj.ShopKeeperRef;
            ADebug.Assert(shopKeeper != null, "No shop keeper find");
            m_shopKeeper = shopKeeper;
            ShopKeeperNPCData data = new ShopKeeperNPCData();
            data.cfgId = SHOP_KEEPER_NPC_ID;
            data.uid = GuidTools.GuidTo16String();
            m_shopKeeper.Init(data);
        }

        /// <summary>
        /// Recreates saved purchase and angry customers after a restart. The saved list is copied
        /// and cleared, each order still in config with a purchase or angry type is recreated at a
        /// random spot inside the move area, and it is re-added with its new uid. Entries of other
        /// types or missing orders are dropped, and the shortened list is saved back.
        /// </summary>
        private void RecoverSceneNPC()
        {
            if (m_npcInScene == null || m_npcInScene.Count == 0)
            {
                return;
            }
            List<SceneNPCInfo> npcList = new List<SceneNPCInfo>(m_npcInScene);
            m_npcInScene.Clear();
            foreach (var item in npcList)
            {
                if (Singleton<MetaDataManager>.instance.NPCOrder_Map.ContainsKey(item.orderId))
                {
                    NPCOrder orderCfg = Singleton<MetaDataManager>.instance.NPCOrder_Map[item.orderId];
                    if (orderCfg.Type == (int)ConstDefine.OrderType.SEQUENCE_PURCHASE ||
                        orderCfg.Type == (int)ConstDefine.OrderType.LOOP_PURCHASE ||
                        orderCfg.Type == (int)ConstDefine.OrderType.ANGRY_NPC)
                    {
                        NPCRecoverData recoverData = new NPCRecoverData();
                        recoverData.initPos = GetRandomNPCBornPos(true);
                        string npcGuid = CreatePurchaseNPC(orderCfg, recoverData);
                        if (!string.IsNullOrEmpty(npcGuid))
                        {
                            m_npcInScene.Add(new SceneNPCInfo(item.orderId, npcGuid));
                        }
                    }
                }
            }
            PPE.SetObject("NPCInScene", m_npcInScene, false);
            // Pushes the next purchase, chat and special checks 3 seconds away so recovered NPCs
            // can finish loading first.
            ResetNPCCheckTimer();
        }

        /// <summary>
        /// Single-NPC removal keeps every rotation in step: it releases the special slot, advances
        /// the angry state, counts a finished normal customer for chat triggers, closes only-chat
        /// and chat orders, then destroys the object and marks its config id as recently left.
        /// </summary>
        public void RemoveNPC(NPCBase npc, NPCRemoveReason reason)
        {
            ConfigToolGenerator.NPCOrder orderCfg = null;
            if (Singleton<MetaDataManager>.instance.NPCOrder_Map.ContainsKey(npc.orderId))
            {
                orderCfg = Singleton<MetaDataManager>.instance.NPCOrder_Map[npc.orderId];
            }

            if (reason == NPCRemoveReason.LeaveScene)
            {
                Messenger.Broadcast<NPCBase>("MN_NPC_LeaveScene", npc);
            }

            // The special rotation advances only when its own NPC leaves, so the next special
            // waits for the next entry's delay.
            if (npc.uid == m_curSpecialNPCGuid)
            {
                m_specialNPCInfo.lastLeaveTime = GameTimeUtil.GetUnixTime();
                MoveNextSpecialNPC();
                m_curSpecialNPCGuid = null;
                PPE.SetObject("SpecialNPCInfo", m_specialNPCInfo, false);
            }

            if (orderCfg != null && orderCfg.Type == (int)ConstDefine.OrderType.ANGRY_NPC)
            {
                // The angry round counter grows only when MoveNext returns true, while the angry
                // state is saved either way.
                if (m_angryInfo.MoveNext())
                {
                    m_npcBIData.CurAngryRound++;
                    PPE.SetObject("NPCBI", m_npcBIData, false);
                }
                PPE.SetObject("AngryInfo", m_angryInfo, false);
            }

            if (orderCfg != null && (orderCfg.Type == (int)ConstDefine.OrderType.SEQUENCE_PURCHASE || orderCfg.Type == (int)ConstDefine.OrderType.LOOP_PURCHASE || orderCfg.Type == (int)ConstDefine.OrderType.ANGRY_NPC))
            {
                // Chat triggers compare Param4 with this count, so chat orders open only after
                // enough purchase or angry customers have been served.
                m_chatNPCInfo.normalNPCCount++;
                PPE.SetObject("ChatNPCInfo", m_chatNPCInfo, false);
            }

            if (orderCfg != null && orderCfg.Type == (int)ConstDefine.OrderType.ONLY_CHAT_NPC)
            {
                if (m_onlyChatNPCInfo.finishedOnlyChatNPCOrderId.Contains(orderCfg.Id))
                {
                    ADebug.LogE("NPCModule", "Duplicate only chat npc");
                }
                else
                {
                    m_onlyChatNPCInfo.finishedOnlyChatNPCOrderId.Add(orderCfg.Id);
                }

                // A round ends once every cached only-chat order has finished. Reset clears the
                // finished list and InitOnlyChatNPCRoundInfo rebuilds the prerequisite times, so
                // the same orders become available again.
                if (m_onlyChatNPCInfo.finishedOnlyChatNPCOrderId.Count == m_allOnlyChatNPCCache.Count)
                {
                    //已经完成了一轮只聊天订单
                    m_onlyChatNPCInfo.Reset();
                    InitOnlyChatNPCRoundInfo();
                }
                m_onlyChatNPCInfo.lastOnlyChatNPCLeaveTime = GameTimeUtil.GetUnixTime();
                PPE.SetObject("OnlyChatNPCInfo", m_onlyChatNPCInfo, false);
            }

            // A prerequisite's time is long.MaxValue until its order's NPC first leaves; that
            // first removal stamps the current time and starts the Param3 delay for the orders
            // that depend on it. Later removals do not change it, because the stored time is then
            // no longer in the future.
            if (m_onlyChatNPCInfo.curRoundPreNPCOrderGenTime.ContainsKey(npc.orderId) && GameTimeUtil.GetUnixTime() < m_onlyChatNPCInfo.curRoundPreNPCOrderGenTime[npc.orderId])
            {
                m_onlyChatNPCInfo.curRoundPreNPCOrderGenTime[npc.orderId] = GameTimeUtil.GetUnixTime();
                PPE.SetObject("OnlyChatNPCInfo", m_onlyChatNPCInfo, false);
            }

            if (m_curChatNPC.Contains(npc.uid))
            {
                NPCDataBase data = npc.NpcData();
                // A chat order counts as finished only when the NPC actually carried one in its
                // data; the uid is removed from the current chat set either way.
                if (data != null && data.ChatOrder != null)
                {
                    if (!m_chatNPCInfo.finishedChatOrder.Contains(data.ChatOrder.Id))
                    {
                        m_chatNPCInfo.finishedChatOrder.Add(data.ChatOrder.Id);
                    }
                    m_chatNPCInfo.lastLeaveNPCTime = GameTimeUtil.GetUnixTime();
                    PPE.SetObject("ChatNPCInfo", m_chatNPCInfo, false);
                }
                m_curChatNPC.Remove(npc.uid);
            }

            GameObject.Destroy(npc.gameObject);

            // Marks this config id as recently left so HasSameNPCInScene blocks a respawn until
            // CheckLeaveNPC resets the record.
            m_leaveSceneNPCInfo.Set(new HashSet<int> { npc.cfgId });

            ResetNPCCheckTimer();
            // Sets the purchase timer to zero after the 3-second reset above, so the next purchase
            // check runs on the following frame.
            ImmediateCheckNextNormalNPC();
        }

        /// <summary>
        /// Batch removal with less bookkeeping than the single form: no special-slot release, no
        /// finished-normal count and no only-chat completion. Angry NPCs advance the angry state
        /// without a round increment, and chat completion is keyed by the NPC's own order id. All
        /// config ids are recorded as recently left together, and the next purchase check waits the
        /// full 3 seconds.
        /// </summary>
        public void RemoveNPC(List<NPCBase> npcs, NPCRemoveReason reason)
        {
            HashSet<int> npcIds = new HashSet<int>();
            foreach (var npc in npcs)
            {
                if (reason == NPCRemoveReason.LeaveScene)
                {
                    Messenger.Broadcast<NPCBase>("MN_NPC_LeaveScene", npc);
                }
                if (Singleton<MetaDataManager>.instance.NPCOrder_Map.ContainsKey(npc.orderId) && Singleton<MetaDataManager>.instance.NPCOrder_Map[npc.orderId].Type == (int)ConstDefine.OrderType.ANGRY_NPC)
                {
                    m_angryInfo.MoveNext();
                    PPE.SetObject("AngryInfo", m_angryInfo, false);
                }
                if (Singleton<MetaDataManager>.instance.NPCOrder_Map.ContainsKey(npc.orderId) && Singleton<MetaDataManager>.instance.NPCOrder_Map[npc.orderId].Type == (int)ConstDefine.OrderType.CHAT_NPC)
                {
                    if (!m_chatNPCInfo.finishedChatOrder.Contains(npc.orderId))
                    {
                        m_chatNPCInfo.finishedChatOrder.Add(npc.orderId);
                    }
                    m_chatNPCInfo.lastLeaveNPCTime = GameTimeUtil.GetUnixTime();
                    PPE.SetObject("ChatNPCInfo", m_chatNPCInfo, false);
                }

                if (m_onlyChatNPCInfo.curRoundPreNPCOrderGenTime.ContainsKey(npc.orderId) && GameTimeUtil.GetUnixTime() < m_onlyChatNPCInfo.curRoundPreNPCOrderGenTime[npc.orderId])
                {
                    m_onlyChatNPCInfo.curRoundPreNPCOrderGenTime[npc.orderId] = GameTimeUtil.GetUnixTime();
                    PPE.SetObject("OnlyChatNPCInfo", m_onlyChatNPCInfo, false);
                }

                // Removal from m_curChatNPC needs no Contains check because List.Remove returns
                // false for absent items.
                if (!npcIds.Contains(npc.cfgId))
                {
                    npcIds.Add(npc.cfgId);
                }

                m_curChatNPC.Remove(npc.uid);

                GameObject.Destroy(npc.gameObject);
            }
            m_leaveSceneNPCInfo.Set(npcIds);
            m_purchaseCheckTimer = NPC_CHECK_TIMER;
        }

        /// <summary>
        /// Drops the customer from the saved scene list as soon as it starts leaving, so a restart
        /// does not recreate it.
        /// </summary>
        public void OnNPCBeginLeaveScene(NPCBase npc)
        {
            foreach (var info in m_npcInScene)
            {
                if (npc.uid == info.uid)
                {
                    // The break must follow the Remove: changing the list while foreach continues
                    // would throw on the next step.
                    m_npcInScene.Remove(info);
                    PPE.SetObject("NPCInScene", m_npcInScene, false);
                    break;
                }
            }
        }
        #endregion

        #region NPC的活动

        /// <summary>
        /// NPCs already in the Pause state get no second Pause, so one Pop in ResumeAllNPC is
        /// enough to restore each one. NPCs whose uid is in ignoreNPC keep running, as the tutorial
        /// lock needs.
        /// </summary>
        public void PauseAllNPC(NPCPauseType pauseType, List<string> ignoreNPC = null)
        {
            foreach (var item in m_npc)
            {
                if (ignoreNPC != null && ignoreNPC.Contains(item.Key))
                {
                    continue;
                }
                if (item.Value.stateMachine == null)
                {
                    continue;
                }
                if (item.Value.stateMachine.currentState.name != "Pause")
                {
                    item.Value.stateMachine.Push("Pause", pauseType);
                }
            }
        }

        /// <summary>
        /// Pops only NPCs whose current state is Pause, whoever paused them; NPCs skipped by
        /// PauseAllNPC are untouched unless they were already paused.
        /// </summary>
        public void ResumeAllNPC()
        {
            foreach (var item in m_npc)
            {
                if (item.Value.stateMachine == null)
                {
                    continue;
                }

                if (item.Value.stateMachine.currentState.name == "Pause")
                {
                    item.Value.stateMachine.Pop();
                }
            }
        }
        #endregion

        #region 购物NPC

        /// <summary>
        /// 客人的离开位置
        /// </summary>
        /// <returns></returns>
        public Vector2 GetNPCLeavePos(Vector2 curPos)
        {
            // The exit point lies past the area's right edge at 1.2 times xMax, keeping the
            // current height. Example: xMax 5 and y -3 give (6, -3).
            return new Vector2(m_npcMoveArea.xMax * 1.2f, curPos.y);
        }

        /// <summary>
        /// Reads the saved purchase progress, then rebuilds both order queues from config in
        /// ascending id order. Saved ids that are no longer loop orders are removed from the used
        /// list, so the used count can again equal the queue size and CheckNextLoopOrderID can
        /// start a new round.
        /// </summary>
        private void InitPurchaseNPCInfo()
        {
            m_usedSequenceOrderIDs = PPE.GetIntList("UsedSequenceOrder");
            m_usedLoopOrderIDs = PPE.GetIntList("UsedLoopOrderList");
            m_bSequenceOrderFinish = PPE.GetBool("bSequenceOrderFinish", false);
            m_lastGenQueueCountTime = PPE.GetLong("LastGenQueueCountTime", 0);
            m_normalNPCQueueCount = PPE.GetInt("NormalNPCQueueCount", 0);
            m_lastInviteCustomTime = PPE.GetLong("LastInviteCustomTime", 0);
            // A missing or unreadable saved list is replaced by an empty one, so later code never
            // sees null.
            m_npcInScene = PPE.GetObject("NPCInScene", null) as List<SceneNPCInfo>;
            if (m_npcInScene == null)
            {
                m_npcInScene = new List<SceneNPCInfo>();
            }

            m_leaveSceneNPCInfo = new LeaveSceneNPCInfo();

            m_sequenceOrderQueue.Clear();
            m_loopOrderQueue.Clear();
            foreach (var item in Singleton<MetaDataManager>.instance.NPCOrder_Map)
            {
                if (item.Value.Type == (int)ConstDefine.OrderType.SEQUENCE_PURCHASE)
                {
                    m_sequenceOrderQueue.Add(item.Value.Id);
                }
                if (item.Value.Type == (int)ConstDefine.OrderType.LOOP_PURCHASE)
                {
                    m_loopOrderQueue.Add(item.Value.Id);
                }
            }

            m_sequenceOrderQueue.Sort();
            m_loopOrderQueue.Sort();
            if (m_bSequenceOrderFinish)
            {
                bool anyChange = false;
                for (int i = m_usedLoopOrderIDs.Count - 1; i >= 0; i--)
                {
                    if (!m_loopOrderQueue.Contains(m_usedLoopOrderIDs[i]))
                    {
                        anyChange = true;
                        m_usedLoopOrderIDs.RemoveAt(i);
                    }
                }

                if (anyChange)
                {
                    PPE.SetIntList("UsedLoopOrderList", m_usedLoopOrderIDs, false);
                }
            }
        }
        #endregion

        #region 愤怒NPC

        /// <summary>
        /// A saved angry state whose item or needed item id is no longer in Item_Map is reset, so
        /// stale config cannot target a removed item.
        /// </summary>
        private void InitAngryNPCInfo()
        {
            m_angryInfo = PPE.GetObject("AngryInfo", null) as AngryNPCInfo;
            if (m_angryInfo == null)
            {
                m_angryInfo = new AngryNPCInfo();
                PPE.SetObject("AngryInfo", m_angryInfo, false);
            }
            else
            {
                if (!Singleton<MetaDataManager>.instance.Item_Map.ContainsKey(m_angryInfo.itemId) || !Singleton<MetaDataManager>.instance.Item_Map.ContainsKey(m_angryInfo.needItemId))
                {
                    m_angryInfo.Reset(0);
                    PPE.SetObject("AngryInfo", m_angryInfo, false);
                }
            }
        }

        #endregion

        #region 聊天NPC

        /// <summary>
        /// Loads chat progress and builds two lookups: CHAT_NPC orders sorted by id for
        /// CheckChatNPC, and interactive-dialog pairs for CheckEEChat.
        /// </summary>
        private void InitChatNPCInfo()
        {
            m_chatNPCInfo = PPE.GetObject("ChatNPCInfo", null) as ChatNPCInfo;
            if (m_chatNPCInfo == null)
            {
                m_chatNPCInfo = new ChatNPCInfo();
            }

            m_chatCheckCache.Clear();
            foreach (var item in Singleton<MetaDataManager>.instance.NPCOrder_Map)
            {
                if (item.Value.Type == (int)ConstDefine.OrderType.CHAT_NPC && Singleton<MetaDataManager>.instance.NPCTrigger_Map.ContainsKey(item.Value.NPCTrigger))
                {
                    NPCTrigger trigger = Singleton<MetaDataManager>.instance.NPCTrigger_Map[item.Value.NPCTrigger];
                    m_chatCheckCache.Add(new KeyValuePair<int, NPCTrigger>(item.Key, trigger));
                }
            }
            // Ascending by order id; the subtraction is safe for ids of this size.
            m_chatCheckCache.Sort((KeyValuePair<int, NPCTrigger> p1, KeyValuePair<int, NPCTrigger> p2) =>
            {
                return p1.Key - p2.Key;
            });

            //缓存EE聊天，方便后续高频率查找
            m_eeChatCache.Clear();
            foreach (var item in Singleton<MetaDataManager>.instance.EEDialog_Map)
            {
                // Column k holds dialog ids for ChatWithNPC talking with NPC k, and a column equal
                // to ChatWithNPC is skipped so no NPC is paired with itself. Example: ChatWithNPC
                // 3 with ChatNPC5 [901, 902] stores key (3, 5) with [901, 902].
                if (item.Value.ChatWithNPC != 1 && item.Value.ChatNPC1.Count > 0)
                {
                    m_eeChatCache.Add(new EEChatPair(item.Value.ChatWithNPC, 1), item.Value.ChatNPC1);
                }
                if (item.Value.ChatWithNPC != 2 && item.Value.ChatNPC2.Count > 0)
                {
                    m_eeChatCache.Add(new EEChatPair(item.Value.ChatWithNPC, 2), item.Value.ChatNPC2);
                }
                if (item.Value.ChatWithNPC != 3 && item.Value.ChatNPC3.Count > 0)
                {
                    m_eeChatCache.Add(new EEChatPair(item.Value.ChatWithNPC, 3), item.Value.ChatNPC3);
                }
                if (item.Value.ChatWithNPC != 4 && item.Value.ChatNPC4.Count > 0)
                {
                    m_eeChatCache.Add(new EEChatPair(item.Value.ChatWithNPC, 4), item.Value.ChatNPC4);
                }
                if (item.Value.ChatWithNPC != 5 && item.Value.ChatNPC5.Count > 0)
                {
                    m_eeChatCache.Add(new EEChatPair(item.Value.ChatWithNPC, 5), item.Value.ChatNPC5);
                }
                if (item.Value.ChatWithNPC != 6 && item.Value.ChatNPC6.Count > 0)
                {
                    m_eeChatCache.Add(new EEChatPair(item.Value.ChatWithNPC, 6), item.Value.ChatNPC6);
                }
                if (item.Value.ChatWithNPC != 7 && item.Value.ChatNPC7.Count > 0)
                {
                    m_eeChatCache.Add(new EEChatPair(item.Value.ChatWithNPC, 7), item.Value.ChatNPC7);
                }
                if (item.Value.ChatWithNPC != 8 && item.Value.ChatNPC8.Count > 0)
                {
                    m_eeChatCache.Add(new EEChatPair(item.Value.ChatWithNPC, 8), item.Value.ChatNPC8);
                }
                if (item.Value.ChatWithNPC != 9 && item.Value.ChatNPC9.Count > 0)
                {
                    m_eeChatCache.Add(new EEChatPair(item.Value.ChatWithNPC, 9), item.Value.ChatNPC9);
                }
                if (item.Value.ChatWithNPC != 10 && item.Value.ChatNPC10.Count > 0)
                {
                    m_eeChatCache.Add(new EEChatPair(item.Value.ChatWithNPC, 10), item.Value.ChatNPC10);
                }
                if (item.Value.ChatWithNPC != 11 && item.Value.ChatNPC11.Count > 0)
                {
                    m_eeChatCache.Add(new EEChatPair(item.Value.ChatWithNPC, 11), item.Value.ChatNPC11);
                }
                if (item.Value.ChatWithNPC != 12 && item.Value.ChatNPC12.Count > 0)
                {
                    m_eeChatCache.Add(new EEChatPair(item.Value.ChatWithNPC, 12), item.Value.ChatNPC12);
                }
                if (item.Value.ChatWithNPC != 13 && item.Value.ChatNPC13.Count > 0)
                {
                    m_eeChatCache.Add(new EEChatPair(item.Value.ChatWithNPC, 13), item.Value.ChatNPC13);
                }
                if (item.Value.ChatWithNPC != 14 && item.Value.ChatNPC14.Count > 0)
                {
                    m_eeChatCache.Add(new EEChatPair(item.Value.ChatWithNPC, 14), item.Value.ChatNPC14);
                }
            }
        }

        /// <summary>
        /// The state is saved right after the round info is rebuilt, so the stored prerequisite
        /// times match the current config.
        /// </summary>
        private void InitOnlyChatNPCInfo()
        {
            m_onlyChatNPCInfo = PPE.GetObject("OnlyChatNPCInfo", null) as OnlyChatNPCInfo;
            if (m_onlyChatNPCInfo == null)
            {
                m_onlyChatNPCInfo = new OnlyChatNPCInfo();
            }
            InitOnlyChatNPCRoundInfo();
            PPE.SetObject("OnlyChatNPCInfo", m_onlyChatNPCInfo, false);
        }

        /// <summary>
        /// 重新整理只聊天NPC的订单缓存和本轮依赖订单的完成时间
        /// </summary>
        private void InitOnlyChatNPCRoundInfo()
        {
            // A fresh dictionary is built so prerequisites no longer named by any trigger are
            // dropped. Known completion times are kept and new ones start at long.MaxValue,
            // meaning "not yet done". Example: Param3 [100007, 600] blocks its order until order
            // 100007's NPC leaves at time T, and allows it from T + 600.
            Dictionary<int, long> preOrderGenTime = new Dictionary<int, long>();
            m_allOnlyChatNPCCache.Clear();
            foreach (var item in Singleton<MetaDataManager>.instance.NPCOrder_Map)
            {
                if (item.Value.Type == (int)ConstDefine.OrderType.ONLY_CHAT_NPC && Singleton<MetaDataManager>.instance.NPCTrigger_Map.ContainsKey(item.Value.NPCTrigger))
                {
                    NPCTrigger trigger = Singleton<MetaDataManager>.instance.NPCTrigger_Map[item.Value.NPCTrigger];
                    // Param3 must hold both the prerequisite order id and the delay, and an id of
                    // 0 or less means there is no prerequisite.
                    if (trigger.Param3.Count >= 2 && trigger.Param3[0] > 0)
                    {
                        int preOrderId = trigger.Param3[0];
                        if (!preOrderGenTime.ContainsKey(preOrderId))
                        {
                            if (m_onlyChatNPCInfo.curRoundPreNPCOrderGenTime.ContainsKey(preOrderId))
                            {
                                preOrderGenTime.Add(preOrderId, m_onlyChatNPCInfo.curRoundPreNPCOrderGenTime[preOrderId]);
                            }
                            else
                            {
                                preOrderGenTime.Add(preOrderId, long.MaxValue);
                            }
                        }
                    }
                    m_allOnlyChatNPCCache.Add(new KeyValuePair<int, NPCTrigger>(item.Key, trigger));
                }
            }
            m_allOnlyChatNPCCache.Sort((KeyValuePair<int, NPCTrigger> p1, KeyValuePair<int, NPCTrigger> p2) =>
            {
                return p1.Key - p2.Key;
            });
            m_onlyChatNPCInfo.curRoundPreNPCOrderGenTime = preOrderGenTime;
        }

        /// <summary>
        /// Shared spawn path. An unknown config id logs and returns without invoking the callback.
        /// Otherwise the prefab loads asynchronously; on success a T component is attached, its
        /// UIRoot child's UINPC is linked, Init receives the data, and the callback and
        /// MN_NPCCreated broadcast follow. On failure the callback gets null.
        /// </summary>
        private void CreateNPC<T>(NPCDataBase data, OnNPCCreate<T> cb) where T : NPCBase
        {
            if (!Singleton<MetaDataManager>.instance.NPCConfig_Map.ContainsKey(data.cfgId))
            {
                ADebug.LogE("NPCModule", "No npc config [{0}]", data.cfgId);
                return;
            }
            ConfigToolGenerator.NPCConfig cfg = Singleton<MetaDataManager>.instance.NPCConfig_Map[data.cfgId];

            // The data is registered before the async load so HasSameNPCInScene sees it during
            // loading. It is removed once the NPC is created or its load has failed.
            if (!m_creatingNPC.ContainsKey(data.uid))
            {
                m_creatingNPC.Add(data.uid, data);
            }

            // Delays the next purchase, chat and special checks 3 seconds, giving the load time to
            // finish before more spawns are considered.
            ResetNPCCheckTimer();

            AssetLoaderUtil.LoadAssetAsync<GameObject>(cfg.Path, (asset, succ, path) =>
            {
                if (!succ)
                {
                    m_creatingNPC.Remove(data.uid);
                    cb?.Invoke(null);
                    return;
                }

                GameObject source = GameObject.Instantiate(asset);
                // Parented under the NPC root taken from the scene references in Init.
                source.transform.parent = m_npcRoot;
                T npc = source.AddComponent<T>();
                // The prefab must have a child named "UIRoot" with a UINPC component, because the
                // component is read directly.
                npc.UIRoot = source.transform.Find("UIRoot").GetComponent<UINPC>();
                npc.Init(data);
                cb?.Invoke(npc);

                Messenger.Broadcast<NPCBase>("MN_NPCCreated", npc);
                if (m_creatingNPC.ContainsKey(data.uid))
                {
                    m_creatingNPC.Remove(data.uid);
                }
            });
        }
        #endregion

        #region 特殊NPC



        /// <summary>
        /// Restarts the three spawn-check timers at 3 seconds; the interactive-chat timers are
        /// separate and not touched.
        /// </summary>
        private void ResetNPCCheckTimer()
        {
            m_checkChatNPCTimer = NPC_CHECK_TIMER;
            m_purchaseCheckTimer = NPC_CHECK_TIMER;
            m_specialTimer = NPC_CHECK_TIMER;
        }
        #endregion

        #region 帧更新
        /// <summary>
        /// Until the normal-NPC system is unlocked, only the first-order item check runs, and even
        /// the frame that detects the unlock returns early. After that the checks run in a fixed
        /// order: queue growth before CheckNormalNPC so a new customer is usable the same frame,
        /// and CheckLeaveNPC before the spawn checks so an expired departure record no longer
        /// blocks them.
        /// </summary>
        public override void OnUpdate(float deltaTime)
        {
            //NPC系统解锁逻辑
            if (!m_bNPCModuleUnlock)
            {
                if (!Game.Instance.GetModule<SystemUnlockModule>().IsSystemUnlock(SystemType.NORMAL_NPC))
                {
                    CheckFirstOrderItemUnlock();
                }
                else
                {
                    m_bNPCModuleUnlock = true;
                }
                return;
            }

            if (IsNPCCheckingLogicPause())
            {
                return;
            }

            UpdateNormalNPCCount(deltaTime);

            CheckLeaveNPC(deltaTime);

            CheckNormalNPC(deltaTime);

            CheckChatNPC(deltaTime);

            CheckEEChat(deltaTime);

            CheckSpecialNPC(deltaTime);
        }

        /// <summary>
        /// Unlocks the normal-NPC system as soon as any item the first order's NPC could buy passes
        /// IsItemBuy.
        /// </summary>
        private void CheckFirstOrderItemUnlock()
        {
            if (m_firstOrderNeedItemId.Count == 0)
            {
                ConfigToolGenerator.NPCOrder cfg = Singleton<MetaDataManager>.instance.NPCOrder_Map[FIRST_ORDER_ID];
                if (!Singleton<MetaDataManager>.instance.NPCConfig_Map.ContainsKey(cfg.NPC))
                {
                    return;
                }
                ConfigToolGenerator.NPCConfig npcCfg = Singleton<MetaDataManager>.instance.NPCConfig_Map[cfg.NPC];
                if (npcCfg.BuyList1.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList1[0]);
                }
                if (npcCfg.BuyList2.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList2[0]);
                }
                if (npcCfg.BuyList3.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList3[0]);
                }
                if (npcCfg.BuyList4.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList4[0]);
                }
                if (npcCfg.BuyList5.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList5[0]);
                }
                if (npcCfg.BuyList6.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList6[0]);
                }
                if (npcCfg.BuyList7.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList7[0]);
                }
                if (npcCfg.BuyList8.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList8[0]);
                }
                if (npcCfg.BuyList9.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList9[0]);
                }
                if (npcCfg.BuyList10.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList10[0]);
                }
                if (npcCfg.BuyList11.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList11[0]);
                }
                if (npcCfg.BuyList12.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList12[0]);
                }
                if (npcCfg.BuyList13.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList13[0]);
                }
                if (npcCfg.BuyList14.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList14[0]);
                }
                if (npcCfg.BuyList15.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList15[0]);
                }
                if (npcCfg.BuyList16.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList16[0]);
                }
                if (npcCfg.BuyList17.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList17[0]);
                }
                if (npcCfg.BuyList18.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList18[0]);
                }
                if (npcCfg.BuyList19.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList19[0]);
                }
                if (npcCfg.BuyList20.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList20[0]);
                }
                if (npcCfg.BuyList21.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList21[0]);
                }
                if (npcCfg.BuyList22.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList22[0]);
                }
                if (npcCfg.BuyList23.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList23[0]);
                }
                if (npcCfg.BuyList24.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList24[0]);
                }
                if (npcCfg.BuyList25.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList25[0]);
                }
                if (npcCfg.BuyList26.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList26[0]);
                }
                if (npcCfg.BuyList27.Count > 0)
                {
                    m_firstOrderNeedItemId.Add(npcCfg.BuyList27[0]);
                }
            }
            MerchandiseModule mModule = Game.Instance.GetModule<MerchandiseModule>();
            for (int i = 0; i < m_firstOrderNeedItemId.Count; ++i)
            {
                if (mModule.IsItemBuy(m_firstOrderNeedItemId[i]))
                {
                    Game.Instance.GetModule<SystemUnlockModule>().UnlockSystem(SystemType.NORMAL_NPC);
                    return;
                }
            }
        }

        /// <summary>
        /// Adds one customer per full CustomerCD seconds since the last growth, capped at
        /// CusWaitMax. Example: CD 60, last growth 1000, now 1150 gives 150 / 60 = 2. The
        /// last-growth time becomes now, so the leftover 30 seconds are not carried over. The first
        /// growth ever adds exactly 1.
        /// </summary>
        private void UpdateNormalNPCCount(float deltaTime)
        {
            if (NeedTutorialStopAutoQueue())
            {
                return;
            }

            // Once the queue is full, the last-growth time stops moving, so time spent full is
            // added in one step after the queue drops.
            int maxCount = OConstTable.GetConst("CusWaitMax", 0);
            if (m_normalNPCQueueCount >= maxCount)
            {
                return;
            }
            int needTime = OConstTable.GetConst("CustomerCD", 0);
            if (GameTimeUtil.GetUnixTime() - m_lastGenQueueCountTime < needTime)
            {
                return;
            }

            long finishCount = (GameTimeUtil.GetUnixTime() - m_lastGenQueueCountTime) / needTime;
            if (m_lastGenQueueCountTime == 0)
            {
                finishCount = 1;
            }
            if (finishCount + m_normalNPCQueueCount >= maxCount)
            {
                m_normalNPCQueueCount = maxCount;
            }
            else
            {
                m_normalNPCQueueCount += (int)finishCount;
            }
            m_lastGenQueueCountTime = GameTimeUtil.GetUnixTime();
            PPE.SetLong("LastGenQueueCountTime", m_lastGenQueueCountTime, false);
            PPE.SetInt("NormalNPCQueueCount", m_normalNPCQueueCount, false);

            // The queue has just risen to exactly one, so the purchase check runs on the next
            // frame instead of waiting out its timer.
            if (m_normalNPCQueueCount == 1)
            {
                ImmediateCheckNextNormalNPC();
            }
        }

        private void ImmediateCheckNextNormalNPC()
        {
            m_purchaseCheckTimer = 0;
        }
        
        /// <summary>
        /// Every 3 seconds, unless a timer reset brings it forward, this counts purchase, angry and
        /// only-chat NPCs against the CusInMax cap (or the tutorial cap) and then spawns at most
        /// one only-chat NPC plus at most one queued customer. An angry NPC is tried before
        /// sequence orders, and sequence orders before loop orders.
        /// </summary>
        private void CheckNormalNPC(float deltaTime)
        {
            m_purchaseCheckTimer -= deltaTime;
            if (m_purchaseCheckTimer > 0)
            {
                return;
            }

            MerchandiseModule mModule = Game.Instance.GetModule<MerchandiseModule>();
            // Reset before any early return, so a failed or capped check still waits the full
            // period.
            m_purchaseCheckTimer = NPC_CHECK_TIMER; //最少间隔

            int normalCount = 0;
            int angryCount = 0;
            int onlyChatNPCCount = 0;
            foreach (var item in m_npc)
            {
                // NPCs whose order is not in config, such as the shop keeper, are not counted
                // against the cap.
                if (Singleton<MetaDataManager>.instance.NPCOrder_Map.ContainsKey(item.Value.NpcData().orderCfgId))
                {
                    NPCOrder orderCfg = Singleton<MetaDataManager>.instance.NPCOrder_Map[item.Value.NpcData().orderCfgId];
                    if (orderCfg.Type == (int)ConstDefine.OrderType.SEQUENCE_PURCHASE || orderCfg.Type == (int)ConstDefine.OrderType.LOOP_PURCHASE)
                    {
                        normalCount++;
                    }
                    if (orderCfg.Type == (int)ConstDefine.OrderType.ANGRY_NPC)
                    {
                        angryCount++;
                    }
                    if (orderCfg.Type == (int)ConstDefine.OrderType.ONLY_CHAT_NPC)
                    {
                        onlyChatNPCCount++;
                    }
                }
            }

            int maxCount = OConstTable.GetConst("CusInMax", 0);
            int needTutorialControlMaxCount;
            //新手相关要连续教学，中间不能打断，只能控制NPC出现数量
            if (NeedTutorialControlNPCCount(out needTutorialControlMaxCount))
            {
                maxCount = needTutorialControlMaxCount;
            }
            if (angryCount + normalCount + onlyChatNPCCount >= maxCount)
            {
                return;
            }

            // Only-chat NPCs are considered only when none is present, and they do not consume the
            // waiting queue.
            if (onlyChatNPCCount == 0)
            {
                //没有只聊天NPC在场景中,所有会去检查是不是需要添加新的只聊天NPC到场景中
                for (int i = 0; i < m_allOnlyChatNPCCache.Count; i++)
                {
                    KeyValuePair<int, NPCTrigger> pair = m_allOnlyChatNPCCache[i];
                    //是否完整最近完成了
                    if (m_onlyChatNPCInfo.finishedOnlyChatNPCOrderId.Contains(pair.Key))
                    {
                        continue;
                    }

                    if (pair.Value.Param1.Count > 0 && pair.Value.Param1[0] > 0 && !mModule.IsItemUnlock(pair.Value.Param1[0]))
                    {
                        //解锁物品没有一直,这个订单还不能产生
                        continue;
                    }

                    if (pair.Value.Param2.Count > 0 && pair.Value.Param2[0] > 0 && mModule.GetItemBuyTimes(pair.Value.Param2[0]) < pair.Value.Param2[1])
                    {
                        //购买次数不够
                        continue;
                    }

                    // Param3[1] is the delay in seconds after the prerequisite's completion time,
                    // which stays long.MaxValue until that prerequisite has finished.
                    if (pair.Value.Param3.Count > 0 && pair.Value.Param3[0] > 0 && GameTimeUtil.GetUnixTime() - m_onlyChatNPCInfo.curRoundPreNPCOrderGenTime[pair.Value.Param3[0]] < pair.Value.Param3[1])
                    {
                        //依赖订单上次完成时间没有满足
                        continue;
                    }

                    if (pair.Value.Param4.Count > 0 && pair.Value.Param4[0] > 0 && GameTimeUtil.GetUnixTime() - m_onlyChatNPCInfo.lastOnlyChatNPCLeaveTime < pair.Value.Param4[0])
                    {
                        //全局CD没有满足
                        continue;
                    }

                    NPCOrder npcOrder = Singleton<MetaDataManager>.instance.NPCOrder_Map[pair.Key];

                    if (HasSameNPCInScene(npcOrder.NPC))
                    {
                        continue;
                    }
                    // The break allows at most one only-chat spawn per check, and the lowest
                    // eligible order id wins.
                    CreateOnlyChatNPC(npcOrder);
                    break;
                }
            }

            // The angry, sequence and loop spawns below each take one customer from the queue.
            if (m_normalNPCQueueCount <= 0)
            {
                return;
            }
            // Three cases with no angry NPC present. No unlocked-but-unbought item resets the
            // angry state to -1. A new item id different from both stored ids retargets it. The
            // stored item id, once nextTime has passed, spawns the angry NPC unless its character
            // is present. Each change zeroes the angry round counter.
            if (angryCount == 0)
            {
                int itemId = mModule.GetUnlockNotBuyItem();
                if(itemId == -1 && itemId != m_angryInfo.needItemId)
                {
                    m_angryInfo.Reset(-1);
                    m_npcBIData.CurAngryRound = 0;
                    PPE.SetObject("AngryInfo", m_angryInfo, false);
                    PPE.SetObject("NPCBI", m_npcBIData, false);
                } else if (itemId != -1 && itemId != m_angryInfo.itemId && itemId != m_angryInfo.needItemId)
                {
                    m_angryInfo.SetItemID(itemId);
                    m_npcBIData.CurAngryRound = 0;
                    PPE.SetObject("AngryInfo", m_angryInfo, false);
                    PPE.SetObject("NPCBI", m_npcBIData, false);
                } else if (itemId > 0 && itemId == m_angryInfo.itemId)
                {
                    if (m_angryInfo.nextTime <= GameTimeUtil.GetUnixTime())
                    {
                        NPCOrder cfg = Singleton<MetaDataManager>.instance.NPCOrder_Map[m_angryInfo.orderId];
                        if (!HasSameNPCInScene(cfg.NPC))
                        {
                            string guid = CreatePurchaseNPC(cfg);
                            if (!string.IsNullOrEmpty(guid))
                            {
                                AfterNormalNPCCreate(cfg, guid);
                                // A successful angry spawn ends this check, so no sequence or loop
                                // customer is added in the same tick.
                                return;
                            }
                        }
                    }
                }
            }

            int nextOrder = CheckNextSequenceOrderID();
            if (nextOrder == -1)
            {
                nextOrder = CheckNextLoopOrderID();
            }

            if (nextOrder > 0)
            {
                NPCOrder cfg = Singleton<MetaDataManager>.instance.NPCOrder_Map[nextOrder];
                string guid = CreatePurchaseNPC(cfg);
                if (!string.IsNullOrEmpty(guid))
                {
                    // Usage is recorded only after creation succeeded, so an order that could not
                    // be created is tried again next time.
                    if (cfg.Type == (int)ConstDefine.OrderType.SEQUENCE_PURCHASE && !m_usedSequenceOrderIDs.Contains(cfg.Id))
                    {
                        m_usedSequenceOrderIDs.Add(cfg.Id);
                        PPE.SetIntList("UsedSequenceOrder", m_usedSequenceOrderIDs);
                    }
                    else if (cfg.Type == (int)ConstDefine.OrderType.LOOP_PURCHASE && !m_usedLoopOrderIDs.Contains(cfg.Id))
                    {
                        m_usedLoopOrderIDs.Add(cfg.Id);
                        PPE.SetIntList("UsedLoopOrderList", m_usedLoopOrderIDs);
                    }
                    AfterNormalNPCCreate(cfg, guid);
                }
            }
        }

        /// <summary>
        /// Takes one customer from the queue and records the new NPC in the saved scene list for
        /// RecoverSceneNPC.
        /// </summary>
        private void AfterNormalNPCCreate(NPCOrder orderCfg, string guid)
        {
            m_normalNPCQueueCount--;
            m_npcInScene.Add(new SceneNPCInfo(orderCfg.Id, guid));
            PPE.SetObject("NPCInScene", m_npcInScene, false);
            PPE.SetInt("NormalNPCQueueCount", m_normalNPCQueueCount, false);
        }

        /// <summary>
        /// Adds to the waiting queue with no cap, unlike UpdateNormalNPCCount; a negative count
        /// lowers it.
        /// </summary>
        public void AddNormalNPCQueueCount(int count)
        {
            m_normalNPCQueueCount += count;
            PPE.SetInt("NormalNPCQueueCount", m_normalNPCQueueCount, false);
        }

        private void CheckLeaveNPC(float deltaTime)
        {
            // The record is cleared once its expiry time runs out, and only if it holds any ids.
            m_leaveSceneNPCInfo.invalidTime -= deltaTime;
            if (m_leaveSceneNPCInfo.invalidTime < 0 && m_leaveSceneNPCInfo.npcIDs.Count > 0)
            {
                m_leaveSceneNPCInfo.Reset();
            }
        }

        /// <summary>
        /// 检查聊天NPC，会直接决定到底是创建单个聊天NPC，还能预约聊天NPC
        /// </summary>
        /// <param name="deltaTime"></param>
        private void CheckChatNPC(float deltaTime)
        {
            // Runs every 3 seconds. A waiting client-initiative order is attached first; if a chat
            // is active or still waiting, nothing else happens. Otherwise the first unfinished
            // order whose conditions all hold is chosen.
            m_checkChatNPCTimer -= deltaTime;
            if (m_checkChatNPCTimer > 0)
            {
                return;
            }
            m_checkChatNPCTimer = NPC_CHECK_TIMER;

            // Attaching the waiting order here lets a purchase NPC that arrived since the last
            // check take it before the rest of the check runs.
            FindNextChatNPC();

            // Only one chat order can be active or waiting at a time.
            if (m_curChatNPC.Count > 0 || m_curWaitChatOrder != null)
            {
                return;
            }

            MerchandiseModule mModule = Game.Instance.GetModule<MerchandiseModule>();

            int targetOrderID = 0;
            NPCTrigger targetTrigger = null;

            for (int i = 0; i < m_chatCheckCache.Count; i++)
            {
                KeyValuePair<int, NPCTrigger> pair = m_chatCheckCache[i];
                if (m_chatNPCInfo.finishedChatOrder.Contains(pair.Key))
                {
                    continue;
                }

                // Orders whose type is neither client- nor NPC-initiative are skipped, and the
                // search moves on to the next id.
                if (pair.Value.Param5.Count > 0 && pair.Value.Param5[0] != (int)ConstDefine.NPCChatOrderType.CLIENT_INITIATIVE && pair.Value.Param5[0] != (int)ConstDefine.NPCChatOrderType.NPC_INITIATIVE)
                {
                    continue;
                }

                // A missing item purchase, buy count, leave cooldown or normal-NPC count ends the
                // whole check instead of skipping the order, so orders unlock strictly in id
                // order. Example: if order 1 waits on a cooldown, order 2 is not considered even
                // if it is ready.
                if (pair.Value.Param1.Count > 0 && !mModule.IsItemBuy(pair.Value.Param1[0]))
                {
                    return;
                }
                if (pair.Value.Param2.Count >= 2 && pair.Value.Param2[1] > mModule.GetItemBuyTimes(pair.Value.Param2[0]))
                {
                    return;
                }
                if (pair.Value.Param3.Count > 0 && GameTimeUtil.GetUnixTime() < m_chatNPCInfo.lastLeaveNPCTime + pair.Value.Param3[0])
                {
                    return;
                }
                if (pair.Value.Param4.Count > 0 && m_chatNPCInfo.normalNPCCount < pair.Value.Param4[0])
                {
                    return;
                }

                ConfigToolGenerator.NPCOrder cfg = Singleton<MetaDataManager>.instance.NPCOrder_Map[pair.Key];
                // An NPC-initiative order also waits while either of its characters is present,
                // loading or recently gone.
                if (pair.Value.Param5[0] == (int)ConstDefine.NPCChatOrderType.NPC_INITIATIVE)
                {
                    if (HasSameNPCInScene(cfg.NPC) || HasSameNPCInScene(cfg.NPCChat))
                    {
                        return;
                    }
                }
                targetOrderID = pair.Key;
                targetTrigger = pair.Value;
                break;
            }

            if (targetOrderID == 0)
            {
                return;
            }

            ConfigToolGenerator.NPCOrder orderCfg = Singleton<MetaDataManager>.instance.NPCOrder_Map[targetOrderID];
            // A client-initiative order is parked for an existing purchase NPC of the same
            // character, while an NPC-initiative order creates its own NPCs at once. The shop
            // keeper's uid is removed so m_curChatNPC holds only customers.
            if (targetTrigger.Param5[0] == (int)ConstDefine.NPCChatOrderType.CLIENT_INITIATIVE)
            {
                m_curWaitChatOrder = orderCfg;
            }
            else if (targetTrigger.Param5[0] == (int)ConstDefine.NPCChatOrderType.NPC_INITIATIVE)
            {
                m_curChatNPC = CreateChatNPC(orderCfg);
                m_curChatNPC.Remove(ShopKeeper.uid);
            }
        }

        /// <summary>
        /// Gives the waiting order to the first purchase NPC, in m_npc order, that is not leaving
        /// and has the order's config id. Its patrol time becomes unlimited so it stays in the shop
        /// for the chat. At most one NPC is attached per call.
        /// </summary>
        private void FindNextChatNPC()
        {
            if (m_curWaitChatOrder == null)
            {
                return;
            }

            foreach (var item in m_npc)
            {
                if (!(item.Value is PurchaseNPC) || item.Value.IsLeavingScene() || m_curWaitChatOrder.NPC != item.Value.cfgId)
                {
                    continue;
                }
                NPCDataBase data = item.Value.NpcData();
                if (data == null)
                {
                    continue;
                }
                item.Value.SetInfinitePatrolTime();
                data.ChatOrder = m_curWaitChatOrder;
                m_curChatNPC.Add(item.Value.uid);
                m_curWaitChatOrder = null;
                return;
            }
        }

        /// <summary>
        /// The 120-second cooldown is counted down first, and the 5-second timer runs only after it
        /// ends. When neither previous partner is still in the EEChat state, it looks for two
        /// customers, one per config id and fully inside the shop, whose config ids have dialog,
        /// and starts one chat between them.
        /// </summary>
        private void CheckEEChat(float deltaTime)
        {
            m_eeChatCD -= deltaTime;
            if (m_eeChatCD > 0)
            {
                return;
            }

            m_eeChatTimer -= deltaTime;
            if (m_eeChatTimer > 0)
            {
                return;
            }
            m_eeChatTimer = EE_CHAT_CHECK_TIMER;

            for (int i = 0; i < m_lastEEChatNPC.Count; i++)
            {
                // Unity's == null is true for destroyed objects; if either previous partner was
                // destroyed, the record is forgotten and the checks go on.
                if (m_lastEEChatNPC[i] == null)
                {
                    m_lastEEChatNPC.Clear();
                    m_lastEEChatId = 0;
                    break;
                }

                if (m_lastEEChatNPC[i].stateMachine.currentState.name == "EEChat")
                {
                    //已经有进行中的互动聊天
                    return;
                }
            }

            // Only purchase, angry and rich-man customers take part; the shop keeper and other
            // types are left out.
            List<NPCBase> needEEChatNPC = new List<NPCBase>();
            HashSet<int> npcCfgId = new HashSet<int>();

            //只提取跟商店里面的NPC互动，不与店员互动
            foreach (var item in m_npc)
            {
                if (Singleton<MetaDataManager>.instance.NPCOrder_Map.ContainsKey(item.Value.orderId))
                {
                    NPCOrder orderCfg = Singleton<MetaDataManager>.instance.NPCOrder_Map[item.Value.orderId];
                    if (orderCfg.Type == (int)ConstDefine.OrderType.SEQUENCE_PURCHASE || orderCfg.Type == (int)ConstDefine.OrderType.LOOP_PURCHASE || orderCfg.Type == (int)ConstDefine.OrderType.ANGRY_NPC || orderCfg.Type == (int)ConstDefine.OrderType.RICH_MAN)
                    {
                        if (!npcCfgId.Contains(item.Value.cfgId) && item.Value.IsNPCModelTotallyInShop() && item.Value.CanEEChatWithOther())
                        {
                            needEEChatNPC.Add(item.Value);
                            npcCfgId.Add(item.Value.cfgId);
                        }
                    }
                }
            }

            if (needEEChatNPC.Count <= 1)
            {
                return;
            }

            EEChatPair pair = new EEChatPair();
            EEChatPair lastPair = null;
            if (m_lastEEChatNPC.Count == 2)
            {
                lastPair = new EEChatPair(m_lastEEChatNPC[0].cfgId, m_lastEEChatNPC[1].cfgId);
            }
            // Both the first speaker and the partner search start at random positions so the same
            // pair is not always tried first. Each pass tries every other NPC as partner, then
            // moves the speaker on by one, wrapping at the end.
            int startIndex = UnityEngine.Random.Range(0, needEEChatNPC.Count);
            int searchStartIndex = UnityEngine.Random.Range(0, needEEChatNPC.Count);
            for (int i = 0; i < needEEChatNPC.Count; i++)
            {
                for (int k = 0, j = searchStartIndex; k < needEEChatNPC.Count; ++k, j = (j + 1) % needEEChatNPC.Count)
                {
                    if (startIndex == j)
                    {
                        continue;
                    }
                    pair.Set(needEEChatNPC[startIndex].cfgId, needEEChatNPC[j].cfgId);
                    int chatWith = 0;
                    // The cache is tried in both directions; chatWith records which order matched
                    // and decides below which NPC leads.
                    if (m_eeChatCache.ContainsKey(pair))
                    {
                        chatWith = 1;
                    }
                    else if (m_eeChatCache.ContainsKey(pair.SwapID()))
                    {
                        chatWith = -1;
                    }

                    if (chatWith != 0)
                    {
                        List<int> chatIDs;
                        // For the same two NPCs as last time, the last dialog id is removed from a
                        // copy of the list, so the cache is unchanged. If no other id remains, the
                        // pair is skipped.
                        if (lastPair != null && lastPair.IsNPCSame(pair))
                        {
                            chatIDs = new List<int>(m_eeChatCache[pair]);
                            chatIDs.Remove(m_lastEEChatId);
                            if (chatIDs.Count == 0)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            chatIDs = m_eeChatCache[pair];
                        }

                        int id = chatIDs[UnityEngine.Random.Range(0, chatIDs.Count)];
                        // With chatWith 1 the partner j leads; otherwise the start NPC leads. The
                        // leader is passed first to BeginEEChat and gets the finish callback.
                        if (chatWith == 1)
                        {
                            BeginEEChat(needEEChatNPC[j], needEEChatNPC[startIndex], id);
                        }
                        else
                        {
                            BeginEEChat(needEEChatNPC[startIndex], needEEChatNPC[j], id);
                        }
                        // The cooldown starts when the chat starts, not when it ends.
                        m_eeChatCD = EE_CHAT_CD;
                        return;
                    }
                }
                startIndex = (startIndex + 1) % needEEChatNPC.Count;
            }
        }

        /// <summary>
        /// Every 3 seconds, while no special NPC is present and the rotation's unlock item is
        /// bought, the countdown drops by 3. At zero or below the current entry is spawned.
        /// Example: a delay of 10 gives 7, 4, 1, -2, so it spawns on the fourth check, about 12
        /// seconds in.
        /// </summary>
        private void CheckSpecialNPC(float deltaTime)
        {
            m_specialTimer -= deltaTime;
            if (m_specialTimer > 0)
            {
                return;
            }
            m_specialTimer = NPC_CHECK_TIMER;

            Debug.LogWarning(m_specialNPCInfo);

            if (!string.IsNullOrEmpty(m_curSpecialNPCGuid))
            {
                // A uid that is not registered, or whose object is gone, is discarded and the
                // rotation continues this check.
                if (!m_npc.ContainsKey(m_curSpecialNPCGuid) || m_npc[m_curSpecialNPCGuid] == null)
                {
                    m_npc.Remove(m_curSpecialNPCGuid);
                    m_curSpecialNPCGuid = null;
                    ADebug.LogE("NPC", "Invalid current special npc guid");
                }
                else
                {
                    return;
                }
            }

            if (!Game.Instance.GetModule<MerchandiseModule>().IsItemBuy(m_specialNPCInfo.unlockItemId))
            {
                return;
            }
            m_specialNPCInfo.nextGenCountdown -= NPC_CHECK_TIMER;
            if (m_specialNPCInfo.nextGenCountdown <= 0)
            {
                int orderId = m_specialNPCCache[m_specialNPCInfo.curIndex].Key;
                NPCOrder orderCfg = Singleton<MetaDataManager>.instance.NPCOrder_Map[orderId];
                // When the special NPC's character is already present, the countdown stays at or
                // below zero and the spawn is retried on the next check.
                if (HasSameNPCInScene(orderCfg.NPC))
                {
                    PPE.SetObject("SpecialNPCInfo", m_specialNPCInfo, false);
                    return;
                }

                m_curSpecialNPCGuid = CreateSpecialNPC(orderCfg);

                // Enter time and today's count are recorded only after creation succeeded; the
                // countdown keeps its value until RemoveNPC advances the rotation.
                if (!string.IsNullOrEmpty(m_curSpecialNPCGuid))
                {
                    m_specialNPCInfo.lastEnterTime = GameTimeUtil.GetUnixTime();
                    PPE.SetObject("SpecialNPCInfo", m_specialNPCInfo, false);

                    m_npcBIData.AddTodaySpecialNPCCount(orderCfg.Type, 1);
                    PPE.SetObject("NPCBI", m_npcBIData, false);
                }
            }
        }

        /// <summary>
        /// Moves to the next special entry and loads its delay into the countdown. Example with
        /// three entries: index 2 wraps to 0 and the special round counter grows by one.
        /// </summary>
        private void MoveNextSpecialNPC()
        {
            m_specialNPCInfo.curIndex++;
            if (m_specialNPCInfo.curIndex >= m_specialNPCCache.Count)
            {
                m_specialNPCInfo.curIndex = 0;
                m_npcBIData.CurSpecialRound++;
                PPE.SetObject("NPCBI", m_npcBIData, false);
            }
            m_specialNPCInfo.nextGenCountdown = m_specialNPCCache[m_specialNPCInfo.curIndex].Value;
        }

        /// <summary>
        /// Loads the special rotation and builds its order cache from config. When
        /// CheckUnlockItemId returns true, the countdown restarts from the first entry's delay; an
        /// index beyond the cache, as after config shrank, resets the rotation; a special that
        /// entered but never left is skipped.
        /// </summary>
        private void InitSpecialNPCInfo()
        {
            m_specialNPCInfo = PPE.GetObject("SpecialNPCInfo", null) as SpecialNPCInfo;
            if (m_specialNPCInfo == null)
            {
                m_specialNPCInfo = new SpecialNPCInfo();
            }

            foreach (var item in Singleton<MetaDataManager>.instance.NPCOrder_Map)
            {
                if (m_specialNPCOrderType.Contains(item.Value.Type) && Singleton<MetaDataManager>.instance.NPCTrigger_Map.ContainsKey(item.Value.NPCTrigger))
                {
                    NPCTrigger trigger = Singleton<MetaDataManager>.instance.NPCTrigger_Map[item.Value.NPCTrigger];
                    // Param2[0] is each special order's delay in seconds before it appears;
                    // triggers with an empty Param2 are not handled here.
                    m_specialNPCCache.Add(new KeyValuePair<int, int>(item.Key, trigger.Param2[0]));
                }
            }
            m_specialNPCCache.Sort((KeyValuePair<int, int> p1, KeyValuePair<int, int> p2) =>
            {
                return p1.Key - p2.Key;
            });

            if (m_specialNPCCache.Count == 0)
            {
                ADebug.LogW("NPC", "No special npc config");
                return;
            }

            if (m_specialNPCInfo.CheckUnlockItemId())
            {
                m_specialNPCInfo.nextGenCountdown = m_specialNPCCache[0].Value;
                PPE.SetObject("SpecialNPCInfo", m_specialNPCInfo, false);
            }
            else
            {
                if (m_specialNPCInfo.curIndex >= m_specialNPCCache.Count)
                {
                    m_specialNPCInfo.Reset();
                    m_specialNPCInfo.nextGenCountdown = m_specialNPCCache[0].Value;
                    PPE.SetObject("SpecialNPCInfo", m_specialNPCInfo, false);
                    return;
                }
                else
                {
                    //上一个特殊NPC进入过但没有离开过，说明游戏关了，跳过不生成
                    if (m_specialNPCInfo.lastLeaveTime < m_specialNPCInfo.lastEnterTime)
                    {
                        MoveNextSpecialNPC();
                        // Setting the leave time equal to the enter time stops the skip from being
                        // repeated on the next start.
                        m_specialNPCInfo.lastLeaveTime = m_specialNPCInfo.lastEnterTime;
                        PPE.SetObject("SpecialNPCInfo", m_specialNPCInfo, false);
                    }
                }
            }
        }

        /// <summary>
        /// Records the pair and dialog id for the repeat check in CheckEEChat, then starts the chat
        /// on both NPCs with a shared group of shop keeper, leader and partner. Only the leader
        /// gets the finish callback and the true flag.
        /// </summary>
        private void BeginEEChat(NPCBase npc1, NPCBase npc2, int chatId)
        {
            m_lastEEChatNPC.Clear();
            m_lastEEChatNPC.Add(npc1);
            m_lastEEChatNPC.Add(npc2);
            m_lastEEChatId = chatId;

            List<string> npcGroup = new List<string>() { ShopKeeper.uid, npc1.uid, npc2.uid };
            npc1.BeginEEChat(npc2, chatId, npcGroup, OnEEChatFinish, true);
            npc2.BeginEEChat(npc1, chatId, npcGroup, null, false);
        }

        /// <summary>
        /// Restarts the 5-second timer when the chat ends; the cooldown set at the start still
        /// applies.
        /// </summary>
        private void OnEEChatFinish()
        {
            m_eeChatTimer = EE_CHAT_CHECK_TIMER;
        }

        /// <summary>
        /// 检测下一个要出现的NPC订单ID
        /// </summary>
        /// <returns>订单ID,没有返回-1</returns>
        private int CheckNextSequenceOrderID()
        {
            // Returns the first unused sequence order whose character is not present. The sequence
            // is marked finished only when every order is used; if some are unused but blocked, -1
            // is returned and the sequence stays open. Example: queue [1, 2, 3], used [1], order
            // 2's NPC present gives 3.
            if (m_bSequenceOrderFinish)
            {
                return -1;
            }
            bool finishAllOrder = true;
            for (int i = 0; i < m_sequenceOrderQueue.Count; ++i)
            {
                if (m_usedSequenceOrderIDs.Contains(m_sequenceOrderQueue[i]))
                {
                    continue;
                }
                else
                {
                    finishAllOrder = false;
                }
                ConfigToolGenerator.NPCOrder orderCfg = Singleton<MetaDataManager>.instance.NPCOrder_Map[m_sequenceOrderQueue[i]];
                if (HasSameNPCInScene(orderCfg.NPC))
                {
                    continue;
                }
                else
                {
                    return m_sequenceOrderQueue[i];
                }
            }

            if (finishAllOrder)
            {
                m_bSequenceOrderFinish = true;
                PPE.SetBool("bSequenceOrderFinish", m_bSequenceOrderFinish);
            }

            return -1;
        }

        /// <summary>
        /// 检测下一个要出现的循环NPC订单ID
        /// </summary>
        /// <returns>订单ID,没有找到返回-1</returns>
        private int CheckNextLoopOrderID()
        {
            // A full round clears the used list and raises the purchase round. Unused orders come
            // first; if all of them are blocked, any unblocked loop order is returned, even a used
            // one, which the caller does not add to the used list again.
            if (m_loopOrderQueue.Count == 0)
            {
                return -1;
            }

            //循环列表全部使用完后清空，重置一轮
            if (m_usedLoopOrderIDs.Count == m_loopOrderQueue.Count)
            {
                m_usedLoopOrderIDs.Clear();

                m_npcBIData.CurPurchaseRound++;
                PPE.SetIntList("UsedLoopOrderList", m_usedLoopOrderIDs, false);
                PPE.SetObject("NPCBI", m_npcBIData, false);
            }

            for (int i = 0; i < m_loopOrderQueue.Count; ++i)
            {
                if (m_usedLoopOrderIDs.Contains(m_loopOrderQueue[i]))
                {
                    continue;
                }
                ConfigToolGenerator.NPCOrder orderCfg = Singleton<MetaDataManager>.instance.NPCOrder_Map[m_loopOrderQueue[i]];
                if (HasSameNPCInScene(orderCfg.NPC))
                {
                    continue;
                }
                else
                {
                    return m_loopOrderQueue[i];
                }
            }

            for (int i = 0; i < m_loopOrderQueue.Count; ++i)
            {
                ConfigToolGenerator.NPCOrder orderCfg = Singleton<MetaDataManager>.instance.NPCOrder_Map[m_loopOrderQueue[i]];
                if (HasSameNPCInScene(orderCfg.NPC))
                {
                    continue;
                }
                else
                {
                    return m_loopOrderQueue[i];
                }
            }
            return -1;
        }
        #endregion

        /// <summary>
        /// 判断一个NPC配置ID是否在场景中
        /// </summary>
        /// <param name="id">配置ID</param>
        /// <returns></returns>
        private bool HasSameNPCInScene(int id)
        {
            //ID为0无效
            if (id == 0)
            {
                return false;
            }

            // Three sources count as present: registered NPCs, NPCs that recently left and NPCs
            // whose prefab is still loading.
            foreach (var item in m_npc)
            {
                if (item.Value.cfgId == id)
                {
                    return true;
                }
            }

            if (m_leaveSceneNPCInfo.npcIDs.Contains(id))
            {
                return true;
            }

            foreach (var item in m_creatingNPC)
            {
                if (item.Value.cfgId == id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the state name matching an NPC game type, or an empty string for any other type.
        /// </summary>
        public string GetNPCGameStateName(int gameType)
        {
            switch (gameType)
            {
                case (int)ConstDefine.NPCGameType.PLAY_TETRIS_GAME:
                    return "MoveToCounter";
                case (int)ConstDefine.NPCGameType.CHAT_BEFORE_PURCHASE:
                    return "ChatMoveToCounterState";
                case (int)ConstDefine.NPCGameType.RICH_MAN_TETRIS:
                    return "PlayTetris";
            }
            return "";
        }

        /// <summary>
        /// 取NPC出生在服务点的一个随机位置
        /// </summary>
        /// <returns></returns>
        public Vector3 GetRandomNPCBornPos(bool bRandXPos = false)
        {
            // By default x lies 20% of the area's width left of its left edge, outside the area;
            // with bRandXPos it is random inside it. y is always random within the area. Example:
            // xMin -5 and width 10 give x = -7.
            Rect rect = NpcMoveArea;
            float x = rect.xMin - rect.width * 0.2f;
            if (bRandXPos)
            {
                x = rect.xMin + UnityEngine.Random.value * rect.width;
            }
            float y = rect.yMin + UnityEngine.Random.value * rect.height;
            return ParseNPCRealPos(new Vector2(x, y));
        }

        /// <summary>
        /// The order id must be present in NPCOrder_Map because the indexer is used directly.
        /// State1 to State3 of its AI model are checked in order, and the first state with the
        /// wanted type wins; -1 comes back for an unknown model or no match.
        /// </summary>
        public int GetNPCStateIdByType(int orderId, int stateType)
        {
            NPCOrder orderCfg = Singleton<MetaDataManager>.instance.NPCOrder_Map[orderId];
            if (!Singleton<MetaDataManager>.instance.AIModel_Map.ContainsKey(orderCfg.AIModel))
            {
                return -1;
            }

            ConfigToolGenerator.AIModel model = Singleton<MetaDataManager>.instance.AIModel_Map[orderCfg.AIModel];
            if (model.State1 > 0)
            {
                ConfigToolGenerator.State state = Singleton<MetaDataManager>.instance.State_Map[model.State1];
                if (state.Type == stateType)
                {
                    return state.Id;
                }
            }

            if (model.State2 > 0)
            {
                ConfigToolGenerator.State state = Singleton<MetaDataManager>.instance.State_Map[model.State2];
                if (state.Type == stateType)
                {
                    return state.Id;
                }
            }

            if (model.State3 > 0)
            {
                ConfigToolGenerator.State state = Singleton<MetaDataManager>.instance.State_Map[model.State3];
                if (state.Type == stateType)
                {
                    return state.Id;
                }
            }

            return -1;
        }

        /// <summary>
        /// 获取属于某种状态类型的第一个配置ID
        /// </summary>
        /// <param name="type">状态类型</param>
        /// <returns>状态配置ID，没有找到返回-1</returns>
        public int GetFirstStateIDByType(int type)
        {
            // "First" follows State_Map's enumeration order.
            foreach (var item in Singleton<MetaDataManager>.instance.State_Map)
            {
                if (item.Value.Type == type)
                {
                    return item.Key;
                }
            }
            return -1;
        }

        /// <summary>
        /// Counter slots held by NPCs in a moving-to-counter, checkout, angry-purchase or
        /// waiting-chat state are removed, and the lowest free slot is returned. Example: three
        /// slots with 0 and 2 taken give index 1. When all are taken, the last slot's position is
        /// returned and index stays -1.
        /// </summary>
        public Vector3 GetPurchaseNPCPos(out int index)
        {
            CounterDesk desk = Game.Instance.GetModule<DecorationsModule>().GetCounterDesk();
            List<int> avaIndex = new List<int>();
            for (int i = 0; i < desk.PurchaseNpcPos.Length; ++i)
            {
                avaIndex.Add(i);
            }
            index = -1;
            foreach (var item in m_npc)
            {
                if (item.Value.stateMachine == null || item.Value.stateMachine.currentState == null)
                {
                    continue;
                }

                if (item.Value.stateMachine.currentState.name == "MoveToCounter" ||
                    item.Value.stateMachine.currentState.name == "CheckOutState" ||
                    item.Value.stateMachine.currentState.name == "PurchaseAngryState" ||
                    item.Value.stateMachine.currentState.name == "WaitChat")
                {
                    avaIndex.Remove(item.Value.NpcData<PurchaseNPCData>().TargetCounterPosIndex);
                }
            }

            if (avaIndex.Count == 0)
            {
                return desk.PurchaseNpcPos[desk.PurchaseNpcPos.Length - 1].position;
            }

            index = avaIndex[0];
            return desk.PurchaseNpcPos[index].position;
        }

        public long ShowNPCBubbleDialog(NPCBase npc, int chatId)
        {
            // The dialog group is always the shop keeper plus this NPC, in that order.
            return Game.Instance.GetModule<DialogueModule>().OnChatStartShowDialogue(new List<string>() { ShopKeeper.uid, npc.uid }, chatId);
        }

        public List<NPCBase> GetNPCByStatesName(string name)
        {
            List<NPCBase> ret = new List<NPCBase>();
            foreach (var item in m_npc)
            {
                // NPCs without a state machine are skipped; the state name must match exactly.
                if (item.Value.stateMachine != null && item.Value.stateMachine.currentState.name == name)
                {
                    ret.Add(item.Value);
                }
            }
            return ret;
        }

        /// <summary>
        /// Finds the lowest counter index among checkout NPCs that want itemId. Example: NPCs at
        /// indices 2 and 0 want the item, giving 0. It returns 100 when none does.
        /// </summary>
        public int GetCheckOutNPCStandIndexWithHighestPriority(int itemId)
        {
            const int NONE_FINISH_INDEX = SHOP_KEEPER_NPC_ID;
            int ret = NONE_FINISH_INDEX;
            List<NPCBase> targets = GetNPCByStatesName("CheckOutState");
            for (int i = 0; i < targets.Count; ++i)
            {
                PurchaseNPCData data = targets[i].NpcData<PurchaseNPCData>();
                if (data == null)
                {
                    continue;
                }
                if (data.ItemId != itemId)
                {
                    continue;
                }
                if (data.TargetCounterPosIndex < ret)
                {
                    ret = data.TargetCounterPosIndex;
                }
            }
            return ret;
        }

        public bool IsRichManPurchasing()
        {
            if (string.IsNullOrEmpty(m_curSpecialNPCGuid))
            {
                return false;
            }
            // The current special NPC is not registered yet while its prefab loads. CheckSpecialNPC
            // clears a stale uid.
            NPCBase target;
            if (!m_npc.TryGetValue(m_curSpecialNPCGuid, out target) || !(target is RichManNPC))
            {
                return false;
            }
            // The cast cannot fail because the type test above excluded anything else.
            return (target as RichManNPC).IsPurchasing();
        }

        /// <summary>
        /// 取等待购物的NPC数量
        /// </summary>
        /// <returns></returns>
        public int GetWaitingNPCCount()
        {
            return m_normalNPCQueueCount;
        }

        public long GetLastInviteNPCTime()
        {
            return m_lastInviteCustomTime;
        }

        public void RecordLastInviteNPCTime(long time)
        {
            m_lastInviteCustomTime = time;
            // Saved at once so the invite time survives a restart; it is read back in
            // InitPurchaseNPCInfo.
            PPE.SetLong("LastInviteCustomTime", m_lastInviteCustomTime, false);
        }

        private bool IsNPCCheckingLogicPause()
        {
            // Any one of these pauses all spawn checks for the frame: a running mini-game, an
            // item-get process, any NPC in the "Chat" state or the tutorial NPC lock.
            if (IsPlayingNPCGame)
            {
                return true;
            }

            if (Game.Instance.GetModule<ItemGetProcessModule>().IsInProcess())
            {
                return true;
            }

            foreach (var item in m_npc)
            {
                if (item.Value.stateMachine != null && item.Value.stateMachine.currentState.name == "Chat")
                {
                    return true;
                }
            }

            return m_bNPCLock;
        }

        public int GetSceneNPCCount()
        {
            return m_npc.Count - 1; //不算上店长
        }

        /// <summary>
        /// <para>返回场景所有NPC状态类型</para>
        /// </summary>
        /// <param name="stateType"></param>
        /// <returns></returns>
        public List<NPCBase> GetNPCWithStateType(HashSet<int> stateType)
        {
            // NPCs whose state config is null are left out.
            List<NPCBase> ret = new List<NPCBase>();
            foreach (var item in m_npc)
            {
                ConfigToolGenerator.State state = item.Value.GetNPCStateCfg();
                if (state != null && stateType.Contains(state.Type))
                {
                    ret.Add(item.Value);
                }
            }
            return ret;
        }

        /// <summary>
        /// 是否需要教学时对购物订单生成的NPC进行控制
        /// </summary>
        /// <returns></returns>
        private bool NeedTutorialControlNPCCount(out int maxNumber)
        {
            // Before "tutorial_Drainage1" is finished, "tutorial_BuyItem" caps scene NPCs at one,
            // and any other state returns true with a cap of 0. Any count is then at or above the
            // cap, so CheckNormalNPC returns before spawning.
            maxNumber = 0;
            TutorialModule module = Game.Instance.GetModule<TutorialModule>();
            if (module.Data == null || module.tutorialData == null || module.tutorialData.IsFinished("tutorial_Drainage1"))
            {
                return false;
            }

            //买物品教学时，除了购物订单带入的NPC，场景中不允许出现其他NPC
            if (module.Data.id == "tutorial_BuyItem")
            {
                maxNumber = 1;
                return true;
            }

            //其他教学时需要控制整体NPC的最大数量
            return true;
        }

        /// <summary>
        /// 是否需要教学时对购物订单生成的NPC进行控制
        /// </summary>
        /// <returns></returns>
        private bool NeedTutorialStopAutoQueue()
        {
            // Queue growth stays stopped until "tutorial_Drainage2" is finished; with no tutorial
            // data it is never stopped.
            TutorialModule module = Game.Instance.GetModule<TutorialModule>();
            if (module.tutorialData != null && !module.tutorialData.IsFinished("tutorial_Drainage2"))
            {
                return true;
            }

            return false;
        }

        private void OnTutorialStart(string id)
        {
            // Sets the queue to exactly one rather than adding one, so these tutorials get one
            // customer even while queue growth is stopped.
            if (id == "tutorial_Drainage2" || id == "tutorial_BuyItem")
            {
                //引流2和购买物品，如果场景中当时没有购物NPC，生成一个新的购物NPC
                m_normalNPCQueueCount = 1;
            }
        }

        private void OnTutorialEnd(string id)
        {
            // The shop keeper is told directly to enter the shop when the starting tutorial ends.
            if (id == "tutorial_StartGame")
            {
                //店长教学完，强制店长开始叫喊,需要手动调用，因为店长的UpdateState方法进入了暂停
                if (ShopKeeper != null)
                {
                    ShopKeeper.EnterShop();
                }
            }
        }

        private void OnTutorialLockNPC(List<NPCBase> allNpc)
        {
            // A second lock while locked is ignored, so NPCs are not paused twice and
            // OnBeginNPCTutorial runs once.
            if (m_bNPCLock)
            {
                return;
            }

            // NPCs in the tutorial list keep running and get the tutorial hook, every other NPC is
            // paused, and the lock flag stops the spawn checks.
            List<string> ignoreNPC = new List<string>();
            foreach (var item in allNpc)
            {
                ignoreNPC.Add(item.uid);
                item.OnBeginNPCTutorial();
            }
            PauseAllNPC(NPCPauseType.ONLY_PAUSE, ignoreNPC);
            m_bNPCLock = true;
        }

        private void OnTutorialUnlockNPC(List<NPCBase> allNpc)
        {
            // An unlock without a lock does nothing. ResumeAllNPC pops Pause from every NPC in
            // that state, not only those the lock paused.
            if (!m_bNPCLock)
            {
                return;
            }

            foreach (var item in allNpc)
            {
                item.OnFinishNPCTutorial();
            }
            ResumeAllNPC();
            m_bNPCLock = false;
        }

        public void RecordServedPurchaseNPC(NPCBase npc)
        {
            // Records the latest served order and its round, and counts the customer, saving under
            // "NPCBI".
            m_npcBIData.RecentPurchaseOrderId = npc.orderId;
            m_npcBIData.RecentPurchaseRound = npc.NpcData().biData.curPurchaseRound;
            m_npcBIData.ServedPurchaseNPCCount++;

            PPE.SetObject("NPCBI", m_npcBIData, false);
        }

        private void InitBIInfo()
        {
            // Both BI records fall back to new objects when nothing is saved. Each is saved again
            // whenever its daily-record check returns false.
            m_npcBIData = PPE.GetObject("NPCBI", null) as NPCBIData;
            if (m_npcBIData == null)
            {
                m_npcBIData = new NPCBIData();
            }
            if (!m_npcBIData.CheckTodaySpecialNPCCountRecord())
            {
                PPE.SetObject("NPCBI", m_npcBIData, false);
            }

            m_gameBIData = PPE.GetObject("NPCGameBI", null) as NPCGameBIData;
            if (m_gameBIData == null)
            {
                m_gameBIData = new NPCGameBIData();
            }
            if (!m_gameBIData.CheckTetrisTodayPlayCountRecordTime())
            {
                PPE.SetObject("NPCGameBI", m_gameBIData, false);
            }
        }

        public int GetTodaySpecialNPCCount(int type)
        {
            // The daily check runs before reading, so the count refers to the current record.
            if (!m_npcBIData.CheckTodaySpecialNPCCountRecord())
            {
                PPE.SetObject("NPCBI", m_npcBIData, false);
            }
            return m_npcBIData.GetTodaySpecialNPCCount(type);
        }

        public void ProcessTetrisGameOverBIData(bool bReturn, int score, int reward)
        {
            // The daily check runs before incrementing, then both counts grow by one and are
            // reported, with bReturn mapped to 0 and otherwise 1.
            m_gameBIData.CheckTetrisTodayPlayCountRecordTime();
            m_gameBIData.TetrisTodayPlayCount++;
            m_gameBIData.TetrisTotalPlayCount++;

            PPE.SetObject("NPCGameBI", m_gameBIData, false);

            BIHelper.instance.TetrisGameReport(m_gameBIData.TetrisTotalPlayCount, m_gameBIData.TetrisTodayPlayCount, bReturn ? 0 : 1, reward, score);
        }

        #endregion
    }
}
