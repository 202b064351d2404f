using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using RDCenter;
using UnityEngine;
using UnityEngine.UI;
using ZalvaNor.Game;

/// <summary>
/// The start: plays the engine's part for the game. It points the engine stand-in at the content
/// folder, builds the boot scene (EntryPoint, the SDK wrapper), the LoadingCanvas prefab and the
/// "Shop" scene (the Game object with its camera, scene roots and shopkeeper, and the decorations the
/// shop has from the start), runs frames and prints what the game does. Other prefabs, scenes and art
/// are engine content not held here: what needs them logs that and goes on without a view.
/// </summary>
public static class Program
{
    const float FrameTime = 1f / 30f;

    public static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 600;

        EngineHost.ContentRoot = AppContext.BaseDirectory;
        Register("NotAB/UI/Prefab/LoadingCanvas", LoadingCanvas());
        Register("Assets/ABAsset/MainScene/Decoration/CounterDesk.prefab", CounterDesk());
        Register("Assets/ABAsset/MainScene/Decoration/WallPlain.prefab", Decoration("WallPlain", new Vector3(0f, 6f, 0f), new Vector2(9f, 4f)));
        EngineHost.RegisterScene("Shop", BuildShop);
        BuildBootScene();

        Console.WriteLine("[start] " + frames + " frames of " + FrameTime.ToString("0.###", CultureInfo.InvariantCulture) + " s");
        var watch = new Watch();
        for (int i = 0; i < frames; i++)
        {
            EngineHost.Frame(FrameTime);
            watch.Look(i);
        }
        Console.WriteLine("[start] done after " + frames + " frames (" + Whole(Time.time) + " s of game time)");
        return 0;
    }

    /// <summary>Prints each step of the start once, then the shop's state every ten seconds.</summary>
    class Watch
    {
        string m_progress;
        bool m_config, m_sdk, m_shop, m_modules, m_closed;
        LoadingView m_view;
        int m_nextReport = 10;

        public void Look(int frame)
        {
            ZalvaNor.Game.Game game = ZalvaNor.Game.Game.Instance;
            if (!m_shop && game != null)
            {
                m_shop = true;
                Console.WriteLine("[start] scene \"Shop\" loaded (frame " + frame + ")");
            }
            if (ReferenceEquals(m_view, null))
                m_view = (LoadingView)UnityEngine.Object.FindObjectOfType(typeof(LoadingView));
            // The view's text keeps the last value shown, also once the loading screen is gone.
            if (!ReferenceEquals(m_view, null) && m_view.progressText.text != m_progress)
            {
                m_progress = m_view.progressText.text;
                Console.WriteLine("[start] loading " + m_progress);
            }
            if (!m_closed && !ReferenceEquals(m_view, null) && !m_view)
            {
                m_closed = true;
                Console.WriteLine("[start] loading screen closed");
            }
            var tables = Singleton<MetaDataManager>.instance;
            // EntryPoint shows 60% once every config table is in.
            if (!m_config && m_progress != null && int.Parse(m_progress.TrimEnd('%'), CultureInfo.InvariantCulture) >= 60)
            {
                m_config = true;
                Console.WriteLine("[start] config loaded: " + tables.Item_Map.Count + " items, " + tables.Decoration_Map.Count + " decorations, "
                    + tables.NPCConfig_Map.Count + " NPCs, " + tables.NPCOrder_Map.Count + " orders, " + tables.Dialog_Map.Count + " dialogue lines");
            }
            if (!m_sdk && OhayooSdkUtils.IsSdkInitFinished())
            {
                m_sdk = true;
                Console.WriteLine("[start] SDK ready");
            }
            if (!m_modules && game != null && Modules(game).Count > 0)
            {
                m_modules = true;
                Console.WriteLine("[start] modules started: " + string.Join(", ", Modules(game).Select(m => m.GetType().Name)));
            }
            if (m_modules && Time.time >= m_nextReport)
            {
                m_nextReport += 10;
                BalanceModule balance = game.GetModule<BalanceModule>();
                NPCModule npcs = game.GetModule<NPCModule>();
                Console.WriteLine("[shop] " + Whole(Time.time) + " s: gold " + balance.GetCurrency(BalanceModule.ECurrencyType.eCT_Gold)
                    + ", shopkeeper " + (npcs.ShopKeeper != null ? npcs.ShopKeeper.stateMachine.currentState.name : "not placed")
                    + ", play time " + Whole(game.TotalGameTime) + " s");
            }
        }

        static List<GameModuleBase> Modules(ZalvaNor.Game.Game game)
        {
            MethodInfo get = typeof(ZalvaNor.Game.Game).GetMethod("GetModule");
            return typeof(GameModuleBase).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(GameModuleBase)) && !t.IsAbstract)
                .Select(t => (GameModuleBase)get.MakeGenericMethod(t).Invoke(game, null))
                .Where(m => m != null).ToList();
        }
    }

    // ---- the boot scene, as the editor set it -------------------------------------------------------

    static void BuildBootScene()
    {
        new GameObject("OhayooSdk").AddComponent<OhayooSdkUtils>().AutoInitSdk = false;
        GameObject entry = new GameObject("EntryPoint");
        entry.AddComponent<EntryPoint>().reporterGO = Child(entry, "Reporter");
    }

    static GameObject LoadingCanvas()
    {
        GameObject canvas = Prefab("LoadingCanvas");
        canvas.AddComponent<Canvas>();
        GameObject viewGo = Child(canvas, "LoadingView");
        LoadingView view = viewGo.AddComponent<LoadingView>();
        view.progressBar = Child(viewGo, "ProgressBar").AddComponent<Slider>();
        view.progressText = Child(viewGo, "ProgressText").AddComponent<Text>();
        return canvas;
    }

    // ---- the "Shop" scene ---------------------------------------------------------------------------

    static void BuildShop()
    {
        GameObject root = new GameObject("Game");
        root.SetActive(false);
        ZalvaNor.Game.Game game = root.AddComponent<ZalvaNor.Game.Game>();
        GameObject cam = Child(root, "MainCamera");
        cam.tag = "MainCamera";
        game.MainCamera = cam.AddComponent<Camera>();
        game.MainCamera.orthographicSize = 8f;

        GameObject scene = Child(root, "SceneRef");
        SceneRef sceneRef = game.SceneRefObj = scene.AddComponent<SceneRef>();
        sceneRef.NPCRootRef = Child(scene, "NPCRoot").transform;
        sceneRef.DecorationRootRef = Child(scene, "DecorationRoot").transform;
        sceneRef.MerchandiseRootRef = Child(scene, "MerchandiseRoot").transform;

        // The shopkeeper behind the counter: sprites under an animator, and the "UIRoot" head UI.
        GameObject keeper = Child(scene, "ShopKeeper");
        keeper.layer = LayerMask.NameToLayer("NPC");
        keeper.transform.localPosition = new Vector3(0f, 2.5f, 0f);
        keeper.AddComponent<BoxCollider2D>();
        GameObject anim = Child(keeper, "Anim");
        anim.AddComponent<Animator>();
        Child(anim, "Body").AddComponent<SpriteRenderer>();
        Child(anim, "Head").AddComponent<SpriteRenderer>();
        UINPC ui = Child(keeper, "UIRoot").AddComponent<UINPC>();
        ui.canvas = ui.gameObject.AddComponent<Canvas>();
        ui.uiNPCDialogue = Child(ui.gameObject, "Dialogue").AddComponent<UINPCDialogue>();
        ui.uiNPCDialogue.dialogueText = Child(ui.uiNPCDialogue.gameObject, "Text").AddComponent<Text>();
        ui.uiNPCDialogue.gameObject.SetActive(false);
        ui.uiNPCHeadItem = Child(ui.gameObject, "HeadItem").AddComponent<UINPCHeadItem>();
        ui.uiNPCHeadItem.itemIcon = Child(ui.uiNPCHeadItem.gameObject, "Icon").AddComponent<Image>();
        ui.uiNPCHeadItem.gameObject.SetActive(false);
        ui.pCName = Child(ui.gameObject, "Name").AddComponent<NPCName>();
        ui.pCName.npcName = Child(ui.pCName.gameObject, "Text").AddComponent<Text>();
        ui.pCName.gameObject.SetActive(false);
        sceneRef.ShopKeeperRef = keeper.AddComponent<ShopKeeperNPC>();

        new GameObject("Garbage");
        root.SetActive(true);
    }

    /// <summary>The counter desk: three customer spots in front, the chat spot, the cash area, the chat target icon.</summary>
    static GameObject CounterDesk()
    {
        GameObject go = Decoration("CounterDesk", new Vector3(0f, 1.5f, 0f), new Vector2(4f, 1.5f));
        CounterDesk desk = go.AddComponent<CounterDesk>();
        desk.PurchaseNpcPos = new Transform[3];
        for (int i = 0; i < 3; i++)
        {
            desk.PurchaseNpcPos[i] = Child(go, "PurchasePos" + i).transform;
            desk.PurchaseNpcPos[i].localPosition = new Vector3(-1.5f + 1.5f * i, -1.5f, 0f);
        }
        desk.ChatNpcPos = Child(go, "ChatPos").transform;
        desk.ChatNpcPos.localPosition = new Vector3(3f, -1.5f, 0f);
        desk.CashBounds = Child(go, "CashBounds").AddComponent<BoxCollider2D>();
        desk.CashBounds.transform.localPosition = new Vector3(0f, 0.5f, 0f);
        desk.CashBounds.size = new Vector2(2f, 0.4f);
        desk.ChatTargetGo = Child(go, "ChatTarget");
        desk.ChatTargetIcon = desk.ChatTargetGo.AddComponent<SpriteRenderer>();
        desk.ChatTargetGo.SetActive(false);
        return go;
    }

    static GameObject Decoration(string name, Vector3 position, Vector2 size)
    {
        GameObject go = Prefab(name);
        go.layer = LayerMask.NameToLayer("Decoration");
        go.transform.localPosition = position;
        go.AddComponent<SpriteRenderer>().size = size;
        go.AddComponent<BoxCollider2D>().size = size;
        return go;
    }

    // ---- builders -----------------------------------------------------------------------------------

    /// <summary>A prefab's root: built inactive so that no script of it wakes; registering it makes it an asset.</summary>
    static GameObject Prefab(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>Registers a prefab under its address, then marks it active (an asset gets no messages).</summary>
    static void Register(string address, GameObject prefab)
    {
        EngineHost.Register(address, prefab);
        prefab.SetActive(true);
    }

    static int Whole(float value)
    {
        return (int)Math.Round(value);
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
