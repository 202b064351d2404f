/*
 * Game module that holds the sound and music switches. Init loads them, each Refresh method flips
 * one switch and writes the whole object back under the same key, and the Is methods read the
 * current values. Init must run first, because every other member reads m_settingData.
 */
using UnityEngine;
using ZalvaNor.Game;

public class SettingModule : GameModuleBase
{
    private SettingData m_settingData;

    public override void Init()
    {
        base.Init();
        m_settingData = SettingData.Load();
    }

    public void RefreshSoundState()
    {
        m_settingData.isSoundOn = !m_settingData.isSoundOn;
        SaveSettingData();
    }

    public void RefreshMusicState()
    {
        m_settingData.isMusicOn = !m_settingData.isMusicOn;
        // Music reacts at once: off stops the current track and on starts background music. If no
        // AudioModule is found, only that step is skipped, and the flag still flips and is saved.
        AudioModule audioModule = ZalvaNor.Game.Game.Instance.GetModule<AudioModule>();
        if (!m_settingData.isMusicOn)
        {
            if (audioModule != null)
            {
                audioModule.StopMusic();
            }
        }
        else
        {
            if (audioModule != null)
            {
                audioModule.PlayBackgroundMusic();
            }
        }

        SaveSettingData();
    }

    public bool IsSoundOn()
    {
        return m_settingData.isSoundOn;
    }

    public bool IsMusicOn()
    {
        return m_settingData.isMusicOn;
    }

    private void SaveSettingData()
    {
        ZBS.PPE.SetObject(SettingData.SaveKey, m_settingData, false);
    }
}
