/*
 * PlayerPrefs keys of the player's settings. Each holds 1 for on (the default) and 0 for off; the
 * values are the keys MasterAudioToggle and CLoadingScreen read, so every reader shares one
 * setting.
 */
namespace Midelio
{
    public static class IXTERELPreferences
    {
        public const string PREF_MUSIC_ON = "MusicSetting";
        public const string PREF_SOUND_ON = "SoundSetting";
    }
}
