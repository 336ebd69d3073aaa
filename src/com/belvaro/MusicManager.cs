/*
 * Plays a shuffled music playlist on one AudioSource, starting with the intro when one is set, and
 * keeps music, sfx and paused flags as preferences. Each PlayMusic coroutine waits out its clip
 * and any pause, then starts the next track only if no newer playback began meanwhile. The music
 * and sfx flags mute their mixer groups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

namespace com.belvaro
{
	[Serializable]
	public class MusicInfo
	{
		public string id;
		public AudioClip clip;
		public float volume = 1;
	}

	public class MusicManager : MonoBehaviour
	{
		public MusicInfo intro;
		public MusicInfo[] musicClips;
		public AudioSource source;

		PrefBool mPaused = new PrefBool("musicmanager.paused",false,false);
		PrefBool musicSetting = new PrefBool(".musicToggle",false,true);
		PrefBool sfxSetting = new PrefBool(".sfxToggle",false,true);

		public AudioMixer mixer;

		int mPlaying;

		public void Start()
		{
			MusicOn = musicSetting.Value;
			SfxOn = sfxSetting.Value;

			if (intro != null)
			{
				StartCoroutine(PlayMusic(intro));
			}
			else if (musicClips.Length > 0)
			{
				PlayNext();
			}
		}

		public void PlayOverride(AudioClip clip)
		{
			PlayOverride(clip, 1);
		}

		public void PlayOverride(AudioClip inclip, float invol)
		{
			StartCoroutine(PlayMusic(new MusicInfo
			{
				id = "override",
				clip = inclip,
				volume = invol,
			}));
		}

		private void PlayNext()
		{
			if (musicClips.Length == 1)
			{
				StartCoroutine(PlayMusic(musicClips[0]));
			}
			else if (musicClips.Length > 1)
			{
				// Tracks are drawn at random until one differs from the entry for the current
				// clip, so with two or more entries the same entry does not repeat back to back.
				var selected = musicClips.FirstOrDefault(x => x.clip == source.clip);
				while (true)
				{
					var m = musicClips[UnityEngine.Random.Range(0, musicClips.Length)];
					if (m != selected)
					{
						StartCoroutine(PlayMusic(m));
						break;
					}
				}
			}
		}

		private IEnumerator PlayMusic(MusicInfo music)
		{
			if (mPaused.Value)
				yield break;
			// Each start takes a new number; an older coroutine that finds its number outdated
			// ends without chaining, so an override replaces the running playlist loop.
			int playing = ++mPlaying;
			source.Stop();

			source.clip = music.clip;
			source.volume = music.volume;
			source.Play();
			if (music.clip != null)
			{
				yield return new WaitForSeconds(music.clip.length);
			}

			while (source.isPlaying || mPaused.Value)
			{
				yield return null;
			}

			if (playing == mPlaying)
				PlayNext();
		}

		public void Pause()
		{
			source.Pause();
			mPaused.Value = true;
		}

		public void UnPause()
		{
			mPaused.Value = false;
			source.UnPause();
		}

		public static MusicManager Instance => FindObjectOfType<MusicManager>();

		public bool MusicOn
		{
			get
			{
				return musicSetting.Value;
			}
			set
			{
				musicSetting.Value = value;
				// Zero dB when on and -80 dB when off, which silences that mixer group.
				mixer.SetFloat("musicVolume", value?0:-80);
			}
		}
		
		public bool SfxOn
		{
			get
			{
				return sfxSetting.Value;
			}
			set
			{
				sfxSetting.Value = value;
				mixer.SetFloat("sfxVolume", value?0:-80);
			}
		}
	}
}
