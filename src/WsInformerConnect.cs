/*
 * Keeps one long-lived socket to the notification endpoint while a user is logged in, and passes
 * each non-empty JSON object it receives to onMessage listeners. Awake wires the socket's events
 * to the handlers here, and Start makes the first attempt. ReConnect schedules later attempts with
 * a growing delay. _connectStartedTime, _inReconnectState and _reconnectsCounter are shared by
 * these paths, and OnWsOpen resets them once a connection opens.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using qualenia.websockets;

public class WsInformerConnect : MonoBehaviour
{
    public WebSocketUnity wsUnity;

    public WwwCall informerEndpointUrlProd;
    public WwwCall informerEndpointUrlDev;

    public UnityJObjectEvent onMessage;

    private int messagesRecieved;
    private bool _inReconnectState;
    private int _reconnectsCounter;
    private float _connectStartedTime;
    private float _lastMessageTime;
    private bool _enabled = true;

    private void Awake()
    {
        // -1 means no attempt is in flight; ReConnect treats any positive value as an attempt
        // still pending.
        _connectStartedTime = -1F;
        if (wsUnity == null)
        {
            Debug.LogError("[WsInformerConnect] WebSocketUnity is required");
            return;
        }

        wsUnity.onOpenEvent += OnWsOpen;
        wsUnity.onMessageEvent += OnWsMessage;
        wsUnity.onErrorEvent += OnWsError;
        wsUnity.onCloseEvent += OnWsClose;

        // This is reached only when the socket is set, so without one the object is also not kept
        // across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        StartConnection();
    }

    void ReConnect()
    {
        // Returns early when a retry is already scheduled or an attempt has started but not yet
        // opened, so overlapping failures schedule only one retry.
        if (_inReconnectState || _connectStartedTime > 0)
        {
            return;
        }

        if (messagesRecieved > 0)
        {
            UpdateStatusText($"Connection problem. Reconnecting {_reconnectsCounter}...");
        }

        _reconnectsCounter++;
        messagesRecieved++;
        Debug.LogWarning("[WsInformerConnect] reconnect " + _reconnectsCounter);
        _inReconnectState = true;
        // The delay in seconds equals the attempt count: 1 s, then 2 s, then 3 s, until OnWsOpen
        // resets the counter to 0.
        Invoke("StartConnection", _reconnectsCounter);
    }

    void StartConnection()
    {
        // The flag is cleared before the login check, so a retry can be scheduled again even when
        // no connection is made.
        _inReconnectState = false;
        if (!LoginInfo.Instance.IsLoggedIn)
        {
            return;
        }

        _connectStartedTime = Time.realtimeSinceStartup;
        if (Debug.isDebugBuild)
        {
            wsUnity.Connect(informerEndpointUrlDev.BuildUrl(), true);
        }
        else
        {
            wsUnity.Connect(informerEndpointUrlProd.BuildUrl(), true);
        }
    }

    private void OnWsOpen(object sender, EventArgs args)
    {
        Debug.Log("[WsInformerConnect] - Connection is OPENED");

        _reconnectsCounter = 0;
        _connectStartedTime = -1;
        _lastMessageTime = Time.realtimeSinceStartup;
        messagesRecieved++;
    }

    private void OnWsMessage(object sender, EventArgs e)
    {
        messagesRecieved++;
        _lastMessageTime = Time.realtimeSinceStartup;
        var message = (MessageEventArgs) e;
        Debug.LogWarning("[WsInformerConnect] [OnMessage] " + message.Data);
        var data = JsonConvert.DeserializeObject<JObject>(message.Data);
        // An empty object such as {} has no values and is dropped without notifying listeners.
        if (!data.HasValues)
        {
            return;
        }

        onMessage.Invoke(data);
    }

    void OnWsError(object sender, EventArgs e)
    {
        var ev = (ErrorEventArgs) e;
        if (ev != null && ev.Exception != null)
        {
            Debug.Log(ev.Exception.Message + ":" + ev.Message);
        }
    }

    void OnWsClose(object sender, EventArgs e)
    {
        CloseEventArgs ev = (CloseEventArgs) e;

        Debug.Log(ev.Reason + " Code: " + ev.Code + " WasClean: " + ev.WasClean);
    }


    void OnWsDisconnect(object sender, EventArgs e)
    {
    }

    public void SetStatus(bool status)
    {
        _enabled = status;
    }

    public void Stop()
    {
        wsUnity.OnDisable();
    }

    void UpdateStatusText(string text)
    {
        // The object is looked up by name on every call; a missing object or Text component only
        // logs a warning.
        GameObject connectorText = GameObject.Find("MatherConnectorText");
        if (connectorText != null)
        {
            Text txt = connectorText.GetComponent<Text>();
            if (txt != null)
            {
                txt.text = text;
            }
            else
            {
                Debug.LogWarning(
                    "[WsMatcherConnect] [UpdateStatusText] Cannot get component 'Text' from GameObject 'ConnectorText'");
            }
        }
        else
        {
            Debug.LogWarning(
                "[WsMatcherConnect] [UpdateStatusText] Cannot find GameObject by name 'ConnectorText'");
        }
    }
}
