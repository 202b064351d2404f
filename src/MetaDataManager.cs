/*
 * Holds one dictionary per config table for the rest of the game to read. Init creates the empty
 * maps, and Inited hands this manager to MetaDataReadFromJson.LoadAll, which fills each map as its
 * table arrives. Dispose empties the maps but keeps the same objects. A map read before
 * LoadConfigFinish reports the end may still be empty.
 */
using System.Collections.Generic;

/// <summary>
/// The config tables, one map per table keyed by the row Id (Audio by ID), rows in file order.
/// The maps are empty until MetaDataReadFromJson has filled them.
/// </summary>
public class MetaDataManager : Singleton<MetaDataManager>
{
    public Dictionary<int, ConfigToolGenerator.NPCOrder> NPCOrder_Map { get; private set; }
    public Dictionary<int, ConfigToolGenerator.NPCConfig> NPCConfig_Map { get; private set; }
    public Dictionary<int, ConfigToolGenerator.NPCTrigger> NPCTrigger_Map { get; private set; }
    public Dictionary<int, ConfigToolGenerator.AIModel> AIModel_Map { get; private set; }
    public Dictionary<int, ConfigToolGenerator.State> State_Map { get; private set; }
    public Dictionary<int, ConfigToolGenerator.Item> Item_Map { get; private set; }
    public Dictionary<int, ConfigToolGenerator.Decoration> Decoration_Map { get; private set; }
    public Dictionary<int, ConfigToolGenerator.EEDialog> EEDialog_Map { get; private set; }
    /// <summary>
    /// Keyed by the row's ID field rather than Id, as LoadAll reads it with r =&gt; r.ID.
    /// </summary>
    public Dictionary<int, ConfigToolGenerator.Audio> Audio_Map { get; private set; }
    public Dictionary<int, ConfigToolGenerator.ConstConfig> ConstConfig_Map { get; private set; }
    public Dictionary<int, ConfigToolGenerator.String> String_Map { get; private set; }
    public Dictionary<int, ConfigToolGenerator.AddLead> AddLead_Map { get; private set; }

    /// <summary>
    /// 对话表，每行一句；DialogueModule 由此建对话树（组ID = 第一句的Id，ResultParam1 = 下一句的Id）
    /// </summary>
    public Dictionary<int, ConfigToolGenerator.Dialog> Dialog_Map { get; private set; }

    /// <summary>
    /// Must run before Inited or Dispose: until then every map is null, and both call Clear on the
    /// maps.
    /// </summary>
    public override void Init()
    {
        NPCOrder_Map = new Dictionary<int, ConfigToolGenerator.NPCOrder>();
        NPCConfig_Map = new Dictionary<int, ConfigToolGenerator.NPCConfig>();
        NPCTrigger_Map = new Dictionary<int, ConfigToolGenerator.NPCTrigger>();
        AIModel_Map = new Dictionary<int, ConfigToolGenerator.AIModel>();
        State_Map = new Dictionary<int, ConfigToolGenerator.State>();
        Item_Map = new Dictionary<int, ConfigToolGenerator.Item>();
        Decoration_Map = new Dictionary<int, ConfigToolGenerator.Decoration>();
        EEDialog_Map = new Dictionary<int, ConfigToolGenerator.EEDialog>();
        Audio_Map = new Dictionary<int, ConfigToolGenerator.Audio>();
        ConstConfig_Map = new Dictionary<int, ConfigToolGenerator.ConstConfig>();
        String_Map = new Dictionary<int, ConfigToolGenerator.String>();
        AddLead_Map = new Dictionary<int, ConfigToolGenerator.AddLead>();
        // DialogueModule builds its trees from this map only in its Init, so rows that arrive
        // later are not in those trees.
        Dialog_Map = new Dictionary<int, ConfigToolGenerator.Dialog>();
    }

    /// <summary>
    /// Starts loading every table and returns at once; MetaDataReadFromJson.LoadConfigFinish
    /// reports the progress and the end on later frames.
    /// </summary>
    public void Inited()
    {
        // LoadAll clears each map before starting its load, so calling this again leaves the maps
        // empty until the new rows arrive.
        MetaDataReadFromJson.LoadAll(this);
    }

    /// <summary>
    /// References that callers already hold see the emptied maps, and a later Inited refills these
    /// same objects.
    /// </summary>
    public override void Dispose()
    {
        NPCOrder_Map.Clear();
        NPCConfig_Map.Clear();
        NPCTrigger_Map.Clear();
        AIModel_Map.Clear();
        State_Map.Clear();
        Item_Map.Clear();
        Decoration_Map.Clear();
        EEDialog_Map.Clear();
        Audio_Map.Clear();
        ConstConfig_Map.Clear();
        String_Map.Clear();
        AddLead_Map.Clear();
        Dialog_Map.Clear();
    }
}
