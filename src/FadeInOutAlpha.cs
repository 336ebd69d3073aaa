/*
 * Fades a CanvasGroup's alpha with DOTween over fadeTime seconds, and can do so on enable and
 * disable.
 */
using CthulhuRealmsCore;
using DG.Tweening;
using UnityEngine;

public class FadeInOutAlpha:MonoBehaviour
{
    public CanvasGroup target;
    public bool onEnableDisable = false;

    public float fadeTime = 0.2f;
    public void FadeIn()
    {
        // Starts from fully clear, while FadeOut starts from the current alpha.
        target.alpha = 0;
        DOTween.To(() => target.alpha, (c) => target.alpha = c, 1, fadeTime);
    }

    public void FadeOut()
    {
        DOTween.To(() => target.alpha, (c) => target.alpha = c, 0, fadeTime);
    }

    public void OnEnable()
    {
        if (onEnableDisable) FadeIn();
    }

    public void OnDisable()
    {
        if (onEnableDisable) FadeOut();
    }
}
