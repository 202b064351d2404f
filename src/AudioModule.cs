/*
 * Plays music and sound effects by audio ID. Each ID is looked up in the audio config table for
 * its resource and type, and the resource is handed to AudioController. Init must run first: it
 * fetches the settings module, builds the ambience counters and rolls the first cooldowns.
 * OnUpdate advances three timers. Ambience plays once its timer passes a random cooldown, and a
 * chat line waits for its resource to stop before a shopkeeper reply follows. NPC requests go
 * through PlaySound, which applies per-type cooldowns, one NPC voice at a time, a three-entry
 * no-repeat history and a per-ID cap on simultaneous copies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ClockStone;
using ConfigToolGenerator;
using UnityEngine;
using ZalvaNor.Game;

public class AudioModule : GameModuleBase
{
    private SettingModule m_settingModule;
    /// <summary>
    /// Audio ID to the instances started by PlaySound and not yet finished or evicted, oldest
    /// first. CheckCanPlay compares the count with the config MaxCount, and AddAudioMaxMap appends
    /// to it.
    /// </summary>
    private Dictionary<int, List<AudioObject>> maxCount_Map = new Dictionary<int, List<AudioObject>>();

    /// <summary>
    /// Time since the last ambience, type 3 and type 4 sounds is kept in the three *Time fields.
    /// Each grows by deltaTime in OnUpdate and is compared with a cooldown rolled by the matching
    /// Reset method.
    /// </summary>
    private float m_npcTime;
    private float m_backTime;
    private float m_npcCD;
    private float m_backCD;
    /// <summary>
    /// ID of the last started type 3 or 4 sound, or -1 before any. PlaySound holds back a new type
    /// 3 or 4 sound while this one's resource is still playing.
    /// </summary>
    private int m_oldNPCSoundID;
    private float m_mainNPCTime;
    private float m_mainNPCCD;

    /// <summary>
    /// Ambience (Type 2) audio ID to a play counter; counters start at 0 and count each start, so
    /// the least played entries are picked next.
    /// </summary>
    private Dictionary<int, int> m_backgroundSound;
    /// <summary>
    /// IDs of the last three type 3 sounds started, oldest at the front.
    /// GetNoRepeatInAndOutNPCSoundID leaves these out of its pick.
    /// </summary>
    private Queue<int> m_inAndOutNPCSound;
    /// <summary>
    /// Same three-entry history for type 4 sounds, read by GetOwerChatSoundID.
    /// </summary>
    private Queue<int> m_owerChatSound;
    /// <summary>
    /// Set when a type 3 sound starts with isChat. OnUpdate then waits for m_customChatSound to
    /// stop before playing the reply.
    /// </summary>
    private bool m_isChat;
    private string m_customChatSound;

    public override void Init()
    {
        base.Init();

        m_settingModule = ZalvaNor.Game.Game.Instance.GetModule<SettingModule>();
        
        m_oldNPCSoundID = -1;
        m_inAndOutNPCSound = new Queue<int>();
        m_owerChatSound = new Queue<int>();
        m_isChat = false;
        m_customChatSound = "";

        // Counters and cooldowns must exist before OnUpdate runs. Each Reset zeroes its timer, so
        // the first ambience and NPC sounds wait a full rolled cooldown.
        InitBackgroundSound();
        ResetBackCD();
        ResetNPCCD();
        ResetMainNPCCD();

        PlayBackgroundMusic();
    }

    public override void OnUpdate(float deltaTime)
    {
        base.OnUpdate(deltaTime);

        m_backTime += deltaTime;
        m_npcTime += deltaTime;
        m_mainNPCTime += deltaTime;

        // Once due, a pick is tried on every update until one actually starts. Only a started
        // ambience sound calls ResetBackCD, so while sound is off or the pick is already playing,
        // the timer stays past its cooldown.
        if (m_backTime >= m_backCD)
        {
            PlayBackgroundSound();
        }

        //店主的聊天保持音乐一段时间
        if (m_isChat && !AudioController.IsPlaying(m_customChatSound))
        {
            // This runs once per chat. PlayShopKeeperChat clears m_isChat first, and its own
            // PlaySound call passes no isChat, so the reply does not arm another reply.
            PlayShopKeeperChat();
        }
    }

	public void PlayBackgroundMusic()
    {
        // ID 1001 is looked up in the audio table like any other ID. Nothing plays if music is off
        // or it is already playing.
        PlayMusic(1001);
    }

    public void PlayBackgroundSound()
    {
        int minTimes = int.MaxValue;
        //播放次数最少的音乐
        List<int> playSounds = new List<int>();
        // Two passes: the first finds the lowest play count and the second gathers every ID at
        // that count. With counts {A:2, B:1, C:1}, minTimes is 1 and the candidates are B and C.
        foreach (var item in m_backgroundSound)
        {
            if(item.Value < minTimes)
            {
                minTimes = item.Value;
            }
        }

        foreach (var item in m_backgroundSound)
        {
            if(item.Value == minTimes)
            {
                playSounds.Add(item.Key);
            }
        }

        //随机播放
        int randomIndex = UnityEngine.Random.Range(0, playSounds.Count);

        // Integer Random.Range excludes its upper bound, so the index runs 0 to Count-1. The
        // chosen ID's counter rises only if PlaySound actually starts it.
        PlaySound(playSounds[randomIndex]);
    }

    /// <summary>
    /// 播放NPC相关声音
    /// </summary>
    public void PlayNPCSound(int npcID, string stateName)
    {
        // Maps the NPC state name to a sound; any other name plays nothing. On entering, the
        // OwerChat request is dropped by PlaySound if the first call started a type 3 or 4 sound
        // that is still playing.
        switch (stateName)
        {
            case "EnterAndPatrolState":
                PlayNPCIntoSound(npcID);
                PlayOwerChatSound(npcID);
                break;
            case "CheckOutState":
                PlayNPCShopSound(npcID);
                break;
            case "ParamLeaveState":
                PlayNPCLeaveSound(npcID);
                break;
            //调试用
            case "Chat":
                PlayNPCChatSound(npcID);
                break;
        }
    }

    public void PlayNPCShopSound(int npcID)
    {
        // An empty list plays nothing; otherwise one entry is chosen uniformly.
        if (MetaDataManager.instance.NPCConfig_Map[npcID].ShopAudio.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, MetaDataManager.instance.NPCConfig_Map[npcID].ShopAudio.Count);
            PlaySound(MetaDataManager.instance.NPCConfig_Map[npcID].ShopAudio[index]);
        }
    }

    public void PlayNPCChatSound(int npcID)
    {
        if (MetaDataManager.instance.NPCConfig_Map[npcID].ChatAudio.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, MetaDataManager.instance.NPCConfig_Map[npcID].ChatAudio.Count);
            // isChat has effect only when the chosen ID is type 3, where it arms the shopkeeper
            // reply in OnUpdate.
            PlaySound(MetaDataManager.instance.NPCConfig_Map[npcID].ChatAudio[index], false, true);
        }
    }

    public void PlayNPCIntoSound(int npcID)
    {
        // Returns -1 when every IntoAudio ID is in the recent history. For example, list [5,6,7]
        // with history [5,6,9] leaves only 7.
        int musicID = GetNoRepeatInAndOutNPCSoundID(MetaDataManager.instance.NPCConfig_Map[npcID].IntoAudio);
        if(musicID == -1)
        {
            return;
        }

        // haveCD puts the pick under the type 3 or 4 cooldown. A dropped sound is not added to the
        // history.
        PlaySound(musicID, true);
    }

    public void PlayOwerChatSound(int npcID)
    {
        if (MetaDataManager.instance.NPCConfig_Map[npcID].OwerChatTo.Count == 0)
        {
            return;
        }

        // Returns -1 when every OwerChatTo ID is among the last three type 4 sounds.
        int musicID = GetOwerChatSoundID(MetaDataManager.instance.NPCConfig_Map[npcID].OwerChatTo);
        if (musicID == -1)
        {
            return;
        }
        PlaySound(musicID, true);
    }

    public void PlayNPCLeaveSound(int npcID)
    {
        int musicID = GetNoRepeatInAndOutNPCSoundID(MetaDataManager.instance.NPCConfig_Map[npcID].leaveAudio);
        if (musicID == -1)
        {
            return;
        }

        PlaySound(musicID, true);
    }

    public void PlayNPCSpecialSound(int npcID)
    {
        if (MetaDataManager.instance.NPCConfig_Map[npcID].SpecialAudio.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, MetaDataManager.instance.NPCConfig_Map[npcID].SpecialAudio.Count);
            PlaySound(MetaDataManager.instance.NPCConfig_Map[npcID].SpecialAudio[index]);
        }
    }

    public void PlaySound(int id, bool haveCD = false, bool isChat = false)
    {
        // Checked first, so with sound off nothing is counted, cooled down or recorded.
        if (!m_settingModule.IsSoundOn())
        {
            return;
        }

        var config = MetaDataManager.instance.Audio_Map[id];
        var resource = MetaDataManager.instance.Audio_Map[id].Resource;
        if(string.IsNullOrEmpty(resource))
        {
            return;
        }

        var type = MetaDataManager.instance.Audio_Map[id].Type;

        AudioObject audioObj = null;


        // The cooldown gate covers only types 3 and 4. For other types the error is logged and
        // playback continues with no cooldown check.
        if(haveCD)
        {
            if(type == 3)
            {
                // Timers use the same units as OnUpdate's deltaTime. A sound asked for before the
                // cooldown elapses is dropped, not queued.
                if(m_npcTime < m_npcCD)
                {
                    return;
                }
            }
            else if (type == 4)
            {
                if(m_mainNPCTime < m_mainNPCCD)
                {
                    return;
                }
            }
            else
            {
                Debug.LogError("haveCD参数错误");
            }
        }

        // Type 1 sounds may run several copies, up to MaxCount. Every other type refuses to start
        // while the same resource is already playing.
        if(config.Type == 1)
        {
            var result = CheckCanPlay(resource, id);
            // Key is true when the cap is reached, and Value when OverRun is 0. Only a full cap
            // with OverRun nonzero blocks; with OverRun 0 the oldest copy has already been stopped
            // to make room.
            if(result.Key && !result.Value)
            {
                return;
            }
        }
        else
        {
            if (AudioController.IsPlaying(resource))
            {
                return;
            }
        }


        if (type == 2)
        {
            audioObj = AudioController.Play(resource);
            // The counter feeds the least-played pick in PlayBackgroundSound, and playing also
            // rolls the next ambience cooldown.
            m_backgroundSound[id]++;

            ResetBackCD();
        }
        else if(type == 3 || type == 4)
        {
            // If the previous type 3 or 4 resource is still playing, the request is dropped
            // silently and no cooldown or history changes.
            if(m_oldNPCSoundID == -1 || !AudioController.IsPlaying(MetaDataManager.instance.Audio_Map[m_oldNPCSoundID].Resource))
            {
                audioObj = AudioController.Play(resource);

                m_oldNPCSoundID = id;

                if(type == 3)
                {
                    RefreshInAndOutNPCSound(id);

                    ResetNPCCD();

                    if(isChat)
                    {
                        m_isChat = true;
                        // The resource name is stored rather than the ID, because OnUpdate polls
                        // AudioController.IsPlaying by resource.
                        m_customChatSound = resource;
                    }
                }
                else if(type == 4)
                {
                    RefreshOwerChatSound(id);

                    ResetMainNPCCD();
                }
            }
        }
        else
        {
            audioObj = AudioController.Play(resource);
        }

        // Every started instance is tracked whatever its type, though only type 1 reads the cap.
        if(audioObj != null)
        {
            AddAudioMaxMap(id, audioObj);
        }
    }
    
    public void PlayMusic(int id)
    {
        if (!m_settingModule.IsMusicOn())
        {
            return;
        }

        var resource = MetaDataManager.instance.Audio_Map[id].Resource;
        if (string.IsNullOrEmpty(resource))
        {
            return;
        }
        if (AudioController.IsPlaying(resource))
        {
            return;
        }
        AudioController.PlayMusic(resource, 1f, 0, 0);
    }

    public void StopMusic()
    {
        AudioController.StopMusic();
    }

    public void PauseAudio()
    {
        AudioController.PauseAll(0);
    }

    public void ResumeAudio()
    {
        AudioController.UnpauseAll(0);
    }

    public void StopAudio()
    {
        AudioController.StopAll();
    }

    private void ResetBackCD()
    {
        m_backTime = 0;
        // Integer Random.Range excludes the upper bound, so a list [10, 20] gives 10 to 19. With
        // fewer than two entries the previous cooldown stays; before any roll it is 0.
        var cdList = OConstTable.GetIntList("AudioBackCD");
        if (cdList != null && cdList.Count >= 2)
        {
            m_backCD = UnityEngine.Random.Range(cdList[0], cdList[1]);
        }
    }

    private void ResetNPCCD()
    {
        m_npcTime = 0;
        var cdList = OConstTable.GetIntList("AudioNPCCD");
        if (cdList != null && cdList.Count >= 2)
        {
            m_npcCD = UnityEngine.Random.Range(cdList[0], cdList[1]);
        }
    }

    private void ResetMainNPCCD()
    {
        m_mainNPCTime = 0;
        var cdList = OConstTable.GetIntList("AudioMainNPCCD");
        if (cdList != null && cdList.Count >= 2)
        {
            m_mainNPCCD = UnityEngine.Random.Range(cdList[0], cdList[1]);
        }
    }

    private void InitBackgroundSound()
    {
        // Every type 2 entry starts at 0 plays, so the first ambience pick is uniform among them.
        m_backgroundSound = new Dictionary<int, int>();
        foreach (var item in MetaDataManager.instance.Audio_Map)
        {
            if(item.Value.Type == 2)
            {
                m_backgroundSound.Add(item.Value.ID, 0);
            }
        }
    }

    private void RefreshInAndOutNPCSound(int id)
    {
        // Keeps the history at three entries: with [1,2,3], playing 4 gives [2,3,4].
        if(m_inAndOutNPCSound.Count >= 3)
        {
            m_inAndOutNPCSound.Dequeue();
        }
        m_inAndOutNPCSound.Enqueue(id);
    }

    private void RefreshOwerChatSound(int id)
    {
        if (m_owerChatSound.Count >= 3)
        {
            m_owerChatSound.Dequeue();
        }
        m_owerChatSound.Enqueue(id);
    }

    private int GetNoRepeatInAndOutNPCSoundID(List<int> audioIDList)
    {
        // Candidates keep list order and duplicates, so an ID listed twice in the config is twice
        // as likely to be picked.
        List<int> roulette = new List<int>();
        foreach (var item in audioIDList)
        {
            if(!m_inAndOutNPCSound.Contains(item))
            {
                roulette.Add(item);
            }
        }

        if(roulette.Count == 0)
        {
            return -1;
        }

        int index = UnityEngine.Random.Range(0, roulette.Count);

        return roulette[index];
    }

    private int GetOwerChatSoundID(List<int> audioIDList)
    {
        List<int> roulette = new List<int>();
        foreach (var item in audioIDList)
        {
            if (!m_owerChatSound.Contains(item))
            {
                roulette.Add(item);
            }
        }

        if (roulette.Count == 0)
        {
            return -1;
        }

        int index = UnityEngine.Random.Range(0, roulette.Count);

        return roulette[index];
    }

    private void PlayShopKeeperChat()
    {
        // Cleared before playing, so OnUpdate does not call again while the reply runs.
        m_isChat = false;
        //还是NPC表的现成数据。考虑到要改动较大，就临时直接用NPCID=100
        if (MetaDataManager.instance.NPCConfig_Map[100].ChatAudio.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, MetaDataManager.instance.NPCConfig_Map[100].ChatAudio.Count);
            PlaySound(MetaDataManager.instance.NPCConfig_Map[100].ChatAudio[index]);
        }
    }

    private KeyValuePair<bool, bool> CheckCanPlay(string resource, int id)
    {
        bool isMax = false;
        bool isOverRun = false;
        var config = MetaDataManager.instance.Audio_Map[id];
        // Requires Type 1 as well as a full list. The map entry is absent when no copy of the ID
        // is tracked.
        if (maxCount_Map.ContainsKey(id) && maxCount_Map[id] != null && maxCount_Map[id].Count >= config.MaxCount && config.Type == 1)
        {
            isMax = true;
            isOverRun = config.OverRun == 0;

            if (isOverRun)
            {
                // The oldest copy is at index 0. Its completion delegate is cleared before Stop,
                // so that callback cannot remove a second entry after this RemoveAt.
                AudioObject audioObject = maxCount_Map[id][0];
                audioObject.completelyPlayedDelegate = null;
                audioObject.Stop();
                maxCount_Map[id].RemoveAt(0);

                // Empty lists are removed, so ContainsKey reflects only IDs with live copies.
                if (maxCount_Map[id].Count == 0)
                {
                    maxCount_Map.Remove(id);
                }
            }
        }

        return new KeyValuePair<bool, bool>(isMax, isOverRun);
    }

    private void AddAudioMaxMap(int id, AudioObject audioObject)
    {
        if (!maxCount_Map.ContainsKey(id))
        {
            maxCount_Map.Add(id, new List<AudioObject>());
        }

        maxCount_Map[id].Add(audioObject);

        //多个相同音乐的话，移除列表中之前的。普通方法得到的一定是顺序播放的
        audioObject.completelyPlayedDelegate = (AudioObject audioObj) =>
        {
            // On completion the front entry is removed, not the finished object itself. The ID key
            // is dropped once its list is empty.
            if(this != null)
            {
                if (maxCount_Map.ContainsKey(id))
                {
                    maxCount_Map[id].RemoveAt(0);
                }

                if(maxCount_Map[id].Count == 0)
                {
                    maxCount_Map.Remove(id);
                }
            }
        };
    }
}
