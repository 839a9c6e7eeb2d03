// Stand-in for Dark Tonic's Master Audio (DarkTonic.MasterAudio): an audio device that plays nothing.
// It knows the sound groups the host lists, records every sound it is asked to play, and keeps the
// mute state of the playlists and of each bus.
using System.Collections.Generic;

namespace DarkTonic.MasterAudio
{
    public static class MasterAudio
    {
        /// <summary>The sound groups set up in the scene's Master Audio (the host lists them).</summary>
        public static readonly HashSet<string> SoundGroupNames = new HashSet<string>();

        /// <summary>Every sound group asked to play, in order.</summary>
        public static readonly List<string> PlayedSounds = new List<string>();

        private static readonly HashSet<string> s_MutedBuses = new HashSet<string>();

        public static bool PlaylistsMuted { get; private set; }

        public static bool SoundGroupExists(string soundGroupName)
        {
            return SoundGroupNames.Contains(soundGroupName);
        }

        public static void PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f,
            string variationName = null, double? timeToSchedulePlay = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
        {
            PlayedSounds.Add(sType);
        }

        public static void MuteAllPlaylists()
        {
            PlaylistsMuted = true;
        }

        public static void ToggleMuteAllPlaylists()
        {
            PlaylistsMuted = !PlaylistsMuted;
        }

        public static bool IsBusMuted(string busName)
        {
            return s_MutedBuses.Contains(busName);
        }

        public static void MuteBus(string busName)
        {
            s_MutedBuses.Add(busName);
        }

        public static void ToggleMuteBus(string busName)
        {
            if (!s_MutedBuses.Remove(busName)) s_MutedBuses.Add(busName);
        }

        /// <summary>For the host and the tests: a device as at start (no groups, nothing played or muted).</summary>
        public static void Reset()
        {
            SoundGroupNames.Clear();
            PlayedSounds.Clear();
            s_MutedBuses.Clear();
            PlaylistsMuted = false;
        }
    }
}
