/*
 * Runs the game without a window for a set number of frames and logs how a new game starts. Main
 * points the engine at the build folder and registers the start content and boot scene, all before
 * the first frame. It then steps the engine at a fixed 1/30 s per frame. After each step,
 * Watch.Look polls the game's singletons and UI objects and prints each milestone once. Watch
 * keeps its flags and last-seen texts across calls, so frames that change nothing print nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Ohayoo.Merge.Tutorial;
using Ohayoo.RDCenter.uGUI;
using RDCenter;
using UnityEngine;
using UnityEngine.UI;
using ZalvaNor.Game;

/// <summary>
/// The start: plays the engine's part for the game. It points the engine stand-in at the content
/// folder, registers the content a new game loads and builds the boot scene (StartContent), runs
/// frames and prints what the game does: the start, the HUD panels opened, the tutorial step shown,
/// then the shop's state. Prefabs and art that the game loads later are engine content not held here.
/// </summary>
public static class Program
{
    /// <summary>
    /// At this step the default 600 frames make 20 s.
    /// </summary>
    const float FrameTime = 1f / 30f;

    public static int Main(string[] args)
    {
        // The first argument, if given, must be a plain integer or int.Parse throws. Zero or a
        // negative count runs no frames.
        int frames = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 600;

        EngineHost.ContentRoot = AppContext.BaseDirectory;
        StartContent.RegisterStart();
        StartContent.BuildBootScene();

        Console.WriteLine("[start] " + frames + " frames of " + FrameTime.ToString("0.###", CultureInfo.InvariantCulture) + " s");
        var watch = new Watch();
        for (int i = 0; i < frames; i++)
        {
            EngineHost.Frame(FrameTime);
            // Look runs after the frame, so it sees that frame's results; i is only used in the
            // log line.
            watch.Look(i);
        }
        Console.WriteLine("[start] done after " + frames + " frames (" + Whole(Time.time) + " s of game time)");
        return 0;
    }

    /// <summary>Prints each step of the start once, then the shop's state every ten seconds.</summary>
    class Watch
    {
        string m_progress, m_step;
        /// <summary>
        /// One-shot flags, each set in the same step that prints its line.
        /// </summary>
        bool m_config, m_sdk, m_shop, m_modules, m_closed;
        /// <summary>
        /// Add returns false for a key already reported, so each panel prints once.
        /// </summary>
        readonly HashSet<string> m_panels = new HashSet<string>();
        /// <summary>
        /// Checked with ReferenceEquals because Unity's == calls a destroyed object null. The kept
        /// reference lets !m_view below detect that the screen was destroyed.
        /// </summary>
        LoadingView m_view;
        /// <summary>
        /// Game time in seconds at which the next shop report is due.
        /// </summary>
        int m_nextReport = 10;

        public void Look(int frame)
        {
            // Null until the "Shop" scene has created Game.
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
            // The progress text, e.g. "60%", becomes 60 after TrimEnd and passes the test below.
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
            // Reflection over every module type; it runs each frame until at least one module is
            // found.
            if (!m_modules && game != null && Modules(game).Count > 0)
            {
                m_modules = true;
                Console.WriteLine("[start] modules started: " + string.Join(", ", Modules(game).Select(m => m.GetType().Name)));
            }
            foreach (var (key, layer) in new[] { ("MainPanel", "Normal"), ("BalancePanel", "Top") })
            {
                UIWindow window = game != null ? UIRoot.Instance.GetUIWindowInLayer(key, -1, layer) : null;
                // Only a panel whose view has been built counts as open.
                if (window != null && window.viewBehaviour != null && m_panels.Add(key))
                    Console.WriteLine("[start] " + key + " open");
            }
            // m_modules is set only when game was non-null, so game is safe to use here.
            TutorialModule tutorials = m_modules ? game.GetModule<TutorialModule>() : null;
            TutorialDialog dialog = tutorials != null && tutorials._tutorialView != null ? tutorials._tutorialView.DialogBox : null;
            string step = dialog != null && dialog.gameObject.activeInHierarchy ? dialog.contentText.text : null;
            if (step != null && step != m_step)
                Console.WriteLine("[tutorial] " + tutorials.CurrentTutorial + ": " + step);
            // Reset to null while the dialog is hidden, so the same text shown again later prints
            // again.
            m_step = step;
            if (m_modules && Time.time >= m_nextReport)
            {
                // Raised by 10 rather than set from Time.time, so reports stay on multiples of
                // ten: a report at 10.03 s sets the next to 20.
                m_nextReport += 10;
                BalanceModule balance = game.GetModule<BalanceModule>();
                NPCModule npcs = game.GetModule<NPCModule>();
                Console.WriteLine("[shop] " + Whole(Time.time) + " s: gold " + balance.GetCurrency(BalanceModule.ECurrencyType.eCT_Gold)
                    + ", shopkeeper " + (npcs.ShopKeeper != null ? npcs.ShopKeeper.stateMachine.currentState.name : "not placed")
                    + ", play time " + Whole(game.TotalGameTime) + " s");
            }
        }

        /// <summary>
        /// Calls the generic GetModule once for each non-abstract GameModuleBase subclass in that
        /// assembly and keeps the ones the game returns.
        /// </summary>
        static List<GameModuleBase> Modules(ZalvaNor.Game.Game game)
        {
            MethodInfo get = typeof(ZalvaNor.Game.Game).GetMethod("GetModule");
            return typeof(GameModuleBase).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(GameModuleBase)) && !t.IsAbstract)
                .Select(t => (GameModuleBase)get.MakeGenericMethod(t).Invoke(game, null))
                .Where(m => m != null).ToList();
        }
    }

    static int Whole(float value)
    {
        // Math.Round rounds halves to even, so 12.5 gives 12.
        return (int)Math.Round(value);
    }
}
