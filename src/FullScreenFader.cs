/*
 * Tweens a full-screen image, and optionally a CanvasGroup, between clear and a fade colour. A
 * Filled image is driven by its fill amount; any other image by its colour. FadeOut ends by
 * invoking OnDone and then setting finished, which IsFadedOut reports to a caller polling it.
 * FadeIn ends by invoking OnDone and then destroying the fader's own object. Start runs the
 * configured mode only when executeOnStart is set; otherwise a caller must call StartFader.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class FullScreenFader : MonoBehaviour, IScreenFader {
    public enum StartMode { FadeIn, FadeOut, None }

    public Image image;
    public StartMode startMode;
    public UnityEvent OnDone;

    public bool executeOnStart = false;
    public float delayTillFade = 0.5f;
    public float fadeTime = 0.5f;
    public Color fadeColor = Color.black;

    public CanvasGroup canvasGroup;
    
    public bool finished = false;

    public void StartFader() {
        if (startMode == StartMode.FadeIn) {
            FadeIn();
        } else if (startMode == StartMode.FadeOut) {
            FadeOut();
        }
    }

    public bool IsFadedOut {
        get { return finished; }
    }

    public void FadeOut() {
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(delayTillFade);

        // For a Filled image the colour is applied at once and the fill grows from 0 to 1. The
        // CanvasGroup alpha tracks the fill, so it ends at 1 whatever fadeColor.a is.
        if (image.type == Image.Type.Filled) {
            image.fillAmount = 0.0f;
            image.color = fadeColor;
            if (canvasGroup != null) {
                canvasGroup.alpha = fadeColor.a;
            }
            
            seq.Append(DOTween.To(() => image.fillAmount, (c) => {
                    image.fillAmount = c;
                    if (canvasGroup != null) {
                        canvasGroup.alpha = c;
                    }
                }, 1.0f, fadeTime));
        } else {
            image.color = Color.clear;
            seq.Append(DOTween.To(() => image.color, (c) => image.color = c, fadeColor, fadeTime));
            if (canvasGroup != null) {
                canvasGroup.alpha = 0f;
                
                // Joined in parallel with the colour tween, so the CanvasGroup alpha moves toward
                // fadeColor.a over the same fadeTime.
                seq.Join(DOTween.To(() => image.color.a, (c) => {
                    canvasGroup.alpha = c;
                }, fadeColor.a, fadeTime));
            }
        }
        // These callbacks run after delayTillFade plus fadeTime, which is 0.5 + 0.5 = 1 second
        // with the defaults.
        seq.AppendCallback(() => OnDone.Invoke());
        seq.AppendCallback(() => finished = true);
    }

    public void FadeIn() {
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(delayTillFade);

        if (image.type == Image.Type.Filled) {
            image.fillAmount = 1.0f;
            if (canvasGroup != null) {
                canvasGroup.alpha = fadeColor.a;
            }
            
            seq.Append(DOTween.To(() => image.fillAmount, (c) => {
                image.fillAmount = c;
                if (canvasGroup != null) {
                    canvasGroup.alpha = c;
                }
            }, 0f, fadeTime));
        } else {
            image.color = fadeColor;
            seq.Append(DOTween.To(() => image.color, (c) => image.color = c, Color.clear, fadeTime));
            if (canvasGroup != null) {
                canvasGroup.alpha = fadeColor.a;
                
                seq.Join(DOTween.To(() => image.color.a, (c) => {
                    canvasGroup.alpha = c;
                }, 0f, fadeTime));
            }
        }
        seq.AppendCallback(() => OnDone.Invoke());
        // finished is never set on this path; instead the fader removes itself once the screen is
        // uncovered.
        seq.AppendCallback(() => Destroy(gameObject));
    }

    public void Start() {
        if (executeOnStart) {
            StartFader();
        }
    }
}
