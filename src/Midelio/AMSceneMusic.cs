/*
 * Plays random clips from MusicClips one after another on the object's AudioSource, picking a new
 * clip each time the last one finishes. With no clips, nothing plays.
 */
using UnityEngine;
using System.Collections;

namespace Midelio {
	[RequireComponent (typeof (AudioSource))]
	public class AMSceneMusic : MonoBehaviour {
		public AudioClip[] MusicClips;
		private AudioSource _source;

		// Use this for initialization
		void Start () {
			_source = GetComponent<AudioSource>();
			if (MusicClips.Length > 0) {
				// Looping is off so isPlaying turns false at the clip's end and the loop can pick
				// the next clip.
				_source.loop = false;
				StartCoroutine(PlayMusic());
			}
		}
		
		// Update is called once per frame
		void Update () {
		
		}

		IEnumerator PlayMusic () {
			while(true){
				while(_source.isPlaying){
					yield return new WaitForEndOfFrame();
				}
				_source.clip = MusicClips[Random.Range(0,MusicClips.Length)];
				_source.Play();
				yield return new WaitForEndOfFrame();
			}
		}
	}
}
