using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalvaNor.Game
{
    /// <summary>
    /// Base of every NPC in the shop. The script is added to the loaded prefab (or sits on the scene
    /// shopkeeper) and is started by Init, which stores the data, registers the NPC with NPCModule and
    /// builds its state machine. The machine is driven from Update.
    /// </summary>
    public abstract class NPCBase : SceneObject
    {
        protected Animator m_anim;
        protected SpriteRenderer m_npcSR;

        private NPCDataBase m_data;
        private bool m_bLeavingScene = false;

        /// <summary>
        /// Head UI of the NPC. NPCModule sets it when it creates a customer; otherwise Init looks up
        /// the child "UIRoot".
        /// </summary>
        public UINPC UIRoot;

        public Animator anim
        {
            get { return m_anim; }
        }

        public NPCStateMachine stateMachine { get; protected set; }

        public int cfgId
        {
            get { return m_data != null ? m_data.cfgId : 0; }
        }

        public int orderId
        {
            get { return m_data != null ? m_data.orderCfgId : 0; }
        }

        public string uid
        {
            get { return m_data != null ? m_data.uid : null; }
        }

        public virtual SpriteRenderer NPCSpriteRenderer
        {
            get { return m_npcSR; }
        }

        /// <summary>
        /// The art faces right; a flipped sprite faces left.
        /// </summary>
        public virtual NPCDir Direction
        {
            get
            {
                if (m_npcSR.flipX)
                {
                    return NPCDir.Left;
                }
                return NPCDir.Right;
            }
            set
            {
                m_npcSR.flipX = value == NPCDir.Left;
            }
        }

        /// <summary>
        /// Order matters: the overrides of InitNPC and the states created in InitNpcBehaviour read
        /// the data, and the NPC must be registered before its first state runs.
        /// </summary>
        public void Init(NPCDataBase data)
        {
            m_data = data;
            m_bLeavingScene = false;
            if (UIRoot == null)
            {
                Transform uiRoot = transform.Find("UIRoot");
                if (uiRoot != null)
                {
                    UIRoot = uiRoot.GetComponent<UINPC>();
                }
            }

            InitNPC();
            Game.Instance.GetModule<NPCModule>().RegisterNPC(this);
            InitNpcBehaviour();
            BeginNpcBehaviour();
        }

        /// <summary>
        /// Fills the animator and the main sprite only when a subclass Awake has not set them.
        /// </summary>
        protected virtual void InitNPC()
        {
            if (m_anim == null)
            {
                m_anim = GetComponentInChildren<Animator>();
            }

            if (m_npcSR == null)
            {
                if (m_anim != null)
                {
                    m_npcSR = m_anim.GetComponent<SpriteRenderer>();
                }
                if (m_npcSR == null)
                {
                    m_npcSR = GetComponentInChildren<SpriteRenderer>();
                }
            }
        }

        protected virtual void InitNpcBehaviour()
        {
        }

        protected virtual void BeginNpcBehaviour()
        {
        }

        protected virtual void Update()
        {
            if (stateMachine != null)
            {
                stateMachine.Update();
            }
        }

        /// <summary>
        /// NPCModule.RemoveNPC only destroys the object, so the NPC leaves the module's list here.
        /// During shutdown the game may already be gone.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (Game.Instance == null)
            {
                return;
            }
            NPCModule npcModule = Game.Instance.GetModule<NPCModule>();
            if (npcModule != null)
            {
                npcModule.UnRegisterNPC(this);
            }
        }

        public bool IsValid()
        {
            return m_data != null && !string.IsNullOrEmpty(m_data.uid);
        }

        public NPCDataBase NpcData()
        {
            return m_data;
        }

        /// <summary>
        /// Null when the data is of another kind.
        /// </summary>
        public T NpcData<T>() where T : NPCDataBase
        {
            return m_data as T;
        }

        /// <summary>
        /// Config of the state the NPC is in now; null for states registered without a config id.
        /// </summary>
        public ConfigToolGenerator.State GetNPCStateCfg()
        {
            if (stateMachine == null)
            {
                return null;
            }
            NPCState state = stateMachine.currentState as NPCState;
            if (state == null)
            {
                return null;
            }
            return state.StateCfg;
        }

        public ConfigToolGenerator.NPCOrder GetOrderConfig()
        {
            ConfigToolGenerator.NPCOrder orderCfg;
            if (Singleton<MetaDataManager>.instance.NPCOrder_Map.TryGetValue(orderId, out orderCfg))
            {
                return orderCfg;
            }
            return null;
        }

        /// <summary>
        /// State id of the given type in this NPC's AI model, or the first state of that type in
        /// the config when the model has none (-1 if there is none at all).
        /// </summary>
        protected int GetOrderStateId(int stateType)
        {
            NPCModule npcModule = Game.Instance.GetModule<NPCModule>();
            int id = npcModule.GetNPCStateIdByType(orderId, stateType);
            if (id < 0)
            {
                id = npcModule.GetFirstStateIDByType(stateType);
            }
            return id;
        }

        public float GetBaseWalkSpeed()
        {
            return Singleton<MetaDataManager>.instance.NPCConfig_Map[cfgId].BaseSpeed;
        }

        /// <summary>
        /// The walk animation plays at base speed when the NPC walks at its base speed; a standing
        /// NPC keeps the normal animation speed.
        /// </summary>
        public virtual void AdjustWalkAnimSpeed(float moveSpeed)
        {
            float baseSpeed = GetBaseWalkSpeed();
            if (moveSpeed > 0 && baseSpeed > 0)
            {
                m_anim.speed = moveSpeed / baseSpeed;
            }
            else
            {
                m_anim.speed = 1;
            }
        }

        public virtual void PauseMove()
        {
            if (stateMachine != null && stateMachine.currentState is MoveState state)
            {
                state.PauseMove();
            }
        }

        public virtual void ResumeMove()
        {
            if (stateMachine != null && stateMachine.currentState is MoveState state)
            {
                state.ResumeMove();
            }
        }

        public void FaceNPC(NPCBase target)
        {
            if (target == null)
            {
                return;
            }
            Direction = target.transform.position.x >= transform.position.x ? NPCDir.Right : NPCDir.Left;
        }

        /// <summary>
        /// Start point of the cash that flies to the counter: the middle of the NPC's sprite.
        /// </summary>
        public Vector3 GetCashGenPos()
        {
            return NPCSpriteRenderer.bounds.center;
        }

        /// <summary>
        /// The leave states call this when the NPC starts walking out; the NPC is then no longer
        /// restored after a restart.
        /// </summary>
        public void OnNPCBeginLeaveScene()
        {
            m_bLeavingScene = true;
            Game.Instance.GetModule<NPCModule>().OnNPCBeginLeaveScene(this);
        }

        public bool IsLeavingScene()
        {
            return m_bLeavingScene;
        }

        /// <summary>
        /// Pushed, not switched: EEChatState pops itself when the chat ends. The arguments are in
        /// the order EEChatState reads them.
        /// </summary>
        public void BeginEEChat(NPCBase target, int chatId, List<string> npcGroup, Action onFinish, bool isMain)
        {
            stateMachine.Push("EEChat", target, chatId, npcGroup, onFinish, isMain);
        }

        public bool CanEEChatWithOther()
        {
            if (stateMachine == null)
            {
                return false;
            }
            NPCState state = stateMachine.currentState as NPCState;
            return state != null && state.CanNPCChatWithOther();
        }

        /// <summary>
        /// True when the whole sprite is inside the shop's x range, so a chat bubble is not cut off.
        /// </summary>
        public bool IsNPCModelTotallyInShop()
        {
            SpriteRenderer sr = NPCSpriteRenderer;
            if (sr == null)
            {
                return false;
            }
            Rect area = Game.Instance.GetModule<NPCModule>().NpcMoveArea;
            Bounds bounds = sr.bounds;
            return bounds.min.x >= area.xMin && bounds.max.x <= area.xMax;
        }

        /// <summary>
        /// Keeps a patrolling NPC in the shop until something else moves it on. The patrol state
        /// works out its exit time again on entry, so this only affects a patrol in progress.
        /// </summary>
        public void SetInfinitePatrolTime()
        {
            EnterAndPatrolState state = stateMachine.State<EnterAndPatrolState>("EnterAndPatrolState");
            if (state != null)
            {
                state.SetStateAutoLeaveTime(-1);
            }
        }

        public virtual void OnBeginNPCTutorial()
        {
        }

        public virtual void OnFinishNPCTutorial()
        {
        }

        /// <summary>
        /// A tap on the NPC counts as a tap on the icon above its head while one is shown.
        /// </summary>
        public override void OnClick(Vector2 pos)
        {
            if (UIRoot != null && UIRoot.uiNPCHeadItem != null && UIRoot.uiNPCHeadItem.gameObject.activeInHierarchy)
            {
                UIRoot.uiNPCHeadItem.OnClick();
            }
        }
    }
}
