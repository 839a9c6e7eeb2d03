/*
 * Static relay for volume changes: senders call ChangeMusicVolume or ChangeSFXVolume, and each
 * passes the value to its subscribers, doing nothing when none are subscribed.
 */
using UnityEngine;
using System;

namespace Midelio {
	public static class BFEventsAudioManager {
		public static Action<float> OnMusicVolumeChanged;

		public static void ChangeMusicVolume(float musicVol) {
			if (OnMusicVolumeChanged != null) {
				OnMusicVolumeChanged(musicVol);
			}
		}

		public static Action<float> OnSFXVolumeChanged;

		public static void ChangeSFXVolume(float sfxVol) {
			if (OnSFXVolumeChanged != null) {
				OnSFXVolumeChanged(sfxVol);
			}
		}
	}

}
