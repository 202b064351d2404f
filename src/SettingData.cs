/*
 * Serializable sound and music switches stored under SaveKey; Load passes SaveKey and a default
 * instance with both switches on to ZBS.PPE.GetObject.
 */
using System;
using ZalvaNor.Game;

[Serializable]
public class SettingData
{
    /// <summary>
    /// 默认配置
    /// </summary>
    private static readonly SettingData m_defaultSettingData;
    public bool isSoundOn;
    public bool isMusicOn;

    static SettingData()
    {
        m_defaultSettingData = new SettingData();
        m_defaultSettingData.isSoundOn = true;
        m_defaultSettingData.isMusicOn = true;
    }

    public static string SaveKey => "SettingData";

    public static SettingData Load()
    {
        // The as cast yields null if the returned object is not a SettingData.
        return ZBS.PPE.GetObject(SaveKey, m_defaultSettingData) as SettingData;
    }
}
