/*
 * Shows status messages that fade in and out. BracketText queues a wait start and a fade-in of the
 * text, then runs act. It then queues a wait end of at least minTime tied to that start, followed
 * by a fade-out. Before each new bracket it also queues a WaitEndAnim tied to the previous
 * bracket's WaitStartAnim.
 */
using CthulhuRealmsCore;
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;

public class StatusText : MonoBehaviour {

	public TextMeshProUGUI text;
    public QualeniaAnimHelper animHelper;
    public Color finalColor = Color.white;
    public float fadeTime = 0.2f;
    public float minTime = 0.75f;
    private WaitStartAnim mLastWait;
		
	void Awake() {
        text.text = string.Empty;
	}
	
    public void SetText(string s) {
        // An empty string fades the current text to clear but leaves it in place, while other text
        // replaces it and fades from clear to finalColor.
        if (s == string.Empty) {
            DOTween.To(()=> text.color, (Color c) => text.color = c, Color.clear, fadeTime);
        } else {
            text.text = s;
            text.color = Color.clear;
            DOTween.To(()=> text.color, (Color c) => text.color = c, finalColor, fadeTime);
        }
    }

    // this shows a bracketed text, assumed to execute act, before fading out
    public void BracketText(string txt, Action act) {
        if (mLastWait != null) {
            animHelper.Add(new WaitEndAnim(minTime, mLastWait));
        }
        WaitStartAnim ws = new WaitStartAnim();
        animHelper.Add(ws);
        mLastWait = ws;
        animHelper.Add(new DelegateAnim(delegate () {
            SetText(txt);
        }, "StatusText=" + txt));
        act();
        animHelper.Add(new WaitEndAnim(minTime, ws));
        animHelper.Add(new DelegateAnim(delegate () {
            SetText(string.Empty);
        }, "StatusText="));
    }
}
