/*
 * Sets the mixer's music and effects volumes from the saved on/off preferences at start: 0 when
 * on, which is the default, and -80 when off. It then applies later volume values sent through the
 * audio events.
 */
using UnityEngine;
using UnityEngine.Audio;
using Midelio;

namespace Midelio {
	public class AudioManagerController : Singleton<AudioManagerController> {

		public AudioMixer MasterMixer;
		void Start () {
			//inicia o audio
			DontDestroyOnLoad(this.gameObject);

			if (PlayerPrefs.GetInt(IXTERELPreferences.PREF_MUSIC_ON, 1) == 1) {
				MasterMixer.SetFloat("MusicVol", 0f);
			} else {
				MasterMixer.SetFloat("MusicVol", -80f);
			}

			if (PlayerPrefs.GetInt(IXTERELPreferences.PREF_SOUND_ON, 1) == 1) {
				MasterMixer.SetFloat("SFXVol", 0f);
			} else {
				MasterMixer.SetFloat("SFXVol", -80f);
			}

			BFEventsAudioManager.OnMusicVolumeChanged += MusicVolumeChanged;
			BFEventsAudioManager.OnSFXVolumeChanged += SFXVolumeChanged;
		}
			
		void SFXVolumeChanged(float vol){
			MasterMixer.SetFloat("SFXVol", vol);
		}

		void MusicVolumeChanged(float vol){
			MasterMixer.SetFloat("MusicVol", vol);
		}

	}
}
