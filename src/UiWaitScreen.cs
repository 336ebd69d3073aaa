/*
 * Wait screen that runs a coroutine supplied in its arguments under "WaitRoutine" and shows the
 * header, label and cancel texts from the same table. PrepareArgs builds that table. Cancel sets
 * IsCancelled so the routine can stop, then runs the override action or pops the screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiWaitScreen : UiScreen
{
    public Text header;
    public Text label;
    public Button cancelButton;
    public Text cancelText;

    public delegate IEnumerator WaitCoroutine(UiWaitScreen screen);

    Action onCancel;

    public bool IsCancelled = false;
    
    public void Start()
    {
        // A missing "WaitRoutine" reads as null, and the call to wr below would then throw.
        WaitCoroutine wr = (WaitCoroutine)Args["WaitRoutine"];
        header.text = GetStringArg("headerText", string.Empty);
        label.text = GetStringArg("labelText", string.Empty);
	    cancelText.text = GetStringArg("cancelText", "Cancel");

        StartCoroutine(wr(this));
    }

    public void OverrideCancel(string label, string canceltxt, Action oncancel) {
        this.label.text = label;
        cancelText.text = canceltxt;
        onCancel = oncancel;
    }

    public void Cancel()
    {
        IsCancelled = true;
        if (onCancel != null)
        {
            onCancel();
        }
        else
        {
            navManager.PopScreen();
        }
    }

    /// <summary>
    /// No "cancelText" entry is added, so the button shows "Cancel".
    /// </summary>
    public static Hashtable PrepareArgs(string header, string label, WaitCoroutine w)
    {
        return new Hashtable
        {
            { "headerText", header },
            { "labelText", label },
            { "WaitRoutine", w }
        };
    }
}
