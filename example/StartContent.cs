using System.IO;
using Ohayoo.Merge.Tutorial;
using RDCenter;
using UnityEngine;
using UnityEngine.UI;
using ZalvaNor.Game;

/// <summary>
/// The engine content that the start of a new game loads, as the Unity editor would have set it: the
/// boot scene, the loading canvas, the "Shop" scene, the decorations the shop has from the start, the
/// HUD panels, the tutorial's view and the litter config. The start registers it; the tests compile
/// this file and add the content that the game loads only later. Never a class the game should hold.
/// </summary>
public static class StartContent
{
    const string LoadingCanvasPath = "NotAB/UI/Prefab/LoadingCanvas";
    const string ShopScene = "Shop";
    const string TutorialViewAddress = "Assets/ABAsset/UI/Prefab/TutorialStepPanel/TutorialStepM.prefab";

    /// <summary>Everything the boot and a new game load, the "Shop" scene included.</summary>
    public static void RegisterStart()
    {
        RegisterLoadingCanvas();
        Register(PanelAddress("MainPanel"), MainPanelPrefab());
        Register(PanelAddress("BalancePanel"), BalancePanelPrefab());
        Register(TutorialViewAddress, TutorialViewPrefab());
        Register(AssetAddress("ABAsset/MainScene/Decoration/CounterDesk.prefab"), CounterDeskPrefab());
        Register(AssetAddress("ABAsset/MainScene/Decoration/WallPlain.prefab"), DecorationPrefab("WallPlain", new Vector3(0f, 6f, 0f), new Vector2(9f, 4f)));
        // InitialGarbageCfg.asset of a shop with no litter at the start.
        EngineHost.Register(AssetAddress(GarbageModule.InitialGarbageCfgPath), new InitialGarbageCfg());
        EngineHost.RegisterScene(ShopScene, BuildShopScene);
    }

    // ---- boot scene ----------------------------------------------------------------------------------

    /// <summary>
    /// The boot scene: "EntryPoint" (EntryPoint, its reporterGO child "Reporter") and "OhayooSdk"
    /// (OhayooSdkUtils with AutoInitSdk off: EntryPoint starts the SDK itself). EntryPoint.Start runs
    /// on the next frame.
    /// </summary>
    public static EntryPoint BuildBootScene()
    {
        new GameObject("OhayooSdk").AddComponent<OhayooSdkUtils>().AutoInitSdk = false;
        GameObject entry = new GameObject("EntryPoint");
        EntryPoint entryPoint = entry.AddComponent<EntryPoint>();
        entryPoint.reporterGO = Child(entry, "Reporter");
        return entryPoint;
    }

    /// <summary>Resources "NotAB/UI/Prefab/LoadingCanvas": a canvas with a LoadingView (bar and percentage).</summary>
    static void RegisterLoadingCanvas()
    {
        GameObject canvas = Prefab("LoadingCanvas");
        canvas.AddComponent<Canvas>();
        GameObject viewGo = Child(canvas, "LoadingView");
        LoadingView view = viewGo.AddComponent<LoadingView>();
        view.progressBar = Child(viewGo, "ProgressBar").AddComponent<Slider>();
        view.progressText = Child(viewGo, "ProgressText").AddComponent<Text>();
        Register(LoadingCanvasPath, canvas);
    }

    // ---- the Shop scene ------------------------------------------------------------------------------

    /// <summary>
    /// What the "Shop" scene holds for the code: "Game" (Game, its MainCamera child tagged "MainCamera"
    /// and fitted by CameraAdapter to a 9 x 16 design area, its SceneRef with the NPC, decoration and
    /// merchandise roots at the origin and the shopkeeper), the "Garbage" root, and the objects of paying:
    /// the BuyMerchandiseAnimPlayer with its curves (goods fly in half a second), the CashContainer and
    /// the CashTap lying over the counter top (layer "Decoration", in front of the notes).
    /// </summary>
    static void BuildShopScene()
    {
        GameObject root = new GameObject("Game");
        root.SetActive(false);
        ZalvaNor.Game.Game game = root.AddComponent<ZalvaNor.Game.Game>();

        GameObject cam = Child(root, "MainCamera");
        cam.tag = "MainCamera";
        game.MainCamera = cam.AddComponent<Camera>();
        CameraAdapter adapter = cam.AddComponent<CameraAdapter>();
        adapter.size = new Vector2(9f, 16f);
        adapter.targetCamera = game.MainCamera;

        GameObject scene = Child(root, "SceneRef");
        SceneRef sceneRef = scene.AddComponent<SceneRef>();
        game.SceneRefObj = sceneRef;
        sceneRef.NPCRootRef = Child(scene, "NPCRoot").transform;
        sceneRef.DecorationRootRef = Child(scene, "DecorationRoot").transform;
        sceneRef.MerchandiseRootRef = Child(scene, "MerchandiseRoot").transform;
        GameObject keeper = NPCBody("ShopKeeper");
        keeper.transform.SetParent(scene.transform, false);
        keeper.transform.localPosition = new Vector3(0f, 2.5f, 0f);
        sceneRef.ShopKeeperRef = keeper.AddComponent<ShopKeeperNPC>();
        keeper.SetActive(true);

        new GameObject("Garbage");
        root.SetActive(true);

        GameObject player = new GameObject("BuyMerchandiseAnimPlayer");
        player.SetActive(false);
        BuyMerchandiseAnimPlayer anim = player.AddComponent<BuyMerchandiseAnimPlayer>();
        anim.posAnimCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f));
        anim.offsetAnimCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 0.5f), new Keyframe(0.5f, 0f));
        anim.scaleAnimCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.5f, 0.6f));
        player.SetActive(true);

        new GameObject("CashContainer").AddComponent<CashContainer>();

        GameObject tap = new GameObject("CashTap");
        tap.layer = LayerMask.NameToLayer("Decoration");
        tap.transform.position = new Vector3(0f, 2f, -2f);
        tap.AddComponent<BoxCollider2D>().size = new Vector2(3f, 1f);
        tap.AddComponent<CashTap>();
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
    /// The counter desk (201, layer "Decoration", sprite 4 x 1.5 at y 1.5): three customer spots in
    /// front, the chat spot to its right, the cash area on top, the hidden chat target icon, and the
    /// Rack to its left (layer "Decoration").
    /// </summary>
    static GameObject CounterDeskPrefab()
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

        GameObject rack = Child(go, "Rack");
        rack.layer = LayerMask.NameToLayer("Decoration");
        rack.transform.localPosition = new Vector3(-3f, 1.5f, 1f);
        rack.AddComponent<SpriteRenderer>().size = new Vector2(2f, 0.8f);
        rack.AddComponent<BoxCollider2D>().size = new Vector2(2f, 0.8f);
        rack.AddComponent<Rack>();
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

    // ---- panels --------------------------------------------------------------------------------------

    /// <summary>
    /// MainPanel: its four edges with their animators, and at the bottom right the customer button
    /// (NPCItem: call-in and flyer buttons, each under its BtnRootItem, progress bar, waiting queue,
    /// hands, frame animation).
    /// </summary>
    static GameObject MainPanelPrefab()
    {
        GameObject go = UIPrefab("MainPanel");
        MainPanel panel = go.AddComponent<MainPanel>();
        panel.root = UIChild(go, "Root");
        panel.topAim = Edge(panel.root, "Top", out panel.top);
        panel.rightAim = Edge(panel.root, "RightTop", out panel.rightTop);
        panel.bottomAim = Edge(panel.root, "Bottom", out panel.bottom);
        panel.rightBottom = UIChild(panel.root, "RightBottom");
        panel.leftAim = UIChild(panel.root, "Left").AddComponent<Animator>();

        GameObject item = UIChild(panel.rightBottom, "NPCItem");
        NPCItem npcItem = item.AddComponent<NPCItem>();
        panel.npcItem = npcItem;
        npcItem.ForGuestBtn = ButtonRoot(item, "GuestBtnRoot", "ForGuestBtn");
        npcItem.LeafletsBtn = ButtonRoot(item, "LeafletsBtnRoot", "LeafletsBtn");
        npcItem.attrackCustomPrgressBar = UIChild(npcItem.ForGuestBtn, "Progress").AddComponent<Slider>();
        npcItem.inviteCustomCDText = UIChild(npcItem.LeafletsBtn, "CD").AddComponent<Text>();
        npcItem.leafletsAnimator = UIChild(npcItem.LeafletsBtn, "Icon").AddComponent<Animator>();
        npcItem.leafletsEffect = UIChild(npcItem.LeafletsBtn, "Effect");
        npcItem.hand = UIChild(npcItem.ForGuestBtn, "Hand");
        npcItem.hand.SetActive(false);
        npcItem.hand1 = UIChild(npcItem.LeafletsBtn, "Hand");
        npcItem.hand1.SetActive(false);
        npcItem.waitingQueue = UIChild(item, "WaitingQueue");
        npcItem.waitingQueueCountText = UIChild(npcItem.waitingQueue, "Count").AddComponent<Text>();
        npcItem.lessIcon = UIChild(npcItem.waitingQueue, "Less");
        npcItem.moreIcon = UIChild(npcItem.waitingQueue, "More");
        npcItem.waitMsg = UIChild(npcItem.waitingQueue, "WaitMsg");
        npcItem.waitMsgText = UIChild(npcItem.waitMsg, "Text").AddComponent<Text>();
        GameObject frames = UIChild(npcItem.ForGuestBtn, "FrameAnim");
        frames.AddComponent<Image>();
        npcItem.uIFrameAnimation = frames.AddComponent<global::Framework.UI.UIFrameAnimation>();
        npcItem.uIFrameAnimation.spriteAtlas = new UnityEngine.U2D.SpriteAtlas();
        npcItem.uIFrameAnimation.m_FrameCount = 4;
        npcItem.CustomerAddText = UIChild(npcItem.ForGuestBtn, "AddOne").AddComponent<Text>();
        npcItem.CustomerAddText.gameObject.SetActive(false);
        return go;
    }

    /// <summary>A HUD button under its BtnRootItem, which a tutorial step brings out ("MN_MainPanel_ShowBtn" with the root's name).</summary>
    static GameObject ButtonRoot(GameObject parent, string rootName, string buttonName)
    {
        GameObject root = UIChild(parent, rootName);
        root.AddComponent<Animator>();
        BtnRootItem item = root.AddComponent<BtnRootItem>();
        item.child = UIChild(root, buttonName);
        item.child.AddComponent<Button>();
        return item.child;
    }

    static Animator Edge(GameObject parent, string name, out GameObject edge)
    {
        edge = UIChild(parent, name);
        return edge.AddComponent<Animator>();
    }

    /// <summary>
    /// BalancePanel: its top bar with the gold count and the coins that fly to it, the floating number
    /// template and the fly target.
    /// </summary>
    static GameObject BalancePanelPrefab()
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

        GameObject gold = UIChild(panel.Top, "Gold");
        BalanceItem balance = gold.AddComponent<BalanceItem>();
        balance.currencyType = BalanceModule.ECurrencyType.eCT_Gold;
        balance.countText = UIChild(gold, "Count").AddComponent<Text>();
        balance.flyTarget = UIChild(gold, "Icon").transform;
        GameObject fly = UIChild(gold, "FlyToBalance");
        balance.flyToBalancePrefab = fly.AddComponent<FlyToBalance>();
        balance.flyToBalancePrefab.animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        balance.flyToBalancePrefab.item = UIChild(fly, "Coin").AddComponent<Image>();
        balance.flyToBalancePrefab.item.gameObject.SetActive(false);
        fly.SetActive(false);
        return go;
    }

    /// <summary>
    /// TutorialStepM: the TutorialView on a canvas with its masks, cameras, the roots it clones into,
    /// the skip button, the hand and arrow, and the dialog box (TutorialDialog: text, avatars and the
    /// "next" button, whose click the prefab wires to TutorialView.OnDialogNextClick: a host calls that
    /// method for a click, as the stand-in's Instantiate keeps no listeners).
    /// </summary>
    static GameObject TutorialViewPrefab()
    {
        GameObject go = UIPrefab("TutorialStepM");
        go.AddComponent<Canvas>();
        TutorialView view = go.AddComponent<TutorialView>();
        view.CanvasTransform = (RectTransform)go.transform;
        view.CanvasGroup = go.AddComponent<CanvasGroup>();
        view.BlackImage = UIChild(go, "Black");
        view.BlackImage.AddComponent<Image>();
        view.BlockImage = UIChild(go, "Block");
        view.top_img = UIChild(go, "Top");
        view.bottom_img = UIChild(go, "Bottom");
        GameObject mask = UIChild(go, "Mask");
        view.canvasGroupMask = mask.AddComponent<CanvasGroup>();
        view.DisplayMaskImage = UIChild(mask, "SceneMask").AddComponent<Image>();
        view.DisplayMaskImageForUI = UIChild(mask, "UIMask").AddComponent<Image>();
        view.turoaiDynamic = UIChild(mask, "Dynamic").AddComponent<RawImage>();
        view.DisplayMaskImage.gameObject.SetActive(false);
        view.DisplayMaskImageForUI.gameObject.SetActive(false);
        view.TutorialCamera = Child(go, "TutorialCamera").AddComponent<Camera>();
        view.MaskCamera = Child(go, "MaskCamera").AddComponent<Camera>();
        view.TriggerCamera = Child(go, "TriggerCamera").AddComponent<Camera>();
        view.TutorialDynamicCamera = Child(go, "DynamicCamera").AddComponent<Camera>();
        view.BgRoot = UIChild(go, "BgRoot").transform;
        view.ImageRoot = UIChild(go, "ImageRoot").transform;
        view.SpriteRoot = Child(go, "SpriteRoot").transform;
        view.buttonRoot = UIChild(go, "ButtonRoot").transform;
        view.triggerRoot = Child(go, "TriggerRoot").transform;
        view.SkipBtn = UIChild(go, "Skip").AddComponent<Button>();
        view.SkipBtnText = UIChild(view.SkipBtn.gameObject, "Text").AddComponent<Text>();
        view.Handle = UIChild(go, "Handle");
        view.arrow = UIChild(go, "Arrow");

        GameObject dialogGo = UIChild(go, "Dialog");
        TutorialDialog dialog = dialogGo.AddComponent<TutorialDialog>();
        dialog.contentText = UIChild(dialogGo, "Text").AddComponent<Text>();
        dialog.leftAvatar = UIChild(dialogGo, "LeftAvatar");
        dialog.rightAvatar = UIChild(dialogGo, "RightAvatar");
        dialog.nextBtn = UIChild(dialogGo, "Next");
        dialog.nextBtn.AddComponent<Button>();
        dialogGo.SetActive(false);
        view.DialogBox = dialog;
        return go;
    }

    // ---- builders ------------------------------------------------------------------------------------

    /// <summary>The address of a panel's prefab (LoadAASAsyncAgent's rule).</summary>
    public static string PanelAddress(string key)
    {
        return "Assets/ABAsset/UI/Prefab/" + key + ".prefab";
    }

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

    /// <summary>Registers a prefab built with Prefab() under its address, then marks it active (an asset gets no messages).</summary>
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
