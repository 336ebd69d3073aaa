/*
 * Keeps a web-socket connection to one game's server and turns its messages into Unity events.
 * Connect stores the game and opens the socket. On open, the component asks for the game from
 * sequence 0 and is kept across scene loads. Each message updates the game's move token, timer and
 * sender index. An initial history then goes to onGameInitial and a move payload to onGameMove;
 * moves are queued until readyForMessages is set. ReConnect retries with growing delays up to ten
 * times, and Update forces a reconnect when opening takes longer than three seconds.
 */
using System;
using System.Collections.Generic;
using com.belvaro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Passing values between websocket connector and UI events
/// </summary>
[Serializable]
public class UnityJObjectEvent : UnityEvent<JObject>
{
}

public class WsGameConnect : MonoBehaviour
{
    [Serializable]
    public class GameMoveUnityEvent : UnityEvent<string> { }

    public qualenia.websockets.WebSocketUnity wsUnity;

    public GameMoveUnityEvent onGameInitial;
    public GameMoveUnityEvent onGameMove;

    public UnityEvent onConnected;
    public UnityEvent onDisconnected;
    public UnityEvent onError;
    public UnityEvent onTimerUpdated;
    public UnityEvent onStopTrying;

    /// <summary>
    /// While false, payloads are queued in _movesBuffer instead of going to onGameMove.
    /// </summary>
    private bool _readyForMessages;
    private WsGameItem _wsGame;
    private Queue<string> _movesBuffer;
    /// <summary>
    /// Counts opens, messages and reconnect attempts. Any value above zero marks this connector as
    /// used, which the status text and the scene check rely on.
    /// </summary>
    private int messagesRecieved;
    private bool _inReconnectState;
    /// <summary>
    /// Reconnect attempts in a row; reset to zero on a successful open.
    /// </summary>
    private int _reconnectsCounter;
    /// <summary>
    /// Real time the current open attempt began, or -1 when no attempt is pending.
    /// </summary>
    private float _connectStartedTime;

    /// <summary>
    /// Setting true first sends the queued moves in arrival order; after that, new moves pass
    /// straight through.
    /// </summary>
    public bool readyForMessages
    {
        get { return _readyForMessages; }
        set
        {
            _readyForMessages = value;
            if (_readyForMessages)
                ProcessBuffer();
        }
    }

    void Awake()
    {
        _connectStartedTime = -1;
        if (wsUnity == null)
        {
            Debug.LogError("[WsGameConnect] WebSocketUnity is required");
            return;
        }
        
        wsUnity.onOpenEvent += OnWsOpen;
        wsUnity.onMessageEvent += OnWsMessage;
        wsUnity.onErrorEvent += OnWsError;
        wsUnity.onCloseEvent += OnWsClose;
        _movesBuffer = new Queue<string>();
    }

    public void Connect(WsGameItem game)
    {
        _wsGame = game;
        StartConnection();
    }

    public void ReConnect(WsGameItem game = null)
    {
        if (game != null)
            _wsGame = game;

        // Ignored while a retry is already scheduled or an open attempt is still pending.
        if (_inReconnectState || _connectStartedTime > 0)
            return;

        if (messagesRecieved > 0)
           UpdateStatusText(string.Format("Connection problem. Reconnecting {0}...", _reconnectsCounter));

        // Counting the attempt in messagesRecieved makes later retries show the status text even
        // if nothing was ever received.
        _reconnectsCounter++;
        messagesRecieved++;


        Debug.LogWarning("[WsGameConnect] reconnect " + _reconnectsCounter);
        // The eleventh call in a row gives up and fires onStopTrying.
        if (_reconnectsCounter > 10)
        {
            onStopTrying.Invoke();
            return;
        }

        _inReconnectState = true;
        // The delay in seconds equals the attempt number: 1 s before the first retry, 2 s before
        // the second, and so on.
        Invoke("StartConnection", _reconnectsCounter);
    }

    public void Stop()
    {
        wsUnity.OnDisable();
    }

    void StartConnection()
    {
        _inReconnectState = false;
        // Starts the three-second watch in Update.
        _connectStartedTime = Time.realtimeSinceStartup;
        wsUnity.Connect(_wsGame.WsUrl, true);
    }

    void OnWsOpen(object sender, EventArgs args)
    {
        Debug.Log("GAME WS - Connection is OPENED");
        // A successful open clears the retry count and the pending-open time.
        _reconnectsCounter = 0;
        _connectStartedTime = -1f;
        messagesRecieved++;

        onConnected.Invoke();
        string message = "{\"game\":\"" + _wsGame.WsGameId + "\", \"start_seq\":0}";
        wsUnity.Send(message);
        Debug.Log("GAME WS - sending > " + message);

        // Kept across scene loads; OnLevelWasLoaded removes it outside the battle board scene.
        Object.DontDestroyOnLoad(this.gameObject);
    }

    void OnWsMessage(object sender, EventArgs e)
    {
        messagesRecieved++;
        qualenia.websockets.MessageEventArgs args = (qualenia.websockets.MessageEventArgs) e;
        Debug.Log("GAME WS - Message: " + args.Data);

        JObject data = JsonConvert.DeserializeObject<JObject>(args.Data);
        // An empty JSON object is ignored.
        if (!data.HasValues)
            return;

        // A message with an error field shows the error and fires onError without changing game
        // state.
        if (data["error"] != null)
        {
            UpdateStatusText(data["error"].ToString());
            onError.Invoke();
            return;
        }

        // Every other message must carry token, timer and senderIdx.
        _wsGame.MoveToken = data["token"].ToString();
        _wsGame.TimerValue = data["timer"].Value<float>();
        _wsGame.SenderIdx = data["senderIdx"].Value<int>();
        onTimerUpdated.Invoke();

        if (data["initial"] != null)
        {
            onGameInitial.Invoke(data["initial"].ToString());
        }

        // Moves that arrive before the board is ready are queued, not dropped.
        if (data["payload"] != null)
        {
            if (_readyForMessages)
            {
                onGameMove.Invoke(data["payload"].ToString());
            }
            else
            {
                _movesBuffer.Enqueue(data["payload"].ToString());
            }
        }
    }

    void OnWsError(object sender, EventArgs e)
    {
        qualenia.websockets.ErrorEventArgs args = (qualenia.websockets.ErrorEventArgs) e;
        if (args != null && args.Exception != null)
        {
            Debug.Log(args.Exception.Message + ":" + args.Message);
        }
        // onError fires even when the arguments carry no exception.
        onError.Invoke();
    }

    void OnWsClose(object sender, EventArgs e)
    {
        qualenia.websockets.CloseEventArgs args = (qualenia.websockets.CloseEventArgs) e;
        Debug.Log(args.Reason + " Code: " + args.Code + " WasClean: " + args.WasClean);
        onDisconnected.Invoke();
    }

    void OnWsDisconnect(object sender, EventArgs e)
    {
        QualeniaLogger.Log("Disconnected!!!!");
        onDisconnected.Invoke();
    }

    void UpdateStatusText(string text)
    {
        GameObject connectorText = GameObject.Find("MatherConnectorText");
        if (connectorText != null)
        {
            Text comp = connectorText.GetComponent<Text>();
            if (comp != null)
            {
                comp.text = text;
            }
            else
            {
                Debug.LogWarning("[WsMatcherConnect] [UpdateStatusText] Cannot get component 'Text' from GameObject 'ConnectorText'");
            }
        }
        else
        {
            Debug.LogWarning("[WsMatcherConnect] [UpdateStatusText] Cannot find GameObject by name 'ConnectorText'");
        }
    }

    void ProcessBuffer()
    {
        Debug.Log("[ProcessBuffer] _movesBuffer.Count = " + _movesBuffer.Count);
        // Drains the queue first-in, first-out.
        while (_movesBuffer.Count > 0)
        {
            onGameMove.Invoke(_movesBuffer.Dequeue());
        }
    }

    void Update()
    {
        // For example, an attempt started at 20.0 s with no open by 23.0 s triggers ReConnect. The
        // time is cleared first because ReConnect returns early while it is above zero.
        if (_connectStartedTime != -1 && Time.realtimeSinceStartup > (_connectStartedTime + 3))
        {
            _connectStartedTime = -1;
            this.ReConnect();
        }
    }

    void OnLevelWasLoaded(int level)
    {
        // Outside the battleboard scene (compared case-insensitively), a connector that has been
        // used destroys itself; an unused one is kept.
        if (SceneManager.GetActiveScene().name.ToLower() != "battleboard" && messagesRecieved > 0)
        {
            Debug.Log("Extra WsGameConnector is destroyed!");
            Object.Destroy(this.gameObject);
        }
    }
}
