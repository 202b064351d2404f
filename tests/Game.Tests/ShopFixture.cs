using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Ohayoo.RDCenter.uGUI;
using RDCenter;
using UnityEngine;
using UnityEngine.UI;
using ZalvaNor.Game;

namespace Game.Tests
{
    /// <summary>
    /// The engine content the game needs, as the Unity editor would have set it: the boot scene, the
    /// loading canvas, the panel prefabs, the "Shop" scene and the prefabs its modules load at start.
    /// Never a class the game should hold. Other areas add their own content in files
    /// ShopFixture.&lt;Area&gt;.cs of this partial class.
    /// </summary>
    public static partial class ShopFixture
    {
        public const float FrameTime = 1f / 30f;
        public const string LoadingCanvasPath = "NotAB/UI/Prefab/LoadingCanvas";
        public const string ShopScene = "Shop";

        static string s_dataFolder;

        /// <summary>Errors and exceptions logged since the engine was last reset by the fixture.</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>The exceptions among them (thrown inside a frame and logged by the engine).</summary>
        public static readonly List<string> Exceptions = new List<string>();

        /// <summary>The game root of the shop scene, once loaded.</summary>
        public static ZalvaNor.Game.Game Game => ZalvaNor.Game.Game.Instance;

        // ---- engine --------------------------------------------------------------------------------------

        /// <summary>
        /// A fresh start of the app: every object gone, PlayerPrefs in a new empty folder, no message
        /// listeners left from an earlier test, errors collected.
        /// </summary>
        public static void NewEngine()
        {
            EngineHost.Reset();
            ClearMessages();
            if (s_dataFolder != null && Directory.Exists(s_dataFolder))
                Directory.Delete(s_dataFolder, true);
            s_dataFolder = Path.Combine(Path.GetTempPath(), "shop-tests-" + Guid.NewGuid().ToString("N"));
            EngineHost.DataFolder = s_dataFolder;
            ListenForErrors();
        }

        /// <summary>A restart of the app: the engine is reset, the saved data (PlayerPrefs file) stays.</summary>
        public static void Restart()
        {
            EngineHost.Reset();
            ClearMessages();
            ListenForErrors();
        }

        /// <summary>
        /// A new process starts without Messenger listeners; objects destroyed by a reset (panels that
        /// were never closed) would otherwise still hear the messages of the next test.
        /// </summary>
        static void ClearMessages()
        {
            FieldInfo table = typeof(Messenger).GetField("m_listeners", BindingFlags.NonPublic | BindingFlags.Static);
            ((IDictionary)table.GetValue(null)).Clear();
        }

        static void ListenForErrors()
        {
            Errors.Clear();
            Exceptions.Clear();
            Application.logMessageReceivedThreaded += (message, stack, type) =>
            {
                if (type == LogType.Error || type == LogType.Exception)
                    Errors.Add(message);
                if (type == LogType.Exception)
                    Exceptions.Add(message + "\n" + stack);
            };
        }

        public static void Run(int frames, float deltaTime = FrameTime)
        {
            for (int i = 0; i < frames; i++)
                EngineHost.Frame(deltaTime);
        }

        public static void RunSeconds(float seconds, float deltaTime = FrameTime)
        {
            Run(Mathf.CeilToInt(seconds / deltaTime), deltaTime);
        }

        /// <summary>Runs frames until done() holds; false if it still doesn't after maxFrames.</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames = 600, float deltaTime = FrameTime)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
                EngineHost.Frame(deltaTime);
            return done();
        }

        // ---- the start -----------------------------------------------------------------------------------

        /// <summary>
        /// A fresh engine, the content registered (then <paramref name="content"/>, an area's own), the
        /// boot scene built, and frames run through EntryPoint's start until Game has started its
        /// modules in the "Shop" scene.
        /// </summary>
        public static ZalvaNor.Game.Game StartShop(Action content = null)
        {
            NewEngine();
            return OpenShop(content);
        }

        /// <summary>As StartShop on the engine as it is (e.g. after Restart, to read back saved data).</summary>
        public static ZalvaNor.Game.Game OpenShop(Action content = null)
        {
            RegisterContent();
            content?.Invoke();
            BuildBootScene();
            if (!RunUntil(ModulesStarted))
                throw new InvalidOperationException("The shop did not start: " + string.Join(" | ", Errors));
            return Game;
        }

        public static bool ModulesStarted()
        {
            return Game != null && Game.GetModule<OutsideShopModule>() != null;
        }

        /// <summary>
        /// Everything the boot and the shop load: loading canvas, panels, Shop scene, start decorations,
        /// the initial litter config (none). An area registers more (or replaces one) after this.
        /// </summary>
        public static void RegisterContent()
        {
            RegisterLoadingCanvas();
            RegisterPanels();
            RegisterStartDecorations();
            EngineHost.Register(AssetAddress(GarbageModule.InitialGarbageCfgPath), new InitialGarbageCfg());
            EngineHost.RegisterScene(ShopScene, () => BuildShopScene());
        }

        // ---- boot scene ----------------------------------------------------------------------------------

        /// <summary>
        /// The boot scene: "EntryPoint" (EntryPoint, its reporterGO child "Reporter") and "OhayooSdk"
        /// (OhayooSdkUtils with AutoInitSdk off: EntryPoint starts the SDK itself). EntryPoint.Start runs
        /// on the next frame.
        /// </summary>
        public static EntryPoint BuildBootScene()
        {
            GameObject sdk = new GameObject("OhayooSdk");
            sdk.AddComponent<OhayooSdkUtils>().AutoInitSdk = false;

            GameObject entry = new GameObject("EntryPoint");
            EntryPoint entryPoint = entry.AddComponent<EntryPoint>();
            entryPoint.reporterGO = Child(entry, "Reporter");
            return entryPoint;
        }

        /// <summary>Resources "NotAB/UI/Prefab/LoadingCanvas": a canvas with a LoadingView (bar and percentage).</summary>
        public static void RegisterLoadingCanvas()
        {
            GameObject canvas = Prefab("LoadingCanvas");
            canvas.AddComponent<Canvas>();
            GameObject viewGo = Child(canvas, "LoadingView");
            LoadingView view = viewGo.AddComponent<LoadingView>();
            view.progressBar = Child(viewGo, "ProgressBar").AddComponent<Slider>();
            view.progressText = Child(viewGo, "ProgressText").AddComponent<Text>();
            Register(LoadingCanvasPath, canvas);
        }

        // ---- panels --------------------------------------------------------------------------------------

        /// <summary>The address of a panel's prefab (LoadAASAsyncAgent's rule).</summary>
        public static string PanelAddress(string key)
        {
            return "Assets/ABAsset/UI/Prefab/" + key + ".prefab";
        }

        public static void RegisterPanels()
        {
            Register(PanelAddress("MainPanel"), MainPanelPrefab());
            Register(PanelAddress("BalancePanel"), BalancePanelPrefab());
        }

        /// <summary>MainPanel with its four edges and their animators; no buttons.</summary>
        public static GameObject MainPanelPrefab()
        {
            GameObject go = UIPrefab("MainPanel");
            MainPanel panel = go.AddComponent<MainPanel>();
            panel.root = UIChild(go, "Root");
            panel.topAim = Edge(panel.root, "Top", out panel.top);
            panel.rightAim = Edge(panel.root, "RightTop", out panel.rightTop);
            panel.bottomAim = Edge(panel.root, "Bottom", out panel.bottom);
            panel.rightBottom = UIChild(panel.root, "RightBottom");
            panel.leftAim = UIChild(panel.root, "Left").AddComponent<Animator>();
            return go;
        }

        static Animator Edge(GameObject parent, string name, out GameObject edge)
        {
            edge = UIChild(parent, name);
            return edge.AddComponent<Animator>();
        }

        /// <summary>BalancePanel with its top bar, the floating number template and the fly target.</summary>
        public static GameObject BalancePanelPrefab()
        {
            GameObject go = UIPrefab("BalancePanel");
            BalancePanel panel = go.AddComponent<BalancePanel>();
            panel.Top = UIChild(go, "Top");
            panel.topAim = panel.Top.AddComponent<Animator>();
            panel.flyToBalance = UIChild(panel.Top, "FlyToBalance").transform;
            panel.parent = (RectTransform)UIChild(go, "Floating").transform;
            panel.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

            GameObject word = UIChild(panel.parent.gameObject, "FloatingWordItem");
            word.SetActive(false);
            FloatingWordItem item = word.AddComponent<FloatingWordItem>();
            item.canvasGroup = word.AddComponent<CanvasGroup>();
            item.text = UIChild(word, "Text").AddComponent<Text>();
            item.text.gameObject.AddComponent<Outline>();
            panel.prefabItem = item;
            return go;
        }

        // ---- the Shop scene ------------------------------------------------------------------------------

        /// <summary>
        /// What the "Shop" scene holds for the code: "Game" (Game, its MainCamera child tagged
        /// "MainCamera", its SceneRef with the NPC, decoration and merchandise roots at the origin and the
        /// shopkeeper) and the "Garbage" root.
        /// </summary>
        public static ZalvaNor.Game.Game BuildShopScene()
        {
            GameObject root = new GameObject("Game");
            root.SetActive(false);
            ZalvaNor.Game.Game game = root.AddComponent<ZalvaNor.Game.Game>();

            GameObject cam = Child(root, "MainCamera");
            cam.tag = "MainCamera";
            game.MainCamera = cam.AddComponent<Camera>();
            game.MainCamera.orthographicSize = 8f;

            GameObject scene = Child(root, "SceneRef");
            SceneRef sceneRef = scene.AddComponent<SceneRef>();
            game.SceneRefObj = sceneRef;
            sceneRef.NPCRootRef = Child(scene, "NPCRoot").transform;
            sceneRef.DecorationRootRef = Child(scene, "DecorationRoot").transform;
            sceneRef.MerchandiseRootRef = Child(scene, "MerchandiseRoot").transform;
            sceneRef.ShopKeeperRef = BuildShopKeeper(scene.transform);

            new GameObject("Garbage");
            root.SetActive(true);
            return game;
        }

        /// <summary>The shopkeeper behind the counter: animator with two body sprites, a tap collider, the "UIRoot" head UI.</summary>
        public static ShopKeeperNPC BuildShopKeeper(Transform parent)
        {
            GameObject go = NPCBody("ShopKeeper");
            go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(0f, 2.5f, 0f);
            ShopKeeperNPC shopKeeper = go.AddComponent<ShopKeeperNPC>();
            go.SetActive(true);
            return shopKeeper;
        }

        /// <summary>
        /// An NPC's objects as its prefab holds them (layer "NPC", an Animator child "Anim" with the body
        /// sprites, a collider, the child "UIRoot" with a UINPC), built inactive like a Prefab().
        /// </summary>
        public static GameObject NPCBody(string name)
        {
            GameObject go = Prefab(name);
            go.layer = LayerMask.NameToLayer("NPC");
            go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 2f);
            GameObject anim = Child(go, "Anim");
            anim.AddComponent<Animator>();
            Child(anim, "Body").AddComponent<SpriteRenderer>();
            Child(anim, "Head").AddComponent<SpriteRenderer>();
            BuildUINPC(go.transform);
            return go;
        }

        /// <summary>The head UI "UIRoot": dialogue bubble, head icon, name, progress bar, debug text, canvas.</summary>
        public static UINPC BuildUINPC(Transform parent)
        {
            GameObject go = Child(parent.gameObject, "UIRoot");
            UINPC ui = go.AddComponent<UINPC>();
            ui.canvas = go.AddComponent<Canvas>();

            GameObject dialogue = UIChild(go, "Dialogue");
            ui.uiNPCDialogue = dialogue.AddComponent<UINPCDialogue>();
            ui.uiNPCDialogue.dialogueText = UIChild(dialogue, "Text").AddComponent<Text>();
            ui.uiNPCDialogue.storyBg = UIChild(dialogue, "StoryBg");
            dialogue.SetActive(false);

            GameObject head = UIChild(go, "HeadItem");
            UINPCHeadItem headItem = head.AddComponent<UINPCHeadItem>();
            headItem.itemIcon = UIChild(head, "Icon").AddComponent<Image>();
            headItem.frame = UIChild(head, "Frame").AddComponent<Image>();
            headItem.ellipsis = UIChild(head, "Ellipsis");
            headItem.waitMark = UIChild(head, "WaitMark");
            headItem.angryMark = UIChild(head, "AngryMark");
            headItem.itemEffect = UIChild(head, "Effect");
            ui.uiNPCHeadItem = headItem;
            head.SetActive(false);

            GameObject name = UIChild(go, "Name");
            ui.pCName = name.AddComponent<NPCName>();
            ui.pCName.npcName = UIChild(name, "Text").AddComponent<Text>();
            name.SetActive(false);

            ui.uiNPCProgressBar = UIChild(go, "Progress").AddComponent<Slider>();
            ui.uiNPCProgressBar.gameObject.SetActive(false);
            GameObject debug = UIChild(go, "DebugInfo");
            ui.uiDebugInfo = debug.AddComponent<UINPCDebugInfo>();
            ui.uiDebugInfo.debugText = UIChild(debug, "Text").AddComponent<Text>();
            debug.SetActive(false);
            return ui;
        }

        // ---- start decorations ---------------------------------------------------------------------------

        /// <summary>
        /// The prefabs (config ShowPic1) of the decorations in the shop from the start: the counter desk
        /// (201) and the plain wall (203).
        /// </summary>
        public static void RegisterStartDecorations()
        {
            Register(AssetAddress("ABAsset/MainScene/Decoration/CounterDesk.prefab"), CounterDeskPrefab());
            Register(AssetAddress("ABAsset/MainScene/Decoration/WallPlain.prefab"), DecorationPrefab("WallPlain", new Vector3(0f, 6f, 0f), new Vector2(9f, 4f)));
        }

        /// <summary>
        /// The counter desk (layer "Decoration", sprite 4 x 1.5 at y 1.5): three customer spots in front,
        /// the chat spot to its right, the cash area on top and the hidden chat target icon.
        /// </summary>
        public static GameObject CounterDeskPrefab()
        {
            GameObject go = DecorationPrefab("CounterDesk", new Vector3(0f, 1.5f, 0f), new Vector2(4f, 1.5f));
            CounterDesk desk = go.AddComponent<CounterDesk>();
            desk.PurchaseNpcPos = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                desk.PurchaseNpcPos[i] = Child(go, "PurchasePos" + i).transform;
                desk.PurchaseNpcPos[i].localPosition = new Vector3(-1.5f + 1.5f * i, -1.5f, 0f);
            }
            desk.ChatNpcPos = Child(go, "ChatPos").transform;
            desk.ChatNpcPos.localPosition = new Vector3(3f, -1.5f, 0f);
            GameObject cash = Child(go, "CashBounds");
            cash.transform.localPosition = new Vector3(0f, 0.5f, 0f);
            desk.CashBounds = cash.AddComponent<BoxCollider2D>();
            desk.CashBounds.size = new Vector2(2f, 0.4f);
            desk.ChatTargetGo = Child(go, "ChatTarget");
            desk.ChatTargetIcon = desk.ChatTargetGo.AddComponent<SpriteRenderer>();
            desk.ChatTargetGo.SetActive(false);
            return go;
        }

        /// <summary>A decoration prefab: layer "Decoration", a sprite of the given size, a collider.</summary>
        public static GameObject DecorationPrefab(string name, Vector3 position, Vector2 size)
        {
            GameObject go = Prefab(name);
            go.layer = LayerMask.NameToLayer("Decoration");
            go.transform.localPosition = position;
            go.AddComponent<SpriteRenderer>().size = size;
            go.AddComponent<BoxCollider2D>().size = size;
            return go;
        }

        // ---- builders ------------------------------------------------------------------------------------

        /// <summary>The address of an asset path (AssetLoaderUtil's rule: "ABAsset/" if missing, ".prefab" if no extension, "Assets/" in front).</summary>
        public static string AssetAddress(string path)
        {
            if (path.StartsWith("Assets/")) return path;
            if (!path.StartsWith("ABAsset/")) path = "ABAsset/" + path;
            if (!Path.HasExtension(path)) path += ".prefab";
            return "Assets/" + path;
        }

        /// <summary>A prefab's root, inactive while it is built so that no script of the template wakes.</summary>
        public static GameObject Prefab(string name)
        {
            GameObject go = new GameObject(name);
            go.SetActive(false);
            return go;
        }

        public static GameObject UIPrefab(string name)
        {
            GameObject go = Prefab(name);
            go.AddComponent<RectTransform>();
            return go;
        }

        /// <summary>Registers a prefab built with Prefab() under its address, then marks it active.</summary>
        public static void Register(string address, GameObject prefab)
        {
            EngineHost.Register(address, prefab);
            prefab.SetActive(true);
        }

        public static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        public static GameObject UIChild(GameObject parent, string name)
        {
            GameObject go = Child(parent, name);
            go.AddComponent<RectTransform>();
            return go;
        }
    }
}
