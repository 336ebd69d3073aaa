/*
 * Holds login state for the session: username, token and profile JSON live in preference strings,
 * a lazily found scene instance serves as the singleton, and login and logout update those prefs
 * and raise events. Profile is loaded from prefs on first use and cached until logout; SaveProfile
 * writes the cached copy back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Qualenia.Object;

public class LoginInfo : MonoBehaviour
{
    // singleton
    private static LoginInfo mInstance = null;

    // storable values
    private PrefString mUsername;
    private PrefString mUserToken;
    private PrefString mPlayerProfilePref;
    private PlayerProfile mPlayerProfile;

    private PurchaseRepository purchaseRepository;

    // state
    private bool mLoggedIn;

    // singleton accessor
    public static LoginInfo Instance
    {
        get
        {
            // The first access finds the LoginInfo placed in the scene and loads its prefs once; a
            // scene without one makes this fail.
            if( mInstance == null )
            {
                mInstance = FindObjectOfType<LoginInfo>();
                mInstance.SetupLoginInfo();
            }
            
            return mInstance;
        }
    }

    private void SetupLoginInfo ()
    {
        // load data
        mUsername = new PrefString("logininfo.username", true);
        mUserToken = new PrefString("logininfo.usertoken", true);
        mPlayerProfilePref = new UserPrefString("profile", true);
        // A stored non-empty token counts as logged in, so a session survives restarts.
        mLoggedIn = !string.IsNullOrEmpty(mUserToken.StringValue);
        purchaseRepository = new PurchaseRepository();
        UpdateTelemetry();
    }

    private IEnumerator Start()
    {
        yield return null;

        if (mLoggedIn)
        {
        }
    }

    private void UpdateTelemetry()
    {
    }

    // event
    public event System.Action OnLogin;
    public event System.Action OnLogout;

    public bool Purchased
    {
        get { return purchaseRepository.IsPurchased(); }
    }

    // methods for login and out
    public void RecordLogin ( string username, string usertoken )
    {
        mUsername.StringValue = username;
        mUserToken.StringValue = usertoken;
        // Flushes the new credentials to disk before listeners run.
        PlayerPrefs.Save();

        mLoggedIn = true;
        mPlayerProfilePref = new UserPrefString("profile", true);
        
        UpdateTelemetry();

        if ( OnLogin != null )
        {
            OnLogin();
        }
    }

    public void RecordLogout ()
    {
        // Listeners run before anything is cleared, so they still see the old username and token.
        if ( OnLogout != null )
        {
            OnLogout();
        }

        mUsername.StringValue = null;
        mUserToken.StringValue = null;
        mPlayerProfilePref = new UserPrefString("profile", true);
        // Dropping the cached profile makes the next Profile read reload from prefs.
        mPlayerProfile = null;
        mLoggedIn = false;

        UpdateTelemetry();
    }

    // accessors
    public bool IsLoggedIn
    {
        get { return mLoggedIn; }
    }

    public string Username
    {
        get { return mUsername.StringValue; }
    }

    public string UserToken
    {
        get { return mUserToken.StringValue; }
    }

    public PlayerProfile Profile
    {
        get
        {
            if (mPlayerProfile != null)
            {
                return mPlayerProfile;
            }

            // No saved profile yields a default one with the "Follower" avatar, cached but not
            // written to prefs until SaveProfile.
            if (string.IsNullOrEmpty(mPlayerProfilePref.StringValue))
            {
                mPlayerProfile = new PlayerProfile { Avatar = "Follower" };
                return mPlayerProfile;
            }
            mPlayerProfile = mPlayerProfilePref.StringValue.DeSerializeJson<PlayerProfile>();
            return mPlayerProfile;
        }
    }

    public void SaveProfile()
    {
        // Serializes the cached object, so Profile must have been read before this call.
        mPlayerProfilePref.StringValue = mPlayerProfile.SerializeJson();
    }
}
