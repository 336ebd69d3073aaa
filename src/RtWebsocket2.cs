/*
 * Wraps a WebSocketSharp connection as an observable stream of text messages. Socket callbacks
 * arrive off the main thread, so each one only queues an action under a lock on this object, and
 * Update runs those actions on the main thread. On open, a background ping thread starts measuring
 * round-trip time into LastPingSecs. On close, state is cleared and Connect is scheduled again
 * after reconnectSecs, so the component keeps reconnecting until it is destroyed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UniRx;
using WebSocketSharp;

public class RtWebsocket2 : MonoBehaviour, UniRx.IObservable<string>
{
    #region Properties

    [NonSerialized]
    public string url;

    public float pingEverySecs = 5f;
    public float reconnectSecs = 5f;

    private float mLastPingSecs;
    public float LastPingSecs
    {
        get { return mLastPingSecs; }
    }

    private bool mConnected;
    public bool IsConnected
    {
        get { return mConnected; }
    }

    private WebSocket mWebsocket;
    private List<UniRx.IObserver<string>> mObserverList = new List<UniRx.IObserver<string>>();
    private Queue<Action> mMessageQueue = new Queue<Action>();
    
    #endregion

    #region Synchronous top-level functions

    public void Connect()
    {
        // Repeated calls do nothing without a url, while connected, or while a socket exists
        // (including one still connecting), until OnClose clears mWebsocket.
        if (url == null) return;
        if (IsConnected) return;
        if (mWebsocket != null) return;

        mWebsocket = new WebSocket(url);

        mWebsocket.OnMessage += (sender, e) =>
        {
            OnMainThread(() => {
                NotifyObservers(e.Data); });

        };

        // The ping thread gets this exact instance, because mWebsocket is nulled on close and may
        // be replaced by a reconnect.
        var socket = mWebsocket;
        mWebsocket.OnOpen += (sender, e) => {
            OnMainThread(() => {
                Debug.Log("Connected " + url);
                mConnected = true;
                StartPingThread(socket, TimeSpan.FromSeconds(pingEverySecs));
            });
        };
        mWebsocket.OnClose += (sender, e) => {
            OnMainThread(() => {
                Debug.Log("Disconnected " + url);
                mConnected = false;
                mLastPingSecs = 0;
                mWebsocket = null;
                // Schedules Connect by name after reconnectSecs; this also happens when a
                // connection closes without ever opening.
                Invoke("Connect", reconnectSecs);
             });
        };
        mWebsocket.OnError += (sender, e) => {
            OnMainThread(() => {
                Debug.LogException(e.Exception);
            });
        };

        Debug.Log("Connecting " + url);

        mWebsocket.ConnectAsync();
    }

    private void OnDestroy()
    {
        mObserverList.Clear();

        if (mWebsocket != null)
        {
            // Closing errors are swallowed. Actions queued after this point never run, because
            // Update stops once the object is destroyed, so no reconnect is scheduled.
            IgnoreExceptions(() => { mWebsocket.CloseAsync(); });
            mWebsocket = null;
        }
    }

    public IDisposable Subscribe(UniRx.IObserver<string> observer)
    {
        mObserverList.Add(observer);
        // Disposing removes one matching entry, so an observer subscribed twice needs two
        // disposals.
        return new EmptyDisposable(() => {
            mObserverList.Remove(observer);
            });
    }

    #endregion

    #region thread library functions

    // on main thread
    private void OnMainThread(Action act)
    {
        lock (this)
        {
            mMessageQueue.Enqueue(act);
        }
    }

    // on main thread
    private void NotifyObservers(string msg)
    {
        // Iterates over a snapshot, so an observer may unsubscribe inside OnNext without breaking
        // the loop.
        foreach (UniRx.IObserver<string> observer in mObserverList.ToArray()) {
            observer.OnNext(msg);
        }
    }

    // on main thread
    private void Update()
    {
        // Runs at most one queued action per frame, so a burst of 30 messages takes 30 frames to
        // reach observers.
        if (mMessageQueue.Count > 0)
        {
            Action act;
            lock (this)
            {
                act = mMessageQueue.Dequeue();
            }
            act();
        }
    }

    private void StartPingThread(WebSocket socket, TimeSpan sleepTime)
    {
        var thr = new Thread(() => {
            // Sleeps before each ping, so the first ping comes sleepTime after opening. The loop
            // ends once this socket leaves the Open state.
            while (socket.ReadyState == WebSocketState.Open)
            {
                Thread.Sleep(sleepTime);
                DateTime pingStart = DateTime.Now;
                if (socket.Ping())
                {
                    DateTime pingEnd = DateTime.Now;
                    // For example, a pong 0.12 s after sending gives 0.12. A failed ping leaves
                    // the previous value.
                    mLastPingSecs = (float)(pingEnd - pingStart).TotalSeconds;
                }
            }
        });
        thr.IsBackground = true;
        thr.Start();
    }

    private void IgnoreExceptions(Action act)
    {
        try
        {
            act();
        }
        catch
        {

        }
    }
    
    #endregion
}
