using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Plays sound.
/// </summary>
public class QualeniaSoundAnim : QualeniaAnim
{
	public AudioClip clip;
	
	public AudioMixerGroup mixer;
	
	/// <summary>
	/// Sound volume
	/// </summary>
	[Range(0, 1)]
	public float volume = 1;
	
	/// <summary>
	/// Destroy the game object when it is done playing sound...
	/// </summary>
	public IEnumerator DestroyOnDone (AudioSource src)
	{
		// Wait until done playing...
		yield return new WaitForSeconds(src.clip.length);
		
		while (src.isPlaying)
			yield return 0;
		
		Destroy(gameObject);
	}
	
	public static void PlaySound(AudioClip playclip, float playvol = 1, AudioMixerGroup mixer = null, float? pitch = null)
	{
		GameObject soundObject = new GameObject ("PlaySound:" + playclip.name);
		var audsrc = soundObject.AddComponent<AudioSource> ();
		audsrc.clip = playclip;
		audsrc.spatialBlend = 0;
		audsrc.volume = playvol;
		audsrc.outputAudioMixerGroup = mixer;
		if (pitch != null)
			audsrc.pitch = pitch.Value;
		
		audsrc.Play ();
		
		var snd = soundObject.AddComponent<QualeniaSoundAnim>();
		
		snd.StartCoroutine(snd.DestroyOnDone(audsrc));
	}
	
	/// <summary>
	/// Get an animation that plays a sound
	/// </summary>
	/// <returns>Animation.</returns>
	public override IQualeniaAnim CreateAnim ()
	{
		return new DelegateAnim (
			delegate () {
				PlaySound (clip, volume, mixer);
			}, "Play sound " + clip.name);
	}
}
