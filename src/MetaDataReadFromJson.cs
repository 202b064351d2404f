using System;
using System.Collections.Generic;
using System.Reflection;
using Game.Framework;
using LitJson;
using UnityEngine;

/// <summary>
/// Reads the config tables into MetaDataManager. Each table is a TextAsset at
/// ABAsset/Config/&lt;Table&gt;.json holding a JSON array of rows whose keys are the row class's field
/// names. All tables load asynchronously; LoadConfigFinish gets (false, fraction done) after each
/// table and (true, 1f) once after the last one, always on a later frame than the call that started
/// the load.
/// </summary>
public static class MetaDataReadFromJson
{
    private const string CONFIG_PATH = "ABAsset/Config/{0}.json";

    /// <summary>
    /// (false, 0..1) while loading, (true, 1f) once every table is in. A table that can't be loaded
    /// is logged and left empty; the end is reported all the same.
    /// </summary>
    public static Action<bool, float> LoadConfigFinish;

    private static int m_tableCount;
    private static int m_loadedCount;

    public static void LoadAll(MetaDataManager data)
    {
        m_loadedCount = 0;
        m_tableCount = 0;
        LoadTable("NPCOrder", data.NPCOrder_Map, r => r.Id);
        LoadTable("NPCConfig", data.NPCConfig_Map, r => r.Id);
        LoadTable("NPCTrigger", data.NPCTrigger_Map, r => r.Id);
        LoadTable("AIModel", data.AIModel_Map, r => r.Id);
        LoadTable("State", data.State_Map, r => r.Id);
        LoadTable("Item", data.Item_Map, r => r.Id);
        LoadTable("Decoration", data.Decoration_Map, r => r.Id);
        LoadTable("EEDialog", data.EEDialog_Map, r => r.Id);
        LoadTable("Audio", data.Audio_Map, r => r.ID);
        LoadTable("ConstConfig", data.ConstConfig_Map, r => r.Id);
        LoadTable("String", data.String_Map, r => r.Id);
        LoadTable("AddLead", data.AddLead_Map, r => r.Id);
        LoadTable("Dialog", data.Dialog_Map, r => r.Id);
    }

    private static void LoadTable<T>(string table, Dictionary<int, T> map, Func<T, int> getId)
    {
        map.Clear();
        // Every table is counted before the first one can arrive, since loads finish on a later
        // frame.
        m_tableCount++;
        AssetLoaderUtil.LoadAssetAsync<TextAsset>(string.Format(CONFIG_PATH, table), (asset, succ, path) =>
        {
            if (succ)
            {
                ReadRows(asset.text, map, getId);
            }
            else
            {
                Debug.LogError("配置表加载失败: " + path);
            }
            OnTableLoaded();
        });
    }

    /// <summary>
    /// Rows go in in file order. List fields a row leaves out become empty lists, so callers can
    /// read Count.
    /// </summary>
    private static void ReadRows<T>(string json, Dictionary<int, T> map, Func<T, int> getId)
    {
        List<T> rows = JsonMapper.ToObject<List<T>>(json);
        if (rows == null)
        {
            return;
        }

        List<FieldInfo> listFields = new List<FieldInfo>();
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
            {
                listFields.Add(field);
            }
        }

        foreach (T row in rows)
        {
            foreach (FieldInfo field in listFields)
            {
                if (field.GetValue(row) == null)
                {
                    field.SetValue(row, Activator.CreateInstance(field.FieldType));
                }
            }

            map.Add(getId(row), row);
        }
    }

    private static void OnTableLoaded()
    {
        m_loadedCount++;
        LoadConfigFinish?.Invoke(false, (float)m_loadedCount / m_tableCount);
        if (m_loadedCount == m_tableCount)
        {
            LoadConfigFinish?.Invoke(true, 1f);
        }
    }
}
