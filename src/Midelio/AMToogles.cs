/*
 * Two toggles tied to the music and sound preference keys. ValueChanged, which also runs once at
 * Start, reads the saved setting and broadcasts 0 or -80 through the audio events.
 */
using UnityEngine;
using Midelio;

namespace Midelio {
	[ExecuteInEditMode()]
	public class AMToogleMusic : ToogleEffect {
		void Start ()
		{
			ValueChanged();
		}

		void Awake() {
			// Set in Awake so the key is ready before Start's first ValueChanged.
			PreferenceKey = IXTERELPreferences.PREF_MUSIC_ON;
		}


		public override void ValueChanged()
		{
			base.ValueChanged();
			if(PlayerPrefs.GetInt(IXTERELPreferences.PREF_MUSIC_ON, 1) == 1)
			{
				BFEventsAudioManager.ChangeMusicVolume(0f);
			} else { 
				BFEventsAudioManager.ChangeMusicVolume(-80f);
			}
		}
	}

	[ExecuteInEditMode()]
	public class AMToogleSound : ToogleEffect {
		void Awake() {
			PreferenceKey = IXTERELPreferences.PREF_SOUND_ON;
		}

		void Start ()
		{
			ValueChanged();
		}

		public override void ValueChanged()
		{
			if(PlayerPrefs.GetInt(IXTERELPreferences.PREF_SOUND_ON, 1) == 1)
			{
				BFEventsAudioManager.ChangeSFXVolume(0f);
			} else { 
				BFEventsAudioManager.ChangeSFXVolume(-80f);
			}
		}
	}
}
