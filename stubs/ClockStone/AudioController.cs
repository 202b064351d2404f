// Stand-in for the ClockStone Audio Toolkit (not that library): AudioController and AudioObject as
// this game calls them. There is no sound device: what is played, paused, unpaused and stopped is
// recorded in AudioController.Log. A sound has no length to play out, so it ends on the next frame
// (calling completelyPlayedDelegate) unless paused; the music track plays until it is stopped.
using System.Collections.Generic;
using UnityEngine;

namespace ClockStone
{
    public delegate void AudioEventDelegate(AudioObject audioObject);

    public class AudioObject
    {
        /// <summary>Called once when the sound has played to its end (not when it is stopped).</summary>
        public AudioEventDelegate completelyPlayedDelegate;

        internal readonly string m_audioID;
        internal readonly bool m_isMusic;
        internal bool m_playing = true;
        internal bool m_paused;

        internal AudioObject(string audioID, bool isMusic)
        {
            m_audioID = audioID;
            m_isMusic = isMusic;
        }

        public void Stop()
        {
            if (!m_playing) return;
            m_playing = false;
            AudioController.Record("Stop " + m_audioID);
        }
    }

    public class AudioController
    {
        private static readonly List<string> s_log = new List<string>();
        private static readonly List<AudioObject> s_playing = new List<AudioObject>();
        private static AudioObject s_music;

        /// <summary>Host side: "Play id", "PlayMusic id", "Stop id", "StopMusic", "PauseAll", "UnpauseAll", "StopAll", oldest first.</summary>
        public static IReadOnlyList<string> Log { get { return s_log; } }

        static AudioController()
        {
            EngineHost.Tick += Update;
            EngineHost.ResetDone += () =>
            {
                s_log.Clear();
                s_playing.Clear();
                s_music = null;
            };
        }

        internal static void Record(string entry) { s_log.Add(entry); }

        /// <summary>True while a sound or music with this id is playing and not paused.</summary>
        public static bool IsPlaying(string audioID)
        {
            foreach (var obj in s_playing)
            {
                if (obj.m_playing && !obj.m_paused && obj.m_audioID == audioID) return true;
            }
            return false;
        }

        public static AudioObject Play(string audioID)
        {
            Record("Play " + audioID);
            var obj = new AudioObject(audioID, false);
            s_playing.Add(obj);
            return obj;
        }

        /// <summary>Replaces the current music track.</summary>
        public static AudioObject PlayMusic(string audioID, float volume, float delay, float startTime)
        {
            if (s_music != null) s_music.m_playing = false;
            Record("PlayMusic " + audioID);
            s_music = new AudioObject(audioID, true);
            s_playing.Add(s_music);
            return s_music;
        }

        public static void StopMusic()
        {
            Record("StopMusic");
            if (s_music != null) s_music.m_playing = false;
            s_music = null;
        }

        public static void PauseAll(float fadeOut)
        {
            Record("PauseAll");
            foreach (var obj in s_playing) obj.m_paused = true;
        }

        public static void UnpauseAll(float fadeIn)
        {
            Record("UnpauseAll");
            foreach (var obj in s_playing) obj.m_paused = false;
        }

        public static void StopAll()
        {
            Record("StopAll");
            foreach (var obj in s_playing) obj.m_playing = false;
            s_music = null;
        }

        private static void Update()
        {
            foreach (var obj in s_playing.ToArray())
            {
                if (obj.m_playing && !obj.m_paused && !obj.m_isMusic)
                {
                    obj.m_playing = false;
                    obj.completelyPlayedDelegate?.Invoke(obj);
                }
            }
            s_playing.RemoveAll(obj => !obj.m_playing);
        }
    }
}
