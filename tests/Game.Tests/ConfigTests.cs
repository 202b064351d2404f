/*
 * Checks the config tables the way the boot loads them. StartLoad begins the load and records each
 * progress report as text. RunUntilLoaded then pumps engine frames until the final "True:1.00"
 * report arrives, so StartLoad must come first. The tests then check the report sequence, that no
 * error or exception was logged from any thread, that each table's size matches its JSON file, and
 * how the text lookup behaves. The constructor resets the engine and subscribes to log messages,
 * and Dispose unsubscribes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The config tables: loading them as the boot does, and the text lookup.</summary>
    public class ConfigTests : System.IDisposable
    {
        /// <summary>
        /// Each progress report as "result:percent", with the percent at two decimals in invariant
        /// culture, e.g. "False:0.08".
        /// </summary>
        readonly List<string> m_reports = new List<string>();
        /// <summary>
        /// Messages logged as Error or Exception while the test runs, from any thread, since the
        /// threaded log event is used.
        /// </summary>
        readonly List<string> m_errors = new List<string>();

        public ConfigTests()
        {
            EngineHost.Reset();
            Application.logMessageReceivedThreaded += OnLog;
        }

        public void Dispose()
        {
            Application.logMessageReceivedThreaded -= OnLog;
        }

        void OnLog(string message, string stackTrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception)
                m_errors.Add(message);
        }

        MetaDataManager Data { get { return Singleton<MetaDataManager>.instance; } }

        /// <summary>The two calls of EntryPoint.InitConfig.</summary>
        void StartLoad()
        {
            Data.Inited();
            // The callback is set after Inited, and the first test asserts no report exists until
            // frames run, so every report comes from a frame. Invariant culture keeps the decimal
            // point fixed so the strings match on any locale.
            MetaDataReadFromJson.LoadConfigFinish = (result, percent) => m_reports.Add(result + ":" + percent.ToString("0.00", CultureInfo.InvariantCulture));
        }

        void RunUntilLoaded()
        {
            // At most 20 frames of 0.02 s, stopping as soon as the final report appears; a load
            // that never finishes ends the loop and leaves the assertions to fail rather than
            // hang.
            for (int i = 0; i < 20 && !m_reports.Contains("True:1.00"); i++)
                EngineHost.Frame(0.02f);
        }

        void LoadAsTheBootDoes()
        {
            StartLoad();
            RunUntilLoaded();
        }

        [Fact]
        public void LoadingReportsEachTableThenFinishesOnceAndEveryFileParses()
        {
            StartLoad();
            Assert.Empty(m_reports);
            RunUntilLoaded();

            var expected = new List<string>();
            // One report per table, 13 in all, at i/13 rounded: i = 1 gives 0.0769, shown as
            // "0.08"; i = 13 gives "False:1.00", which still comes before "True:1.00".
            for (int i = 1; i <= 13; i++)
                expected.Add("False:" + (i / 13f).ToString("0.00", CultureInfo.InvariantCulture));
            expected.Add("True:1.00");
            Assert.Equal(expected, m_reports);
            Assert.Empty(m_errors);

            var maps = new Dictionary<string, ICollection>
            {
                { "NPCOrder", Data.NPCOrder_Map }, { "NPCConfig", Data.NPCConfig_Map }, { "NPCTrigger", Data.NPCTrigger_Map },
                { "AIModel", Data.AIModel_Map }, { "State", Data.State_Map }, { "Item", Data.Item_Map },
                { "Decoration", Data.Decoration_Map }, { "EEDialog", Data.EEDialog_Map }, { "Audio", Data.Audio_Map },
                { "ConstConfig", Data.ConstConfig_Map }, { "String", Data.String_Map }, { "AddLead", Data.AddLead_Map },
                { "Dialog", Data.Dialog_Map },
            };
            foreach (var map in maps)
            {
                // Each config file's root is a JSON array whose element count must equal the
                // loaded map's count; the map name is the assertion message, so a failure names
                // the table.
                string file = Path.Combine(EngineHost.ContentRoot, "Assets/ABAsset/Config", map.Key + ".json");
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                    Assert.True(doc.RootElement.GetArrayLength() == map.Value.Count, map.Key);
            }
        }

        [Fact]
        public void StringTableFillsArgumentsAndReturnsAnUnknownTidAsIs()
        {
            LoadAsTheBootDoes();
            // The lookups below run after the text table's Dispose, so they must still give these
            // results once it has been disposed.
            ZalvaNor.Game.OStringTable.Dispose();

            // "8" fills the argument of the TID_PRICE_SELL text, while a tid not in the table
            // comes back unchanged.
            Assert.Equal("Sells for 8", ZalvaNor.Game.OStringTable.GetString(ZalvaNor.Game.StringKey.TID_PRICE_SELL, "8"));
            Assert.Equal("TID_NOT_IN_TABLE", ZalvaNor.Game.OStringTable.GetString("TID_NOT_IN_TABLE"));
        }
    }
}
