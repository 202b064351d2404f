using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The config tables: loading them as the boot does, the rows they hold, and the text lookup.</summary>
    public class ConfigTests : System.IDisposable
    {
        readonly List<string> m_reports = new List<string>();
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

        /// <summary>The two calls of EntryPoint.InitConfi.</summary>
        void StartLoad()
        {
            Data.Inited();
            MetaDataReadFromJson.LoadConfigFinish = (result, percent) => m_reports.Add(result + ":" + percent.ToString("0.00", CultureInfo.InvariantCulture));
        }

        void RunUntilLoaded()
        {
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
                string file = Path.Combine(EngineHost.ContentRoot, "Assets/ABAsset/Config", map.Key + ".json");
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                    Assert.True(doc.RootElement.GetArrayLength() == map.Value.Count, map.Key);
            }
        }

        [Fact]
        public void RowsReadBackKeyedByIdInFileOrderWithTheListsTheyLeaveOutEmpty()
        {
            LoadAsTheBootDoes();

            ConfigToolGenerator.NPCOrder order = Data.NPCOrder_Map[100001];
            Assert.Equal(new[] { 1, 1, 1000, 1 }, new[] { order.Type, order.NPC, order.PreChat, order.AIModel });

            ConfigToolGenerator.NPCConfig npc = Data.NPCConfig_Map[order.NPC];
            Assert.Equal("Amy", npc.Name);
            Assert.Equal(new List<int> { 101, 3 }, npc.BuyList1);
            Assert.Empty(npc.BuyList27);

            ConfigToolGenerator.Item item = Data.Item_Map[103];
            Assert.Equal(new List<int> { 100, 1 }, item.DialogNPC);
            Assert.Empty(item.ActParam);
            Assert.Equal(204, item.PreDecID);

            ConfigToolGenerator.Decoration counter = Data.Decoration_Map[201];
            Assert.Equal(new[] { 3, -1, -1 }, new[] { counter.Classtype, counter.InClassOrder, counter.PreDecID });
            Assert.Empty(counter.UnlockFxParam);

            ConfigToolGenerator.State patrol = Data.State_Map[1];
            Assert.Equal(new List<float> { -3f, -1f, 1f }, patrol.Param4);
            Assert.Empty(patrol.Param13);
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, Data.State_Map.Keys);

            Assert.Equal("BGM_Shop", Data.Audio_Map[1001].Resource);
        }

        [Fact]
        public void StringTableFillsArgumentsAndReturnsAnUnknownTidAsIs()
        {
            LoadAsTheBootDoes();
            ZalvaNor.Game.OStringTable.Dispose();

            Assert.Equal("Sells for 8", ZalvaNor.Game.OStringTable.GetString(ZalvaNor.Game.StringKey.TID_PRICE_SELL, "8"));
            Assert.Equal("TID_NOT_IN_TABLE", ZalvaNor.Game.OStringTable.GetString("TID_NOT_IN_TABLE"));
        }
    }
}
