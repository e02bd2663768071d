// Stands in for Dark Tonic Master Audio: remembers the mute flags; plays nothing.
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class PlaySoundResult
    {
    }

    public static class MasterAudio
    {
        public static bool MixerMuted { get; set; }
        public static bool PlaylistsMuted { get; set; }

        static MasterAudio()
        {
            Engine.Resetting += () => MixerMuted = PlaylistsMuted = false;
        }

        public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
        {
            return new PlaySoundResult();
        }

        /// <summary>
        /// Returns true even though nothing plays; Master Audio returns false when the sound does
        /// not play.
        /// </summary>
        public static bool PlaySoundAndForget(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f, string variationName = null)
        {
            return true;
        }

        public static bool TriggerPlaylistClip(string clipName)
        {
            return true;
        }

        public static void PauseEverything()
        {
        }

        public static void UnpauseEverything()
        {
        }

        public static void StopBus(string busName)
        {
        }
    }
}
