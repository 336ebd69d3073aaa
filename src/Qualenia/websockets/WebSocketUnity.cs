using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace qualenia.websockets
{
    public class MessageEventArgs : EventArgs
    {
        public string Data { get; private set; }

        public MessageEventArgs(string data)
        {
            Data = data;
        }
    }

    public class ErrorEventArgs : EventArgs
    {
        public Exception Exception { get; private set; }
        public string Message { get; private set; }

        public ErrorEventArgs(string message, Exception exception)
        {
            Message = message;
            Exception = exception;
        }
    }

    public class CloseEventArgs : EventArgs
    {
        public ushort Code { get; private set; }
        public string Reason { get; private set; }
        public bool WasClean { get; private set; }

        public CloseEventArgs(ushort code, string reason, bool wasClean)
        {
            Code = code;
            Reason = reason;
            WasClean = wasClean;
        }
    }

    /// <summary>
    /// A websocket (WebSocketSharp) whose events are handed to the listeners on the main thread:
    /// with isPoolWs the socket's events are queued and raised from Update, else raised on the socket's thread.
    /// </summary>
    public class WebSocketUnity : MonoBehaviour
    {
        public event EventHandler onOpenEvent;
        public event EventHandler onMessageEvent;
        public event EventHandler onErrorEvent;
        public event EventHandler onCloseEvent;

        private WebSocketSharp.WebSocket _ws;
        private bool _isPoolWs;
        private readonly Queue<Action> _events = new Queue<Action>();

        public void Connect(string url, bool isPoolWs)
        {
            Close();
            _isPoolWs = isPoolWs;

            WebSocketSharp.WebSocket ws;
            try
            {
                ws = new WebSocketSharp.WebSocket(url);
            }
            catch (Exception ex)
            {
                Raise(onErrorEvent, new ErrorEventArgs(ex.Message, ex));
                return;
            }
            // WebSocketSharp's open() hands a message that came before OnOpen ended to delegate BeginInvoke, which .NET
            // does not run: that message is lost and no later one is raised. So OnOpen takes the messages queued so far
            // and keeps the queue's lock until open() has found the queue empty.
            object queueLock = typeof(WebSocketSharp.WebSocket).GetField("_forMessageEventQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ws);
            ws.OnOpen += (sender, e) =>
            {
                Post(ws, () => Raise(onOpenEvent, e));
                Monitor.Enter(queueLock);
                var queue = (Queue<WebSocketSharp.MessageEventArgs>) typeof(WebSocketSharp.WebSocket).GetField("_messageEventQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ws);
                while (queue.Count > 0)
                {
                    string data = queue.Dequeue().Data;
                    Post(ws, () => Raise(onMessageEvent, new MessageEventArgs(data)));
                }
            };
            ws.OnMessage += (sender, e) => Post(ws, () => Raise(onMessageEvent, new MessageEventArgs(e.Data)));
            ws.OnError += (sender, e) => Post(ws, () => Raise(onErrorEvent, new ErrorEventArgs(e.Message, e.Exception)));
            ws.OnClose += (sender, e) => Post(ws, () => Raise(onCloseEvent, new CloseEventArgs(e.Code, e.Reason, e.WasClean)));
            _ws = ws;
            // WebSocketSharp's own ...Async methods use delegate BeginInvoke, which .NET does not run: its blocking
            // calls run on a thread of their own
            Background(() =>
            {
                try
                {
                    ws.Connect();
                }
                finally
                {
                    if (Monitor.IsEntered(queueLock))
                    {
                        Monitor.Exit(queueLock);
                    }
                }
            });
        }

        public void Send(string message)
        {
            if (_ws == null)
            {
                Raise(onErrorEvent, new ErrorEventArgs("Send without a connection", null));
                return;
            }
            _ws.Send(message);
        }

        public void OnDisable()
        {
            Close();
        }

        private void Close()
        {
            WebSocketSharp.WebSocket ws = _ws;
            _ws = null;
            lock (_events)
            {
                _events.Clear();
            }
            if (ws != null)
            {
                Background(() => ws.Close());
            }
        }

        // on the socket's thread: the events of a socket that was closed or replaced are dropped
        private void Post(WebSocketSharp.WebSocket ws, Action raise)
        {
            if (!_isPoolWs)
            {
                if (ws == _ws)
                {
                    raise();
                }
                return;
            }
            lock (_events)
            {
                _events.Enqueue(() =>
                {
                    if (ws == _ws)
                    {
                        raise();
                    }
                });
            }
        }

        // on the main thread
        private void Update()
        {
            while (true)
            {
                Action raise;
                lock (_events)
                {
                    if (_events.Count == 0)
                    {
                        return;
                    }
                    raise = _events.Dequeue();
                }
                raise();
            }
        }

        private static void Background(Action run)
        {
            new Thread(() => run()) { IsBackground = true }.Start();
        }

        private void Raise(EventHandler handler, EventArgs args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
