/*
 * Credits screen that waits 5 seconds, scrolls the text down by speed in normalized position per
 * second, then waits 5 more seconds and closes itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CthulhuRealmsCore;
using UnityEngine;
using UnityEngine.UI;

public class CreditsScreen : UiScreen
{
	public ScrollRect text;
	bool scrolling;
	[Range(0.001f,0.1f)]
	public float speed = 0.000001f;

	// Use this for initialization
	void Start () {
		StartCoroutine(BeginScroll());
	}

	IEnumerator BeginScroll() {
		yield return new WaitForSeconds(5f);
		scrolling = true;
	}

	public IEnumerator EndScroll() {
		scrolling=false;
		yield return new WaitForSeconds(5f);
		navManager.PopScreen();
	}

	// Update is called once per frame
	void Update () {
		if ( (!scrolling) )
		return;
		text.verticalNormalizedPosition -= Time.deltaTime * speed;
		// The position runs from 1 at the top to 0 at the bottom; at 0 the end coroutine starts,
		// and because it clears scrolling at once, it starts only once.
		if ( text.verticalNormalizedPosition > 0 )
		return;
		StartCoroutine(EndScroll());
	}
}
