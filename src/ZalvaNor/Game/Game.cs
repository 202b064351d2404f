/*
 * The scene's central component. Awake publishes it as Instance. Start places the camera, builds
 * the gameplay modules in two init passes and opens the main and balance panels. Update ticks
 * every module and the play clock. Modules are stored by concrete type and reached through
 * GetModule. EasyTouch taps are routed by the picked object's layer to SceneObject or NPCBase.
 * PPE.Save runs every 180 seconds and when the app pauses; total play time goes to PPE.SetFloat
 * every 10 seconds.
 */
using System;
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using JacobGames.SuperInvoke;
using UnityEngine;
using ZBS;

namespace ZalvaNor.Game
{

    public class Game : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy, so other components can use it from their Start
        /// until teardown.
        /// </summary>
        public static Game Instance;

        public Camera MainCamera;

        public const float AUTO_SAVE_DATA_TIME = 180f;
        public const float SAVE_GAME_TIME_TIME = 10f;
        public SceneRef SceneRefObj;

        /// <summary>
        /// Keyed by exact module type. Registering the same type twice throws in Dictionary.Add,
        /// and GetModule finds a module only by that exact type.
        /// </summary>
        private Dictionary<Type, GameModuleBase> m_modules = new Dictionary<Type, GameModuleBase>();

        private int m_decorationLayer;
        private int m_npcLayer;
        private int m_merchandiseLayer;
        private int m_garbageLayer;

        /// <summary>
        /// The main camera sits at z = -ZRange.
        /// </summary>
        public const float ZRange = 500;
        private float m_gameTime = 0f;
        /// <summary>
        /// Both timers start at their full interval, so the first save happens 180 seconds in and
        /// the first time write 10 seconds in.
        /// </summary>
        private float m_autoSaveDataTimer = AUTO_SAVE_DATA_TIME;
        private float m_autoSaveGameTimeTimer = SAVE_GAME_TIME_TIME;

        public float TotalGameTime
        {
            get { return m_gameTime; }
        }

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            // Without MainCamera no modules are registered, so every GetModule call returns null.
            if (MainCamera)
            {
                MainCamera.transform.position = new Vector3(0, 0, -ZRange);

                RegisterModules();
                SuperInvoke.Init(true);
                Ohayoo.RDCenter.uGUI.OhayooUGUI.GetOrOpenPanelUIWindow("MainPanel", "Normal");
                Ohayoo.RDCenter.uGUI.OhayooUGUI.GetOrOpenPanelUIWindow("BalancePanel", "Top");
            }

            GM.Init();

            // Loaded after RegisterModules, so any module that reads TotalGameTime during Init or
            // Inited sees 0.
            m_gameTime = PPE.GetFloat("GameTime", 0f);
        }

        private void OnEnable()
        {
            // OnEnable runs before Start. NameToLayer returns -1 for a layer name that is not
            // defined.
            m_decorationLayer = LayerMask.NameToLayer("Decoration");
            m_npcLayer = LayerMask.NameToLayer("NPC");
            m_merchandiseLayer = LayerMask.NameToLayer("Merchandise");
            m_garbageLayer = LayerMask.NameToLayer("Garbage");
            RegistEvent();
        }

        private void OnDisable()
        {
            UnRegistEvent();
        }

        private void OnDestroy()
        {
            Instance = null;
            SuperInvoke.KillAll();
            foreach (var item in m_modules)
            {
                item.Value.OnDestroy();
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            // Saves only when the app goes to the background; resuming does nothing here.
            if (pauseStatus)
            {
                PPE.Save();
            }
        }

        /// <summary>
        /// Two passes: every module's Init runs before any module's Inited, so Inited can safely
        /// look up other modules.
        /// </summary>
        private void RegisterModules()
        {
            m_modules.Add(typeof(TimerModule), new TimerModule());
            m_modules.Add(typeof(SystemUnlockModule), new SystemUnlockModule());
            m_modules.Add(typeof(NPCModule), new NPCModule());
            m_modules.Add(typeof(DialogueModule), new DialogueModule());
            m_modules.Add(typeof(BalanceModule), new BalanceModule());
            m_modules.Add(typeof(MerchandiseModule), new MerchandiseModule());
            m_modules.Add(typeof(DecorationsModule), new DecorationsModule());
            m_modules.Add(typeof(HangUpModule), new HangUpModule());
            m_modules.Add(typeof(PreTaskModule), new PreTaskModule());
            m_modules.Add(typeof(TutorialModule), new TutorialModule());
            m_modules.Add(typeof(GarbageModule), new GarbageModule());
            m_modules.Add(typeof(SettingModule), new SettingModule());
            m_modules.Add(typeof(AudioModule), new AudioModule());
            m_modules.Add(typeof(ItemGetProcessModule), new ItemGetProcessModule());
            m_modules.Add(typeof(MainPanelUIModule), new MainPanelUIModule());
            m_modules.Add(typeof(OutsideShopModule), new OutsideShopModule());

            foreach (var module in m_modules)
            {
                module.Value.Init();
            }

            // init have dependence
            foreach (var module in m_modules)
            {
                module.Value.Inited();
            }
        }

        private void RegistEvent()
        {
            EasyTouch.On_SimpleTapEveryOnce += OnSimpleTouch;
        }
        private void UnRegistEvent()
        {
            EasyTouch.On_SimpleTapEveryOnce -= OnSimpleTouch;
        }

        private void Update()
        {
            m_gameTime += Time.deltaTime;

            foreach (var module in m_modules)
            {
                module.Value.OnUpdate(Time.deltaTime);
            }

            // Both timers use scaled deltaTime, so they stop counting while Time.timeScale is 0.
            m_autoSaveDataTimer -= Time.deltaTime;
            if (m_autoSaveDataTimer <= 0)
            {
                m_autoSaveDataTimer = AUTO_SAVE_DATA_TIME;
                PPE.Save();
            }

            m_autoSaveGameTimeTimer -= Time.deltaTime;
            if (m_autoSaveGameTimeTimer <= 0)
            {
                m_autoSaveGameTimeTimer = SAVE_GAME_TIME_TIME;
                PPE.SetFloat("GameTime", m_gameTime, false);
            }
        }

        /// <summary>
        /// Returns null for a type that is not registered, including before Start has run.
        /// </summary>
        public T GetModule<T>() where T : GameModuleBase
        {
            if (m_modules.ContainsKey(typeof(T)))
            {
                return m_modules[typeof(T)] as T;
            }

            return null;
        }

        #region TouchEvent

        void OnSimpleTouch(Gesture g)
        {
            OnSimpleTouch(g.pickedObject, g.position);
        }

        /// <summary>
        /// A null object is ignored. With forceToTouch, any SceneObject on the picked object is
        /// clicked whatever its layer. Otherwise the decoration, merchandise and garbage layers go
        /// to SceneObject.OnClick, and the NPC layer goes to NPCBase.
        /// </summary>
        public void OnSimpleTouch(GameObject pickedObject, Vector2 pos, bool forceToTouch = false)
        {
            if (pickedObject == null)
            {
                return;
            }

            if (forceToTouch)
            {
                // Looks only on the picked object itself, while the NPC path below also searches
                // its parents.
                SceneObject obj = pickedObject.GetComponent<SceneObject>();
                if (obj != null)
                {
                    obj.OnClick(pos);
                }
                return;
            }

            if (pickedObject.layer == m_decorationLayer || pickedObject.layer == m_merchandiseLayer || pickedObject.layer == m_garbageLayer)
            {
                var sceneObject = pickedObject.GetComponent<SceneObject>();
                if (sceneObject != null)
                {
                    sceneObject.OnClick(pos);
                }
            }

            if (pickedObject.layer == m_npcLayer)
            {
                var npc = pickedObject.GetComponentInParent<NPCBase>();
                if (npc != null)
                {
                    npc.OnClick(pos);
                }
            }
        }
        #endregion TouchEvent
    }
}
