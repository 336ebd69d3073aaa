/*
 * Flickers a light in bursts separated by random gaps and plays one random thunder clip at the
 * main camera for each burst.
 */
using UnityEngine;
using System.Collections;

public class LightningFlash : MonoBehaviour {
    public AudioClip[] thunderSound;
    public Light lightningLight;

    public float offMin = 2f;
    public float offMax = 5f;
    public float onMin = .25f;
    public float onMax = .8f;
    public int maxStrikes = 4;
    public float strikeOffMin = .01f;
    public float strikeOffMax = .25f;

    // Use this for initialization
    void Start () {
        StartCoroutine(Light());
    }

	IEnumerator Light() {
        while (true) { 
            yield return new WaitForSeconds(Random.Range(offMin, offMax));
            // Thunder runs in its own coroutine, so it sounds after its own random delay while the
            // strikes continue.
            StartCoroutine(PlayThunder());

            // Integer Random.Range excludes the upper bound, so a burst has 1 to maxStrikes − 1
            // flashes; with the default of 4, that is 1 to 3.
            int numLights = Random.Range(1, maxStrikes);
            for (int i = 0; i < numLights; i++) {
                lightningLight.enabled = true;
                yield return new WaitForSeconds(Random.Range(onMin, onMax));
                lightningLight.enabled = false;
                yield return new WaitForSeconds(Random.Range(strikeOffMin, strikeOffMax));
            }
        }
    }

    IEnumerator PlayThunder() {
        yield return new WaitForSeconds(Random.Range(onMin, onMax));
        // The index is drawn from 0 to Length − 1, so thunderSound needs at least one clip.
        AudioSource.PlayClipAtPoint(thunderSound[Random.Range(0, thunderSound.Length)], Camera.main.transform.position);
    }
}
