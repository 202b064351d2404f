/*
 * Tests the framework pieces, each from a freshly reset engine. The constructor resets the engine,
 * points its data folder at a new temporary folder and collects Error logs. Dispose resets again,
 * restores the previous folder and deletes the temporary one. Restart resets while keeping the
 * folder, so the saved-data tests see only what reached disk, and it has to subscribe to the log
 * again. The asset and panel tests register in-memory GameObjects under "Assets/ABAsset/" paths
 * and advance time with RunFrames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Game.Framework;
using Ohayoo.RDCenter;
using Ohayoo.RDCenter.uGUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZalvaNor.Game;
using ZBS;

namespace Game.Tests
{
    /// <summary>
    /// The game's framework: saved data (ZBS.PPE), asset loading (AssetLoaderUtil), messages
    /// (Messenger) and panels (OhayooUGUI, UIRoot). Each test starts from a restarted engine whose
    /// PlayerPrefs file lives in a folder of its own.
    /// </summary>
    public class FrameworkTests : IDisposable
    {
        /// <summary>
        /// The folder in use before the test, put back in Dispose so later tests don't write into
        /// the deleted one.
        /// </summary>
        readonly string m_previousDataFolder;
        readonly string m_dataFolder;
        readonly List<string> m_errors = new List<string>();

        public FrameworkTests()
        {
            EngineHost.Reset();
            m_previousDataFolder = EngineHost.DataFolder;
            // The Guid in "N" format, 32 hex digits without hyphens, gives each test its own
            // PlayerPrefs file.
            m_dataFolder = Path.Combine(Path.GetTempPath(), "framework-tests-" + Guid.NewGuid().ToString("N"));
            EngineHost.DataFolder = m_dataFolder;
            Application.logMessageReceivedThreaded += OnLog;
        }

        public void Dispose()
        {
            EngineHost.Reset();
            EngineHost.DataFolder = m_previousDataFolder;
            if (Directory.Exists(m_dataFolder))
                Directory.Delete(m_dataFolder, true);
        }

        void OnLog(string message, string stackTrace, LogType type)
        {
            // Only LogType.Error is kept here, not Exception as in the config tests.
            if (type == LogType.Error)
                m_errors.Add(message);
        }

        /// <summary>
        /// 0.1 s per frame by default. The tip test runs 1 + 10 frames (1.1 s) while the tip is
        /// open and 15 more (2.6 s in all) once it is closed, bracketing its two seconds.
        /// </summary>
        static void RunFrames(int count, float deltaTime = 0.1f)
        {
            for (int i = 0; i < count; i++)
                EngineHost.Frame(deltaTime);
        }

        /// <summary>A restart that keeps the data folder: the log subscription goes with the engine.</summary>
        void Restart()
        {
            EngineHost.Reset();
            Application.logMessageReceivedThreaded += OnLog;
        }

        // ---- saved data ---------------------------------------------------------------------------------

        [Fact]
        public void SavedValuesListsAndObjectsSurviveARestart()
        {
            // DateTime equality compares ticks and ignores Kind, so only the local ticks have to
            // survive the round trip.
            var lastTime = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Local);
            PPE.SetInt("MerchandiseModule_BuyPass", 3, false);
            PPE.SetLong("LittleGameTimeStamp", 1700000000123L, false);
            PPE.SetFloat("GameTime", 12.5f, false);
            PPE.SetBool("HangUpModule_Open", true, false);
            PPE.SetDateTime("HangUpModule_LastTime", lastTime, false);
            PPE.SetIntList("UnlockItemId", new List<int> { 101, 102, 205 }, false);
            // Objects are read back with "as", so a different type after reload yields null and
            // fails the equality checks.
            PPE.SetObject("GarbageData", new HashSet<string> { "garbage_1", "garbage_7" }, false);
            PPE.SetObject("MerchandiseBuyItemTimes", new Dictionary<int, int> { { 101, 2 }, { 205, 1 } }, false);
            // One Save writes every value set with save = false above.
            PPE.Save();

            Restart();

            Assert.Equal(3, PPE.GetInt("MerchandiseModule_BuyPass", 0));
            Assert.Equal(1700000000123L, PPE.GetLong("LittleGameTimeStamp", 0L));
            Assert.Equal(12.5f, PPE.GetFloat("GameTime", 0f));
            Assert.True(PPE.GetBool("HangUpModule_Open"));
            Assert.Equal(lastTime, PPE.GetDateTime("HangUpModule_LastTime"));
            Assert.Equal(new List<int> { 101, 102, 205 }, PPE.GetIntList("UnlockItemId"));
            var garbage = PPE.GetObject("GarbageData") as HashSet<string>;
            Assert.Equal(new HashSet<string> { "garbage_1", "garbage_7" }, garbage);
            var times = PPE.GetObject("MerchandiseBuyItemTimes", null) as Dictionary<int, int>;
            Assert.Equal(new Dictionary<int, int> { { 101, 2 }, { 205, 1 } }, times);
        }

        // save = true writes to disk at once; save = false leaves the value to the next Save().
        [Fact]
        public void OnlySavedWritesSurviveARestart()
        {
            // The save argument is left at its default, and this value survives the restart while
            // the save = false one reads back as 0.
            PPE.SetInt("NPCItem_ForGustBtn", 2);
            PPE.SetInt("LittleGameTimes", 5, false);

            Restart();

            Assert.Equal(2, PPE.GetInt("NPCItem_ForGustBtn", 0));
            Assert.Equal(0, PPE.GetInt("LittleGameTimes", 0));
        }

        // ---- asset loading ------------------------------------------------------------------------------

        // An asset path names the same asset with or without "ABAsset/"; without an extension it is a prefab.
        [Fact]
        public void AssetPathsAreAddressedUnderAssetsABAsset()
        {
            var fx = new GameObject("FX_ty_cityglow");
            EngineHost.Register("Assets/ABAsset/MainScene/Fx/FX_ty_cityglow.prefab", fx);

            // With and without "ABAsset/", and without the extension, all three spellings resolve
            // to the registered object; a different extension finds nothing.
            Assert.Same(fx, AssetLoaderUtil.LoadAsset<GameObject>("MainScene/Fx/FX_ty_cityglow.prefab"));
            Assert.Same(fx, AssetLoaderUtil.LoadAsset<GameObject>("ABAsset/MainScene/Fx/FX_ty_cityglow.prefab"));
            Assert.Same(fx, AssetLoaderUtil.LoadAsset<GameObject>("ABAsset/MainScene/Fx/FX_ty_cityglow"));
            Assert.Null(AssetLoaderUtil.LoadAsset<GameObject>("MainScene/Fx/FX_ty_cityglow.controller"));
        }

        // GameObjectLoader keeps its clones, not the prefab: destroying them all leaves the prefab, and the
        // last clone destroyed releases the path's handle (destroying them all after that does nothing); two
        // requests made together get a clone each.
        [Fact]
        public void TheLoaderDestroysItsClonesAndReleasesThePathWithTheLast()
        {
            const string path = "MainScene/Fx/FX_ui_saozhou.prefab";
            var prefab = new GameObject("FX_ui_saozhou");
            EngineHost.Register("Assets/ABAsset/" + path, prefab);

            // The first clone is loaded synchronously and removed by DestroyAllGameObjectsByPath.
            // Then two asynchronous requests in the same frame each receive a clone after two
            // frames, and the handle comes from the first callback.
            GameObject first = DalneFen.GameObjectLoader.GetGameObjectSync(path);
            DalneFen.GameObjectLoader.DestroyAllGameObjectsByPath(path);
            int handle = 0;
            GameObject second = null, third = null;
            DalneFen.GameObjectLoader.GetGameObjectAsync(path, (h, go) => { handle = h; second = go; });
            DalneFen.GameObjectLoader.GetGameObjectAsync(path, (h, go) => third = go);
            RunFrames(2);
            DalneFen.GameObjectLoader.DestroyGameObject(path, second);
            // With one clone destroyed, the handle's loader data remains because the other clone
            // still lives.
            Assert.NotNull(DalneFen.AASAssets.AAS.GetLoaderData<GameObject>(handle));
            DalneFen.GameObjectLoader.DestroyGameObject(path, third);
            DalneFen.GameObjectLoader.DestroyAllGameObjectsByPath(path);
            // One frame lets Unity finish the destroys; the object bool checks then show all three
            // clones gone and the prefab intact.
            RunFrames(1);

            Assert.False(first);
            Assert.False(second);
            Assert.False(third);
            Assert.True(prefab);
            Assert.Null(DalneFen.AASAssets.AAS.GetLoaderData<GameObject>(handle));
        }

        // ---- messages -----------------------------------------------------------------------------------

        [Fact]
        public void AListenerRemovedDuringABroadcastIsStillCalledByItButNotByTheNext()
        {
            const string message = "FrameworkTests_Removed";
            var calls = new List<string>();
            // The first listener removes the second during broadcast 1, and the second is still
            // called in that broadcast but not in broadcast 2. Messenger is used through static
            // calls, so the test removes its remaining listener at the end.
            Action<int, List<string>, int, int> second = (group, npcs, result, value) => calls.Add("second " + group);
            Action<int, List<string>, int, int> first = (group, npcs, result, value) =>
            {
                calls.Add("first " + group);
                Messenger.RemoveListener(message, second);
            };
            Messenger.AddListener(message, first);
            Messenger.AddListener(message, second);

            Messenger.Broadcast(message, 1, new List<string> { "npc" }, 0, 0);
            Messenger.Broadcast(message, 2, new List<string> { "npc" }, 0, 0);

            Assert.Equal(new[] { "first 1", "second 1", "first 2" }, calls);
            Messenger.RemoveListener(message, first);
        }

        [Fact]
        public void RemovingAListenerThatWasNeverAddedDoesNothing()
        {
            const string message = "FrameworkTests_NeverAdded";
            var calls = new List<int>();
            Action<int> listener = id => calls.Add(id);

            // A new lambda was never added, so removing it, before any listener and again after
            // one is added, logs no error and leaves the real listener in place.
            Messenger.RemoveListener<int>(message, id => { });
            Messenger.Broadcast(message, 1);
            Messenger.AddListener(message, listener);
            Messenger.RemoveListener<int>(message, id => { });
            Messenger.Broadcast(message, 2);

            Assert.Equal(new[] { 2 }, calls);
            Assert.Empty(m_errors);
            Messenger.RemoveListener(message, listener);
        }

        [Fact]
        public void ABroadcastWithOtherArgumentTypesIsLoggedAndCallsNoListener()
        {
            const string message = "FrameworkTests_Mismatch";
            var calls = new List<bool>();
            Action<bool> listener = hide => calls.Add(hide);
            Messenger.AddListener(message, listener);

            // The listener takes a bool and the broadcast sends an int: an error naming the
            // message is logged and the listener is not called.
            Messenger.Broadcast(message, 1);

            Assert.Empty(calls);
            Assert.Contains(m_errors, e => e.Contains(message));
            Messenger.RemoveListener(message, listener);
        }

        // ---- panels -------------------------------------------------------------------------------------

        static void RegisterTopTipPrefab()
        {
            // Builds the TopTip prefab in memory, a RectTransform with a TopTipPanel whose tipText
            // is the Text on a child, and registers it at the UI prefab path.
            var prefab = new GameObject("TopTip");
            prefab.AddComponent<RectTransform>();
            var panel = prefab.AddComponent<TopTipPanel>();
            var text = new GameObject("Text");
            text.transform.SetParent(prefab.transform, false);
            panel.tipText = text.AddComponent<Text>();
            EngineHost.Register("Assets/ABAsset/UI/Prefab/TopTip.prefab", prefab);
        }

        // The tip's window opens at once; its view is built on a later frame and shows the text set
        // after the window opened; the tip closes after two seconds.
        [Fact]
        public void ASystemTipShowsItsTextInTheTopLayerForAWhile()
        {
            RegisterTopTipPrefab();
            // Panels in this test load their prefab through this agent.
            UIRoot.Instance.loadAssetAsyncAgent = new LoadAASAsyncAgent();

            TopTip.ShowSysTip("Not enough gold");

            UIWindow window = UIRoot.Instance.GetUIWindowInLayer("TopTip", -1, "Top");
            Assert.NotNull(window);
            Assert.Null(window.viewBehaviour);
            RunFrames(1);
            var view = Assert.IsType<TopTipPanel>(window.viewBehaviour);
            Assert.Same(window, view.uiWindow);
            Assert.Equal("Not enough gold", view.tipText.text);
            RunFrames(10);
            Assert.Same(window, UIRoot.Instance.GetUIWindowInLayer("TopTip", -1, "Top"));
            RunFrames(15);
            Assert.Null(UIRoot.Instance.GetUIWindowInLayer("TopTip", -1, "Top"));
        }

        [Fact]
        public void APanelWhosePrefabCantBeLoadedStaysOpenWithoutAView()
        {
            UIRoot.Instance.loadAssetAsyncAgent = new LoadAASAsyncAgent();

            // No prefab is registered for FullScreenMask here, so after two frames the window is
            // still open with no view and UIRoot has logged an error naming the panel.
            UIWindow window = OhayooUGUI.GetOrOpenPanelUIWindow("FullScreenMask", "Top");
            RunFrames(2);

            Assert.Same(window, UIRoot.Instance.GetUIWindowInLayer("FullScreenMask", -1, "Top"));
            Assert.Null(window.viewBehaviour);
            Assert.Contains(m_errors, e => e.StartsWith("UIRoot") && e.Contains("FullScreenMask"));
        }

        // One window per key and layer: opening it again gives the same window, and one close closes it.
        [Fact]
        public void OpeningAnOpenPanelGivesItsWindowAndOneCloseClosesIt()
        {
            UIWindow first = OhayooUGUI.GetOrOpenPanelUIWindow("FullScreenMask", "Top");
            UIWindow again = OhayooUGUI.GetOrOpenPanelUIWindow("FullScreenMask", "Top");
            UIWindow normal = OhayooUGUI.GetOrOpenPanelUIWindow("FullScreenMask", "Normal");

            OhayooUGUI.ClosePanelUIWindow("FullScreenMask", -1, "Top");
            // The second close, on a window already closed, has no effect, and the Normal layer's
            // window stays open.
            OhayooUGUI.ClosePanelUIWindow("FullScreenMask", -1, "Top");

            Assert.Same(first, again);
            Assert.NotSame(first, normal);
            Assert.Null(UIRoot.Instance.GetUIWindowInLayer("FullScreenMask", -1, "Top"));
            Assert.Same(normal, UIRoot.Instance.GetUIWindowInLayer("FullScreenMask", -1, "Normal"));
        }

        [Fact]
        public void APanelClosedBeforeItsPrefabLoadedGetsNoView()
        {
            RegisterTopTipPrefab();
            UIRoot.Instance.loadAssetAsyncAgent = new LoadAASAsyncAgent();

            UIWindow window = OhayooUGUI.GetOrOpenPanelUIWindow("TopTip", "Top");
            // The window is closed before any frame runs; after two frames it is destroyed and no
            // TopTipPanel exists in the scene.
            window.CloseMyself();
            RunFrames(2);

            Assert.False(window);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<TopTipPanel>());
        }

        // The dialog queue shows one dialog at a time; a priority 0 dialog asked for while one is open is dropped.
        [Fact]
        public void ALowPriorityDialogAskedForWhileOneIsOpenIsDropped()
        {
            var shown = new List<string>();
            var queue = Ohayoo.Merge.DialogQueue.DialogQueue.Instance;

            // The priority 1 dialog is shown after one frame. The priority 0 request made while it
            // is open never shows, even after the close and two more frames, and the queue ends
            // empty.
            queue.AddShowDialogRequest(1, () => shown.Add("first"));
            RunFrames(1);
            queue.AddShowDialogRequest(0, () => shown.Add("low"));
            queue.OnDialogClose();
            RunFrames(2);

            Assert.Equal(new List<string> { "first" }, shown);
            Assert.True(queue.IsEmpty);
        }
    }
}
