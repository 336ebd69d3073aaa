/*
 * Connects to a matchmaking server over a WebSocket, logs in with the user's token and avatar once
 * the socket opens, and turns the server's game message into a WsGameItem raised through
 * onGameCreated. Connect resets the retry state and starts a connection. Update treats an attempt
 * that has not opened within 3 seconds as failed and calls ReConnect. ReConnect retries after a
 * delay of one second per attempt and gives up after 10 attempts. Socket events are wired in Awake
 * and forwarded to UnityEvents.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using qualenia.websockets;

public class WsMatcherConnect : MonoBehaviour
{

    [System.Serializable]
    public class WsGameUnityEvent : UnityEngine.Events.UnityEvent<WsGameItem> { }

    public WebSocketUnity wsUnity;

    public string ServerUrl;

    public WsGameUnityEvent onGameCreated;
    public UnityEngine.Events.UnityEvent onConnected;
    public UnityEngine.Events.UnityEvent onDisconnect;
    public UnityEngine.Events.UnityEvent onError;
    public UnityEngine.Events.UnityEvent onStopTrying;

    private WsGameItem wsGame;
    private string userToken;
    private string userAvatar;

    /// <summary>
    /// True while a retry is scheduled but not yet started; it blocks further ReConnect calls.
    /// </summary>
    bool _inReconnectState = false;
    int _reconnectsCounter = 0;
    /// <summary>
    /// Real time when the current attempt began, or -1 once it has opened or been cleared; Update
    /// treats any other value as a pending attempt.
    /// </summary>
    float _connectStartedTime = 0;
    /// <summary>
    /// Set by CancelMathing so that a disconnect does not start a retry.
    /// </summary>
    bool _cancelConnection = false;

    void Awake()
    {
        // Without the socket component no handlers are attached, and the other methods would fail
        // on wsUnity.
        if (wsUnity == null)
        {
            Debug.LogError("[WsMatcherConnect] WebSocketUnity is required");
        }
        else
        {
            wsUnity.onOpenEvent += OnWsOpen;

            wsUnity.onMessageEvent += OnWsMessage;

            wsUnity.onErrorEvent += OnWsError;

            wsUnity.onCloseEvent += OnWsClose;
        }

    }

    public void Connect()
    {
        _reconnectsCounter = 0;
        // Clears the timeout mark; StartConnection sets it again for the new attempt.
        _connectStartedTime = -1;

        // The token and avatar are read here and sent in the login message once the socket opens.
        userToken = LoginInfo.Instance.UserToken;
        userAvatar = LoginInfo.Instance.Profile.Avatar;

        StartConnection();
    }

    public void ReConnect()
    {
        // Returns early while a retry is pending or an attempt is still running.
        if (_inReconnectState || _connectStartedTime > 0)
        {
            return;
        }
        _reconnectsCounter++;

        Debug.LogWarning("[WsGameConnect] reconnect " + _reconnectsCounter);
        UpdateStatusText(string.Format("Connection problem. Reconnecting {0}...", _reconnectsCounter));

        // The counter is raised before this check, so ten retries are scheduled and the eleventh
        // call gives up.
        if (_reconnectsCounter > 10)
        {
            onStopTrying.Invoke();
            return;
        }
        _inReconnectState = true;

        // Invoke waits one second per retry, so the fifth retry starts 5 seconds later.
        Invoke("StartConnection", _reconnectsCounter);
    }

    public void Stop()
    {
        wsUnity.OnDisable();
    }

    public void CancelMathing()
    {
        _cancelConnection = true;

        // Tells the server to log out, and the flag set above stops OnWsDisconnect from
        // reconnecting.
        wsUnity.Send("logout");
    }

    void StartConnection()
    {
        // Clearing the flag lets a later failure schedule another retry.
        _inReconnectState = false;

        // this moment is used as timeout for the connection, 
        // because WebSockets do not provide it
        _connectStartedTime = Time.realtimeSinceStartup;

        // Drops any game from a previous connection before the new one starts.
        wsGame = null;

        wsUnity.Connect(ServerUrl, true);
    }

    private void OnWsOpen(object sender, System.EventArgs e)
    {
        Debug.Log("[WsMatcherConnect] Connection is Opened");

        // A successful open resets the retry count and stops the timeout check in Update.
        _reconnectsCounter = 0;
        _connectStartedTime = -1;

        UpdateStatusText(string.Empty);

        // The login message carries the token and avatar saved by Connect.
        var sendString = "{\"login\":\"" + userToken + "\",\"avatar\":\"" + userAvatar + "\"}";
        wsUnity.Send(sendString);
        Debug.Log("[WsMatcherConnect] sending > " + sendString);

        onConnected.Invoke();
    }

    private void OnWsMessage(object sender, System.EventArgs e)
    {
        MessageEventArgs messageEventArgs = (MessageEventArgs)e;
        Debug.Log("Message: " + messageEventArgs.Data);

        var messageJson = JsonConvert.DeserializeObject<JObject>(messageEventArgs.Data);

        // An empty object such as {} is rejected before any field is read.
        if (!messageJson.HasValues)
        {
            Debug.LogError("[WsMatcherConnect] [_ws_OnMessage] cannot parse message");
            return;
        }

        this.wsGame = new WsGameItem();
        this.wsGame.WsGameId = (string)messageJson["Id"];
        this.wsGame.MoveToken = messageJson["MoveToken"].ToString();
        this.wsGame.CurrentPlayerIdx = (int)messageJson["CurrentPlayerIdx"];
        this.wsGame.TimerValue = (float)messageJson["TimerValue"];
        this.wsGame.Seed = (int)messageJson["Seed"];
        this.wsGame.P1 = messageJson["P1"].ToString();
        this.wsGame.P2 = messageJson["P2"].ToString();
        // The server's A1 and A2 fields hold the players' avatars.
        this.wsGame.P1Avatar = messageJson["A1"].ToString();
        this.wsGame.P2Avatar = messageJson["A2"].ToString();
        this.wsGame.HttpUrl = messageJson["HttpUrl"].ToString();
        this.wsGame.WsUrl = messageJson["WsUrl"].ToString();

        Debug.Log("game = " + wsGame);

        Debug.Log("this.wsGame.HttpUrl = " + wsGame.HttpUrl);
        Debug.Log("this.wsGame.WsUrl = " + wsGame.WsUrl);

        onGameCreated.Invoke(wsGame);
    }

    private void OnWsError(object sender, System.EventArgs e)
    {

        ErrorEventArgs errorArgs = (ErrorEventArgs)e;
        // Logs the exception only when one is attached, then raises onError in every case.
        if (errorArgs != null)
        {
            if (errorArgs.Exception != null)
            {
                Debug.Log(errorArgs.Exception.Message + ":" + errorArgs.Message);
            }
        }

        onError.Invoke();
    }

    private void OnWsClose(object sender, System.EventArgs e)
    {
        // Only logs and raises onDisconnect; a close does not start a reconnect here.
        CloseEventArgs closeEventArgs = (CloseEventArgs)e;
        Debug.Log(closeEventArgs.Reason + " Code: "
           + closeEventArgs.Code + " WasClean: "
           + closeEventArgs.WasClean);

        onDisconnect.Invoke();
    }

    void OnWsDisconnect(object sender, System.EventArgs e)
    {
        Debug.LogWarning("[WsMatcherConnect] [OnDisconnect]");

        // A disconnect after CancelMathing does not retry.
        if (!_cancelConnection)
        {
            ReConnect();
        }

        onDisconnect.Invoke();
    }

    private void UpdateStatusText(string text)
    {
        // Looks up the status label by name on each call; a missing object or Text component only
        // logs a warning.
        GameObject textObj = GameObject.Find("MatherConnectorText");
        if(textObj != null)
        {
            Text textComponent = textObj.GetComponent<Text>();
            if (textComponent != null)
            {
                textComponent.text = text;
            }
            else
            {
                Debug.LogWarning(string.Format("[WsMatcherConnect] [UpdateStatusText] Cannot get component 'Text' from GameObject 'ConnectorText'"));
            }
        }
        else
        {
            Debug.LogWarning(string.Format("[WsMatcherConnect] [UpdateStatusText] Cannot find GameObject by name 'ConnectorText'"));
        }
        
    }

    private void Update()
    {
        
        // check timeout
        if (_connectStartedTime != -1 // connection has been started
            && Time.realtimeSinceStartup > _connectStartedTime + 3) // more than 3 seconds have passed since then
        {
            // Cleared before ReConnect, because its guard would otherwise return early.
            _connectStartedTime = -1;

            ReConnect();
        }
    }

}
