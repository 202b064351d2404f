using Ohayoo.Merge.Tutorial;
using Tetris;
using UnityEngine;
using UnityEngine.UI;
using ZalvaNor.Game;
using static StartContent;

namespace Game.Tests
{
    /// <summary>
    /// Content of the stories: the chat panel with its choices, the award panel, the Tetris
    /// start and finish panels and the game's own prefab, the flyer offer, the full-screen mask, and the
    /// goose with its net.
    /// </summary>
    public static partial class ShopFixture
    {
        public const string TetrisAddress = "Assets/ABAsset/TetrisGame/Tetris.prefab";

        /// <summary>Everything of the shop (ShopContent) and of this file: StartShop(ShopFixture.StoryContent).</summary>
        public static void StoryContent()
        {
            ShopContent();
            Register(PanelAddress("ChatPanel"), ChatPanelPrefab());
            Register(PanelAddress("DialogueAwardsPanel"), DialogueAwardsPanelPrefab());
            Register(PanelAddress("TetrisStartPanel"), TetrisStartPanelPrefab());
            Register(PanelAddress("TetrisFinishPanel"), TetrisFinishPanelPrefab());
            Register(PanelAddress("AttractCustomPanel"), AttractCustomPanelPrefab());
            Register(PanelAddress("FullScreenMask"), FullScreenMaskPrefab());
            Register(NPCPrefabAddress("Goose"), GoosePrefab());
            // Saved inactive: NPCModule sets up the round before it wakes the game.
            EngineHost.Register(TetrisAddress, TetrisPrefab());
        }

        // ---- panels --------------------------------------------------------------------------------------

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
    }
}
