// Stands in for Dark Tonic Master Audio: remembers mute flags, the playlist clip, pause and stopped buses; plays nothing.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class PlaySoundResult
    {
    }

    public static class MasterAudio
    {
        const int Remembered = 20;

        public static bool MixerMuted { get; set; }
        public static bool PlaylistsMuted { get; set; }

        // Host side: what the game asked for.
        public static string PlaylistClip { get; private set; }
        public static bool Paused { get; private set; }
        public static readonly List<string> StoppedBuses = new List<string>();
        public static readonly List<string> RecentSounds = new List<string>();

        static MasterAudio()
        {
            Engine.Resetting += () =>
            {
                MixerMuted = PlaylistsMuted = Paused = false;
                PlaylistClip = null;
                StoppedBuses.Clear();
                RecentSounds.Clear();
            };
        }

        public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
        {
            Remember(sType);
            return new PlaySoundResult();
        }

        public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            Remember(sType);
            return true;
        }

        public static bool TriggerPlaylistClip(string clipName)
        {
            PlaylistClip = clipName;
            return true;
        }

        public static void PauseEverything()
        {
            Paused = true;
        }

        public static void UnpauseEverything()
        {
            Paused = false;
        }

        public static void StopBus(string busName)
        {
            StoppedBuses.Add(busName);
        }

        static void Remember(string sound)
        {
            RecentSounds.Add(sound);
            if (RecentSounds.Count > Remembered) RecentSounds.RemoveAt(0);
        }
    }
}
