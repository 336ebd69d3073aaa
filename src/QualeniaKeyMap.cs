/*
 * Maps keys to UnityEvents and fires them on key press, checking only on frames where some key
 * went down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using com.belvaro; 

[Serializable] 
public class KeyMapItem
{
    public KeyCode key;
    public UnityEvent action;
}

public class QualeniaKeyMap : MonoBehaviour 
{
    public List<KeyMapItem> inputKeyItems;

	void Update () 
	{
		if (Input.anyKeyDown )
		{
			CheckInput();
		}
	}

	private void CheckInput()
	{
		foreach (var keyitem in inputKeyItems)
		{
			if (Input.GetKeyDown(keyitem.key))
			{
                QualeniaLogger.Log("FireAction for key '{0}'", keyitem.key);
                keyitem.action.Invoke();
				// Only the first matching entry in list order fires in a frame.
				return;
			}
		}
	}
}
