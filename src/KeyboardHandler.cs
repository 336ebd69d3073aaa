/*
 * Each frame, fires the onKeyDown event of every entry whose key went down this frame; duplicate
 * keys fire every matching entry, in array order.
 */
using System;


using UnityEngine;


using UnityEngine.Events;

[System.Serializable]
public class KeyboardHandlerItem
{
	public KeyCode keyCode;
	public UnityEvent onKeyDown;
}

public class KeyboardHandler : MonoBehaviour {

	public KeyboardHandlerItem[] keys;

	// Update is called once per frame
	public void Update() 
	{
		foreach (KeyboardHandlerItem key in keys)
		{
			if (Input.GetKeyDown (key.keyCode)) {
				key.onKeyDown.Invoke ();
			}
		}
	}
}
