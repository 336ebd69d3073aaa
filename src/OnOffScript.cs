/*
 * Temporarily hides the activer's objects, playing the off sound if one is set. After
 * AnimationTime seconds it shows them again and plays the on sound. IsAnimating makes a second
 * TurnOff do nothing while the wait runs.
 */
using CthulhuRealmsCore;
using System.Collections;
using UnityEngine;

public class OnOffScript : MonoBehaviour {
    public GameObjectActiver activer;
    public float AnimationTime = 5;
    public AudioClip offSound;
    public AudioClip onSound;

    public bool IsAnimating;

    public void TurnOff() {
        if (IsAnimating) {
            return;
        }
        IsAnimating = true;
        activer.SetListActive(false);
        if (offSound != null) {
            AudioSource.PlayClipAtPoint(offSound, Camera.main.transform.position);
        }
        StartCoroutine(TurnOnCoroutine());
    }

    IEnumerator TurnOnCoroutine() {
        yield return new WaitForSeconds(AnimationTime);
        activer.SetListActive(true);
        IsAnimating = false;
        if (onSound != null) {
            AudioSource.PlayClipAtPoint(onSound, Camera.main.transform.position);
        }
    }
}
