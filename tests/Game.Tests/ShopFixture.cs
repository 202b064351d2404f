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
using static StartContent;

namespace Game.Tests
{
    /// <summary>
    /// The tests' host: a fresh or restarted engine, frames, errors, and the content of a new game from
    /// the start's StartContent (example/StartContent.cs). Never a class the game should hold. Areas
    /// add the content only their tests load in files ShopFixture.&lt;Area&gt;.cs of this partial class.
    /// </summary>
    public static partial class ShopFixture
    {
        public const float FrameTime = 1f / 30f;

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

        /// <summary>
        /// As StartShop on the engine as it is (e.g. after Restart, to read back saved data). With
        /// <paramref name="ads"/> the boot scene's OhayooSdkUtils is set as the editor sets it for a game
        /// that shows ads: the reward video and full-screen modules on (the SDK starts them after the config).
        /// </summary>
        public static ZalvaNor.Game.Game OpenShop(Action content = null, bool ads = false)
        {
            RegisterStart();
            content?.Invoke();
            BuildBootScene();
            OhayooSdkUtils.Instance.Ads_RewardVideo = ads;
            OhayooSdkUtils.Instance.Ads_FullScreen = ads;
            if (!RunUntil(ModulesStarted))
                throw new InvalidOperationException("The shop did not start: " + string.Join(" | ", Errors));
            return Game;
        }

        public static bool ModulesStarted()
        {
            return Game != null && Game.GetModule<OutsideShopModule>() != null;
        }
    }
}
