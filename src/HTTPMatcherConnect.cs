/*
 * Polls a matchmaking endpoint until the server assigns a game, then raises onGameCreated with the
 * game details. Connect reads the login token and avatar and starts the SendRequest coroutine.
 * That coroutine posts token, avatar and the current match id through ServerWwwCall and
 * HTTPSenderWithTimeout. Every finished request stamps _connectEndTime, and Update starts the next
 * request once sendingDelta seconds have passed, as long as no game has arrived. The match id from
 * one response is sent back in the next request.
 */
using System;
using System.Collections;
using com.belvaro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HTTPMatcherConnect : MonoBehaviour {
    [Serializable]
    public class WsGameUnityEvent : UnityEvent<WsGameItem> { }

    /// <summary>
    /// Builds the request; Awake logs an error when it is not assigned.
    /// </summary>
    public ServerWwwCall serverCall;


    /// <summary>
    /// Seconds one request may run before HTTPSenderWithTimeout reports a timeout.
    /// </summary>
    public float sendingTimeout;
    /// <summary>
    /// Seconds to wait after a request ends before Update starts the next one.
    /// </summary>
    public float sendingDelta;

    public WsGameUnityEvent onGameCreated;
    public UnityEvent onConnected;
    public UnityEvent onDisconnect;

    public UnityEvent SendingEvent;
    public UnityEvent StopSendingEvent;

    /// <summary>
    /// Filled from a response's EstimatedTime field; keeps its last value when a response lacks the
    /// field.
    /// </summary>
    [HideInInspector]
    public int estimatedTime;

    /// <summary>
    /// Stays null until a response carries GameDetails; while it is null, Update keeps polling.
    /// </summary>
    private WsGameItem wsGame;
    private string userToken;
    private string userAvatar;
    /// <summary>
    /// Null or empty until the server returns a Matchid; set to empty when a successful response
    /// has none.
    /// </summary>
    private string matchid;


    /// <summary>
    /// Real time when the last request finished, or -1 while a request is in flight, which keeps
    /// Update from starting a second one.
    /// </summary>
    private float _connectEndTime;

    void Awake()
    {
        if (serverCall == null)
        {
            Debug.LogError("[HTTPMatcherConnect] ServerWwwCall is required");
            return;
        }
        _connectEndTime = -1;
    }

    /// <summary>
    /// Cancelling is allowed only before the server has handed out a match id.
    /// </summary>
    public bool CanCancel()
    {
        if (string.IsNullOrEmpty(matchid))
            return true;

        return false;
    }

    public void Connect()
    {
        StartNewRequest();
    }

    /// <summary>
    /// Resetting wsGame and _connectEndTime keeps Update idle until this request completes.
    /// </summary>
    void StartNewRequest()
    {
        userToken = LoginInfo.Instance.UserToken;
        userAvatar = LoginInfo.Instance.Profile.Avatar;
        wsGame = null;
        _connectEndTime = -1;
        StartCoroutine(SendRequest());
    }

    IEnumerator SendRequest()
    {
        var jsoncall = new System.Collections.Generic.Dictionary<string, object>();
        jsoncall.Add("token", this.userToken);
        jsoncall.Add("avatar", this.userAvatar);
        // Null on the first request; after that, the id from the previous response.
        jsoncall.Add("matchid", matchid);

        HTTPSenderWithTimeout sender = new HTTPSenderWithTimeout(serverCall.CreateWWW(jsoncall), sendingTimeout);
        SendingEvent.Invoke();
        yield return StartCoroutine(sender.Send());
        StopSendingEvent.Invoke();

        // Stamped on every outcome, including the failures below, so Update retries after
        // sendingDelta even when this request failed.
        _connectEndTime = Time.realtimeSinceStartup;

        // A transport error or timeout is shown as the status and ends this attempt; the stamp
        // above makes Update retry.
        if (!string.IsNullOrEmpty(sender.error))
        {
            sender.www.Dispose();
            UpdateStatusText(sender.error);
            yield break;
        }

        JObject data = JsonConvert.DeserializeObject<JObject>(sender.www.text);
        sender.www.Dispose();
        // An empty JSON object counts as an unreadable reply.
        if (!data.HasValues)
        {
            Debug.LogError("[HTTPMatcherConnect] [SendRequest] cannot parse message from server");
            UpdateStatusText("Do not undertand server. Will try one more time...");
            yield break;
        }

        // Any Result other than the string OK is shown as the status text and ends this attempt.
        var result = data.Property("Result");
        if (result != null)
        {
            if (result.Value.Value<string>() != "OK")
            {
                Debug.LogError("[HTTPMatcherConnect] [SendRequest] RESULT IS NOT OK");
                UpdateStatusText(result.Value.Value<string>());
                yield break;
            }
        }
        else
        {
            Debug.LogError("[HTTPMatcherConnect] [SendRequest] NO RESULT FIELD");
            UpdateStatusText("Do not undertand server. Result not found. Will try one more time...");
            yield break;
        }

        // A Matchid means the player is queued and fires onConnected; without one the id is
        // cleared and onDisconnect fires. Either event fires on every successful poll, not only
        // when the state changes.
        var matchidObj = data.Property("Matchid");
        if (matchidObj != null)
        {
            matchid = matchidObj.Value.Value<string>();
            onConnected.Invoke();
        }
        else
        {
            matchid = string.Empty;
            onDisconnect.Invoke();
        }

        var estimatedTimeObj = data.Property("EstimatedTime");
        if (estimatedTimeObj != null)
        {
            estimatedTime = estimatedTimeObj.Value.Value<int>();
        }

        // The game object is parsed again from its string form; once wsGame is set, Update stops
        // polling.
        var gameObj = data.Property("GameDetails");
        if (gameObj != null)
        {
            Debug.Log("gameObj.ToString() = " + gameObj.ToString());
            JObject game = JsonConvert.DeserializeObject<JObject>(gameObj.Value.ToString());

            wsGame = new WsGameItem();
            wsGame.WsGameId = game["Id"].Value<string>();
            wsGame.MoveToken = game["MoveToken"].ToString();
            wsGame.CurrentPlayerIdx = game["CurrentPlayerIdx"].Value<int>();
            wsGame.TimerValue = game["TimerValue"].Value<float>();
            wsGame.Seed = game["Seed"].Value<int>();
            wsGame.P1 = game["P1"].ToString();
            wsGame.P2 = game["P2"].ToString();
            wsGame.P1Avatar = game["A1"].ToString();
            wsGame.P2Avatar = game["A2"].ToString();
            wsGame.HttpUrl = game["HttpUrl"].ToString();
            wsGame.WsUrl = game["WsUrl"].ToString();

            Debug.Log("this.wsGame.HttpUrl = " + wsGame.HttpUrl);
            Debug.Log("this.wsGame.WsUrl = " + wsGame.WsUrl);
            onGameCreated.Invoke(wsGame);
        }

        // Clears the status text after a response has been handled to the end.
        UpdateStatusText(string.Empty);
    }

    void UpdateStatusText(string text)
    {
        // Looks the label up by name on every call; a missing object or component only logs a
        // warning.
        GameObject _go = GameObject.Find("MatherConnectorText");
        if (_go != null)
        {
            Text comp = _go.GetComponent<Text>();
            if (comp != null)
            {
                comp.text = text;
            }
            else
            {
                Debug.LogWarning("[HTTPMatcherConnect] [UpdateStatusText] Cannot get component 'Text' from GameObject 'ConnectorText'");
            }
        }
        else
        {
            Debug.LogWarning("[HTTPMatcherConnect] [UpdateStatusText] Cannot find GameObject by name 'ConnectorText'");
        }
    }
    
    void Update()
    {
        // Polls again only when no game has arrived and the last request has finished. For
        // example, with sendingDelta 2 and a request ending at 10.0 s, the next one starts after
        // 12.0 s.
        if (wsGame == null && _connectEndTime != -1 && Time.realtimeSinceStartup > (_connectEndTime + sendingDelta))
        {
            _connectEndTime = -1;
            StartNewRequest();
        }
    }
}
