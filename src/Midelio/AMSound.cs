/*
 * Plays the AudioSource's assigned clip as a one-shot, either when OnClick is sent to the object
 * or when PlayOneShot is called directly.
 */
using UnityEngine;

namespace Midelio {
	[RequireComponent (typeof (AudioSource))]
	public class AMSound : MonoBehaviour {

		private AudioSource _source;

		// Use this for initialization
		void Start () {
			_source = GetComponent<AudioSource>();
		}
		
		// Update is called once per frame
		void Update () {
		
		}

		void OnClick(){
			PlayOneShot();
		}

		public void PlayOneShot(){
			_source.PlayOneShot(_source.clip);
		}
	}
}
