using Ohayoo.Merge.Tutorial;
using Tetris;
using UnityEngine;
using UnityEngine.UI;
using ZalvaNor.Game;

namespace Game.Tests
{
    /// <summary>
    /// Content of the stories (issue 13): the chat panel with its choices, the award panel, the Tetris
    /// start and finish panels and the game's own prefab, the flyer offer, the full-screen mask, the
    /// goose with its net, the HUD's customer button, and the tutorial's view.
    /// </summary>
    public static partial class ShopFixture
    {
        public const string TetrisAddress = "Assets/ABAsset/TetrisGame/Tetris.prefab";
        public const string TutorialViewAddress = "Assets/ABAsset/UI/Prefab/TutorialStepPanel/TutorialStepM.prefab";

        /// <summary>Everything of the shop (ShopContent) and of this file: StartShop(ShopFixture.StoryContent).</summary>
        public static void StoryContent()
        {
            ShopContent();
            Register(PanelAddress("MainPanel"), MainPanelWithCustomerButton());
            Register(PanelAddress("ChatPanel"), ChatPanelPrefab());
            Register(PanelAddress("DialogueAwardsPanel"), DialogueAwardsPanelPrefab());
            Register(PanelAddress("TetrisStartPanel"), TetrisStartPanelPrefab());
            Register(PanelAddress("TetrisFinishPanel"), TetrisFinishPanelPrefab());
            Register(PanelAddress("AttractCustomPanel"), AttractCustomPanelPrefab());
            Register(PanelAddress("FullScreenMask"), FullScreenMaskPrefab());
            Register(NPCPrefabAddress("Goose"), GoosePrefab());
            // Saved inactive: NPCModule sets up the round before it wakes the game.
            EngineHost.Register(TetrisAddress, TetrisPrefab());
            Register(TutorialViewAddress, TutorialViewPrefab());
        }

        // ---- panels --------------------------------------------------------------------------------------

        /// <summary>The HUD of the boot fixture with the customer button (NPCItem) at its bottom right.</summary>
        public static GameObject MainPanelWithCustomerButton()
        {
            GameObject go = MainPanelPrefab();
            GameObject item = UIChild(go.GetComponent<MainPanel>().rightBottom, "NPCItem");
            NPCItem npcItem = item.AddComponent<NPCItem>();
            go.GetComponent<MainPanel>().npcItem = npcItem;
            npcItem.ForGuestBtn = UIChild(item, "ForGuestBtn");
            npcItem.LeafletsBtn = UIChild(item, "LeafletsBtn");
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

        /// <summary>ChatPanel: title, and the bottom with two choice items (ChatItem with its text).</summary>
        public static GameObject ChatPanelPrefab()
        {
            GameObject go = UIPrefab("ChatPanel");
            ChatPanel panel = go.AddComponent<ChatPanel>();
            panel.title = UIChild(go, "Title").AddComponent<Text>();
            panel.bottom = UIChild(go, "Bottom");
            panel.chatItems = new System.Collections.Generic.List<ChatItem>();
            for (int i = 0; i < 2; i++)
            {
                GameObject itemGo = UIChild(panel.bottom, "ChatItem" + i);
                itemGo.AddComponent<Button>();
                ChatItem item = itemGo.AddComponent<ChatItem>();
                item.text = UIChild(itemGo, "Text").AddComponent<Text>();
                panel.chatItems.Add(item);
            }
            panel.bottom.SetActive(false);
            return go;
        }

        /// <summary>DialogueAwardsPanel: the amount and the gold icon the reward flies from.</summary>
        public static GameObject DialogueAwardsPanelPrefab()
        {
            GameObject go = UIPrefab("DialogueAwardsPanel");
            DialogueAwardsPanel panel = go.AddComponent<DialogueAwardsPanel>();
            panel.addCount = UIChild(go, "Count").AddComponent<Text>();
            panel.gold = (RectTransform)UIChild(go, "Gold").transform;
            return go;
        }

        /// <summary>TetrisStartPanel: start and "two more" buttons with their texts, the refill countdown.</summary>
        public static GameObject TetrisStartPanelPrefab()
        {
            GameObject go = UIPrefab("TetrisStartPanel");
            TetrisStartPanel panel = go.AddComponent<TetrisStartPanel>();
            panel.confirmBtn = UIChild(go, "Start").AddComponent<Button>();
            panel.confirmText = UIChild(panel.confirmBtn.gameObject, "Text").AddComponent<Text>();
            panel.addTimesBtn = UIChild(go, "AddTimes").AddComponent<Button>();
            panel.addTimesText = UIChild(panel.addTimesBtn.gameObject, "Text").AddComponent<Text>();
            panel.countdown = UIChild(go, "Countdown");
            panel.countdownText = UIChild(panel.countdown, "Text").AddComponent<Text>();
            return go;
        }

        /// <summary>TetrisFinishPanel: the reward and the "one more minute" button.</summary>
        public static GameObject TetrisFinishPanelPrefab()
        {
            GameObject go = UIPrefab("TetrisFinishPanel");
            TetrisFinishPanel panel = go.AddComponent<TetrisFinishPanel>();
            panel.rewardCountText = UIChild(go, "Reward").AddComponent<Text>();
            panel.playOneMinMoreBtn = UIChild(go, "OneMinMore");
            panel.playOneMinMoreBtn.AddComponent<Button>();
            return go;
        }

        /// <summary>AttractCustomPanel: the offer's text.</summary>
        public static GameObject AttractCustomPanelPrefab()
        {
            GameObject go = UIPrefab("AttractCustomPanel");
            go.AddComponent<AttractCustomPanel>().InfoText = UIChild(go, "Info").AddComponent<Text>();
            return go;
        }

        /// <summary>FullScreenMask: a plain full-screen image over the shop while Tetris runs (no view script).</summary>
        public static GameObject FullScreenMaskPrefab()
        {
            GameObject go = UIPrefab("FullScreenMask");
            go.AddComponent<Image>().color = new Color(0f, 0f, 0f, 1f);
            return go;
        }

        // ---- the goose -----------------------------------------------------------------------------------

        /// <summary>
        /// The goose: layer "NPC" with its collider, the animated body "dae", the "UIRoot" head UI and the
        /// net (GooseNet with its animator and catch effect) that GooseNPC hides when it wakes.
        /// </summary>
        public static GameObject GoosePrefab()
        {
            GameObject go = Prefab("Goose");
            go.layer = LayerMask.NameToLayer("NPC");
            go.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
            GameObject body = Child(go, "dae");
            body.AddComponent<Animator>();
            body.AddComponent<SpriteRenderer>();
            BuildUINPC(go.transform);
            GameObject net = Child(go, "Net");
            net.AddComponent<Animator>();
            GooseNet gooseNet = net.AddComponent<GooseNet>();
            gooseNet.catchEffect = Child(net, "CatchEffect");
            return go;
        }

        // ---- Tetris --------------------------------------------------------------------------------------

        /// <summary>
        /// "TetrisGame/Tetris.prefab", saved inactive: TetrisGame, Controller (its model wired), Model and
        /// GameManager on the root, the PlayPanel under it with its buttons, score texts, countdown bar and
        /// warning objects.
        /// </summary>
        public static GameObject TetrisPrefab()
        {
            GameObject go = Prefab("Tetris");
            TetrisGame game = go.AddComponent<TetrisGame>();
            Controller controller = go.AddComponent<Controller>();
            Model model = go.AddComponent<Model>();
            GameManager manager = go.AddComponent<GameManager>();
            controller.model = model;
            game.TetrisController = controller;
            game.TetrisModel = model;
            game.TetrisGameMgr = manager;

            GameObject panelGo = UIChild(go, "PlayPanel");
            PlayPanel panel = panelGo.AddComponent<PlayPanel>();
            panel.currentScoreText = UIChild(panelGo, "Score").AddComponent<Text>();
            panel.highScoreText = UIChild(panelGo, "HighScore").AddComponent<Text>();
            panel.countDown = UIChild(panelGo, "CountDown").AddComponent<Slider>();
            panel.leftButton = UIChild(panelGo, "Left").AddComponent<Button>();
            panel.rightButton = UIChild(panelGo, "Right").AddComponent<Button>();
            panel.upButton = UIChild(panelGo, "Up").AddComponent<Button>();
            panel.downButton = UIChild(panelGo, "Down").AddComponent<LongPressButton>();
            panel.rocketButton = UIChild(panelGo, "Rocket").AddComponent<Button>();
            panel.yellowBar = UIChild(panel.countDown.gameObject, "Yellow");
            panel.redBar = UIChild(panel.countDown.gameObject, "Red");
            panel.clockAnim = UIChild(panelGo, "ClockAnim");
            panel.clockNormal = UIChild(panelGo, "Clock");
            return go;
        }

        // ---- the tutorial --------------------------------------------------------------------------------

        /// <summary>
        /// TutorialStepM: the TutorialView on a canvas with its masks, cameras, the roots it clones into,
        /// the skip button, the hand and arrow, and the dialog box (TutorialDialog: text, avatars and the
        /// "next" button, whose click the prefab wires to TutorialView.OnDialogNextClick: the tests call
        /// that method for a click, as the stand-in's Instantiate keeps no listeners).
        /// </summary>
        public static GameObject TutorialViewPrefab()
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
    }
}
