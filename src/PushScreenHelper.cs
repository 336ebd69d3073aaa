/*
 * Collects screen arguments in one Hashtable and pushes a screen through navManager with them.
 * Inspector events can set a value under SetArgName or under a named key. The same table goes with
 * every push, so values stay set for later pushes until overwritten.
 */
using System.Collections;
using UnityEngine;

public class PushScreenHelper : MonoBehaviour 
{
    public UiNavManager navManager;

    Hashtable args = new Hashtable();

    public string nextScreen;
    
    public string NextScreen
    {
        get { return nextScreen; }
        set { nextScreen = value; }
    }

	string mSetArgName;
	public string SetArgName
	{
		get { return mSetArgName; }
		set { mSetArgName = value; }
	}

	public void SetString( string v)
	{
		args [SetArgName] = v;
	}

	public void SetInt( int v)
	{
		args [SetArgName] = v;
	}

	public void SetStringArg( string arg, string v)
	{
		args [arg] = v;
	}

	public void SetIntArg( string arg, int v)
	{
		args [arg] = v;
	}

    public void PushScreen()
    {
        navManager.PushScreen(nextScreen, args);
    }

    public void PushScreen(string screen)
    {
        navManager.PushScreen(screen, args);
    }
}
