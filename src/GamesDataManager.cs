/*
 * Keeps the client's list of games and challenges current: Refresh runs one coroutine at a time
 * that sends the online menu's purchase data, copies stats, avatar and purchase state from the
 * reply into the saved profile, and rebuilds Games as one sorted list. Refreshing stays true until
 * that coroutine clears its handle, and a notification click opens the game named in its payload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using com.belvaro;
using Newtonsoft.Json;
using UnityEngine;
using qualenia.notifications;

public class GamesDataManager : MonoBehaviour
{
    // dependency
    public ServerWwwCall listGamesCall;
    public UiNavManager navManager;

    // private
    private Coroutine refreshing;
    [HideInInspector] public string RefreshError;
    [HideInInspector] public bool InQueue;
    [HideInInspector] public string playerDisabledMessage;
    [HideInInspector] public readonly PurchaseRepository repository = new PurchaseRepository();

    private bool paused;

    [HideInInspector]
    public List<NetworkGameBase> Games { get; set; }

    [HideInInspector]
    public bool Refreshing
    {
        get { return refreshing != null; }
    }

    void Start()
    {
        Games = new List<NetworkGameBase>();
    }

    void OnApplicationFocus(bool state)
    {
        // paused is true while the application has lost focus.
        paused = !state;
    }
    
    public void Click(QualeniaNotification notification)
    {
        // Notifications without a GameId entry, or whose value does not parse as an int, are
        // ignored.
        if (notification == null || notification.userData == null || !notification.userData.Contains("GameId"))
            return;

        int gameId;
        if (Int32.TryParse(notification.userData["GameId"].ToString(), out gameId))
        {
            StartGame(gameId);
        }
    }

    private void StartGame(int gameId)
    {
        System.Collections.Hashtable ht = new System.Collections.Hashtable();
        ht["GameId"] = gameId;

        // With more than one screen stacked the pop-and-push call is used; with one or none the
        // start screen is pushed directly.
        if (navManager.ScreensInStack > 1)
        {
            navManager.PopAndPushScreen("StartServerAsyncGame", ht, 1);
        }
        else
        {
            navManager.PushScreen("StartServerAsyncGame", ht);
        }
    }

    public void Refresh()
    {
        // Stopping the running coroutine first keeps only one refresh in flight; the disabled
        // message is cleared so a stale one does not outlive the new request.
        if (refreshing != null)
        {
            StopCoroutine(refreshing);
        }

        playerDisabledMessage = string.Empty;
        refreshing = StartCoroutine(RefreshRoutine());
    }

    private IEnumerator RefreshRoutine()
    {
        var omm = FindObjectOfType<OnlineMainMenu>();
        // Requires an OnlineMainMenu in the scene; its purchase data is passed to the request.
        var www = listGamesCall.CreateWWW(omm.purchaseData);
        if (omm.purchaseData != null && omm.purchaseData.Count > 0)
        {
            // The count check matters here: Aggregate without a seed throws on an empty sequence,
            // and the pairs are joined with no separator.
            QualeniaLogger.LogWarning("RefreshRoutine post:" + omm.purchaseData.Select(kvp => string.Format("k:{0} v:{1}", kvp.Key, kvp.Value)).Aggregate((s1, s2) => s1 + s2));
        }
        else
        {
            QualeniaLogger.LogWarning("RefreshRoutine post: empty purchase data");
        }
        
        yield return www;
        
        if (www.error != null)
        {
            RefreshError = www.error;
            QualeniaLogger.Log(www.text);
        }
        else
        {
            Debug.Log("[RefreshRoutine] www.text = " + www.text);
            QualeniaLogger.LogWarning("RefreshRoutine WWW:" + www.text);
            var listresponse = JsonConvert.DeserializeObject<ListGamesResponse>(www.text);

            if (!string.IsNullOrEmpty(listresponse.disabledMessage))
            {
                playerDisabledMessage = listresponse.disabledMessage;
                // The handle is cleared here because yield break skips the reset at the end; Games
                // and the profile stay unchanged.
                refreshing = null;
                yield break;
            }

            LoginInfo.Instance.Profile.AsyncStats = listresponse.asynchronousdata;
            LoginInfo.Instance.Profile.RealtimeStats = listresponse.realtimedata;
            LoginInfo.Instance.Profile.Avatar = listresponse.avatar;
            if (string.IsNullOrEmpty(LoginInfo.Instance.Profile.Avatar))
            {
                LoginInfo.Instance.Profile.Avatar = "follower";
            }

            bool isPurchased = false;
            // Purchased is true when any entry equals "fullversion"; e.g. ["a", "fullversion"]
            // gives true, an empty array false.
            if (listresponse.Purchases.Length > 0)
            {
                for (int i = 0; i < listresponse.Purchases.Length; i++)
                {
                    if (listresponse.Purchases[i] == "fullversion")
                    {
                        isPurchased = true;
                    }
                }
            }

            repository.SetPurchased((ObscuredBool) isPurchased);
            LoginInfo.Instance.SaveProfile();

            InQueue = listresponse.inqueue;
            // Each record that fails to convert, such as a game where the logged-in user is
            // neither player, becomes null and is dropped; the rest are sorted with games needing
            // action first, then newest first.
            Games = listresponse.games
                .Select(x =>
                {
                    try { return new NetworkGame(x); }
                    catch { return null; }
                })
                .Cast<NetworkGameBase>()
                .Concat(listresponse.challenges.Select(x =>
                {
                    try { return new ChallengeInfo(x); }
                    catch { return null; }
                }))
                .Where(y => y != null)
                .OrderBy(g => g, new NetworkGameComparer())
                .ToList();
        }
        // Clearing the handle marks the refresh done for Refreshing, on both the error and success
        // paths.
        refreshing = null;
    }
}
