/*
 * Drifts a material's texture offset forever. Each step tweens the offset by a random vector
 * inside a circle of radius scale over shiftTime seconds, then waits for the tween to finish
 * before picking the next one.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System;

public class TextureShifter : MonoBehaviour {
    Material mMat;
    
    public float scale = 1f;
    public float shiftTime = 1f;

    public string textureName = "_MainTex";
    
	void Start() {
        // Renderer.material gives this renderer its own material instance, so the drift affects
        // only this object.
        mMat = GetComponent<Renderer>().material;
        StartCoroutine(Updater());
	}

    private IEnumerator Updater() {
        while(true) {
            Vector2 delta = UnityEngine.Random.insideUnitCircle * scale;
            Vector2 newoffset  = mMat.GetTextureOffset(textureName) + delta;
            var tween = DOTween.To(
                () => mMat.GetTextureOffset(textureName),
                (x) => mMat.SetTextureOffset(textureName, x),
                newoffset, shiftTime);

            while (tween.IsPlaying()) {
                yield return null;
            }
        }
    }
}
