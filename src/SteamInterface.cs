/*
 * Reports that this is not a Steam build, and drives a login screen that trades a Steam auth
 * ticket, or a direct debug id, for a game server session. Start launches Login and records the
 * time that Update uses to reveal the cancel button after ten seconds. Login requests a ticket and
 * waits for a flag set by the Steam callback. It then posts the ticket as base64, records the
 * returned name and token, and marks the full version purchased if the reply lists it. A reply
 * saying the user was not found moves to the account-link screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.CthulhuRealms.UI.Scripts;
using CthulhuRealmsCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Steamworks;
using UnityEngine;
using UnityEngine.UI;

public class SteamInterface
{
    public static bool IsSteamBuild
    {
        get
        {
            return false;
        }
    }
}
public class SteamLoginScript : UiScreen
{
    public Text statusText;

    public GameObject cancelButton;

    public ServerWwwCall loginWwwCall;

    /// <summary>
    /// Set by OnGetAuthSessionTicketResponse and polled by Login. The done flag is cleared just
    /// before the ticket request, so an earlier callback cannot satisfy the wait.
    /// </summary>
    Steamworks.EResult mGetAuthSessionTicketResult;
    bool mGetAuthSessionTicketIsDone;

    private float _startLoginTime;

    private string DEBUG_DirectLogin;

    void Start()
    {
        cancelButton.SetActive(false);
        statusText.text = "Authenticating with Steam...";
        StartCoroutine(Login());

        _startLoginTime = Time.realtimeSinceStartup; // mark for delayed login error
    }

    /// <summary>
    /// Kept in a field so the registered callback stays alive as long as this screen does.
    /// </summary>
    Steamworks.Callback<GetAuthSessionTicketResponse_t> mAuthSessionCallback;

    void OnGetAuthSessionTicketResponse(GetAuthSessionTicketResponse_t pCallback)
    {
        mGetAuthSessionTicketIsDone = true;
        mGetAuthSessionTicketResult = pCallback.m_eResult;

        Debug.Log("OnGetAuthSessionTicketResponse() call " + mGetAuthSessionTicketResult);
    }

    public void CancelLogin()
    {
        this.navManager.PopScreen();
    }

    IEnumerator Login()
    {
        WWW www;
        // When this is null or empty, login goes through Steam. Any other value is posted as
        // SteamId, and the ticket steps are skipped.
        if (string.IsNullOrEmpty(DEBUG_DirectLogin))
        {
            // STEAM
            if (!SteamManager.Initialized)
            {
                statusText.text = "Error: Steam not initialized";
                cancelButton.SetActive(true);
                yield break;
            }

            mAuthSessionCallback = Steamworks.Callback<Steamworks.GetAuthSessionTicketResponse_t>.Create(OnGetAuthSessionTicketResponse);

            // workaround for OnGetAuthSessionTicketResponse not calling
            // the first time you start an app.
            for (int i = 0; i < 10; i++)
            {
                yield return null;
            }

            // The buffer holds up to 1024 bytes. ticketSize reports how many were written, and
            // only those bytes are encoded below.
            byte[] ticket = new byte[1024];
            mGetAuthSessionTicketIsDone = false;
            Debug.Log("GetAuthSessionTicket() call");
            uint ticketSize;
            HAuthTicket ret = SteamUser.GetAuthSessionTicket(ticket, 1024, out ticketSize);
            
            // There is no time limit here. If the callback never fires, the cancel button revealed
            // by Update is the way out.
            while (!mGetAuthSessionTicketIsDone)
            {
                yield return null;
            }

            // On a failed ticket, the cancel button stays hidden until Update's timer shows it.
            if (mGetAuthSessionTicketResult != EResult.k_EResultOK)
            {
                statusText.text = "Steam authentication: " + mGetAuthSessionTicketResult;
                yield break;
            }

            string ticketB64 = Convert.ToBase64String(ticket, 0, (int)ticketSize);

            statusText.text = "Logging in to Cthulhu Realms";

            Debug.Log("[SteamLoginScript] ticket size = " + ticketSize);

            var mPost = new System.Collections.Generic.Dictionary<string, object>();
            mPost.Add("AuthTicket", ticketB64);
            www = loginWwwCall.CreateWWW(mPost);
            Debug.Log("[SteamLoginScript] REQUEST AuthTicket sent");
            yield return www;
        }
        else
        {
            statusText.text = "Logging in to Cthulhu Realms";

            var mPost = new System.Collections.Generic.Dictionary<string, object>();
            mPost.Add("SteamId", DEBUG_DirectLogin);
            www = loginWwwCall.CreateWWW(mPost);
            yield return www;
        }

        if (www.error != null)
        {
            statusText.text = www.error;
            Debug.LogError(www.error);
            cancelButton.SetActive(true);
            yield break;
        }

        try
        {
            Debug.Log("[SteamLoginScript] www response length = " + www.text.Length);
            var json = JObject.Parse(www.text);

            // An Err result ends the coroutine. Only the message "User not found" moves on to
            // linking; any other error leaves the status text as it was.
            if (json["Result"].ToString() == "Err")
            {
                Debug.LogWarning("[SteamLoginScript] Result = " + json["Result"].ToString());

                if (json["Message"].ToString() == "User not found")
                {
                    navManager.PopAndPushScreen("SteamLinkAccount");
                }

                yield break;
            }

            // If name, token or purchases is missing, this throws, and the catch turns that into
            // status text and a visible cancel button.
            LoginInfo.Instance.RecordLogin(json["name"].Value<string>(), json["token"].Value<string>());
            var purchases = JsonConvert.DeserializeObject<List<string>>(json["purchases"].ToString());

            if (purchases.Contains("fullversion"))
            {
                SetPurchased();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            cancelButton.SetActive(true);
            statusText.text = e.Message;
            yield break;
        }

        // Reached only after the reply parsed and recorded without error.
        navManager.PopAndPushScreen("OnlineMainMenu");
    }

    void Update()
    {
        // Fires ten seconds after Start even if login is still running. Moving the start time far
        // ahead means it fires only once.
        if (_startLoginTime + 10f < Time.realtimeSinceStartup)
        {
            // Last consistently detected error is Unity Engine instantiated prefab scripts seem to
            // loose everything (like a reset). So to work-around this, we just push the start time up a lot.
            _startLoginTime = Time.realtimeSinceStartup + 9999;

            cancelButton.SetActive(true);
        }
    }

    // inject purchased to repository -> PlayerPrefs
    private void SetPurchased()
    {
        Debug.Log("[SteamLoginScript] [SetPurchased]");
        var repository = new PurchaseRepository();
        repository.SetPurchased(true);
    }
}
