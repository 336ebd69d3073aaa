/*
 * Base class for a screen. On Awake it registers with the nav manager and receives the arguments
 * stored on its stack entry; the typed getters read these arguments with fallbacks. Subclasses
 * supply default arguments by overriding DefaultArgs.
 */
using System;
using System.Collections;
using UnityEngine;

public class UiScreen : MonoBehaviour
{
    public UiNavManager navManager;
    public CanvasGroup rootGroup;
    
    private Hashtable mArgs;
    
    void Awake()
    {
        mArgs = navManager.ScreenAwake(this, DefaultArgs());
    }

    public virtual Hashtable DefaultArgs()
    {
        return new Hashtable();
    }

    public string GetStringArg(string arg, string def = "")
    {
        // A missing key reads as null from the Hashtable, so def is returned.
        object o = Args[arg];
        return (o == null) ? def : o.ToString();
    }

    public int GetIntArg(string arg)
    {
        return GetIntArgD(arg, 0);
    }

    public int GetIntArgD(string arg, int def)
    {
        object o = Args[arg];
	    int v;
        // Parses the value's text, so both "42" and 42 give 42; any other value gives def.
        if (o != null && int.TryParse(o.ToString(), out v)) {
	        return v;
        }
        return (o is int) ? (int) o : def;
    }

    public bool GetBoolArg(string arg)
    {
        object o = Args[arg];
        // A present value must be a bool, or the cast throws.
        return (o == null) ? false : (bool) o;
    }
    
    public Hashtable Args
    {
        get { return mArgs; }
    }

    public void ResetArgs(Hashtable args)
    {
        mArgs = args;
    }

	public void Startup(Action defaultAction) {
		// Uses the action that UiNavManager.PushUiLevel stored, when there is one; otherwise it
		// uses defaultAction.
		var action = Args.ContainsKey("@startup") ? (Args["@startup"] as Action) : defaultAction;
        action();
	}

    public void PopScreen()
    {
        navManager.PopScreen();
    }
}
