using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

namespace com.belvaro {
	public class QualeniaSound : MonoBehaviour {
		public AudioClip clip;
		public AudioMixerGroup outputGroup;

		/// <summary>
		/// Volume used to play the sound
		/// </summary>
		[Range(0f, 1f)]
		public float volume = 1f;

		/// <summary>
		/// When the sound ends... die
		/// </summary>
		private IEnumerator BeginPlay (AudioSource source) {
			source.Play();
			yield return new WaitForSeconds(source.clip.length);
			while (source.isPlaying) {
				yield return null;
			}
			Destroy(gameObject);
		}
		
		/// <summary>
		/// Play the sound effect...
		/// </summary>
		public virtual void Play () {
			// Have to create a new game object to play sound from
			GameObject gameObject = new GameObject(clip.name);
			DontDestroyOnLoad(gameObject);
			QualeniaSound destroyer = gameObject.AddComponent<QualeniaSound>();
			AudioSource audioSource = gameObject.AddComponent<AudioSource>();
			audioSource.clip = clip;
			audioSource.outputAudioMixerGroup = outputGroup;
			audioSource.volume = volume;
			
			destroyer.StartCoroutine(destroyer.BeginPlay(audioSource));
		}
	}
}
