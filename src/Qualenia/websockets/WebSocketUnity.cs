/*
 * WebSocketUnity wraps a ClientWebSocket for MonoBehaviour code. Connect starts a receive loop on
 * a pool thread, which joins frames into whole messages and posts open, message, error and close
 * events into a locked queue. Update drains that queue on the main thread. Each posted event
 * checks that its socket is still current, so a Connect or Close drops the events of the socket it
 * replaces. Sends are chained on one task so they go out one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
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
    /// A websocket whose events are queued and raised from Update, on the main thread.
    /// </summary>
    public class WebSocketUnity : MonoBehaviour
    {
        public event EventHandler onOpenEvent;
        public event EventHandler onMessageEvent;
        public event EventHandler onErrorEvent;
        public event EventHandler onCloseEvent;

        /// <summary>
        /// This is the current socket. Queued events compare against it when they run, and setting
        /// it to null or to a new socket silences the old one.
        /// </summary>
        private ClientWebSocket _ws;
        /// <summary>
        /// The tail of the send chain; each Send appends to it and Close waits on it.
        /// </summary>
        private Task _sending = Task.CompletedTask;
        /// <summary>
        /// This queue is shared by the receive thread and the main thread, and is only touched
        /// under its lock.
        /// </summary>
        private readonly Queue<Action> _events = new Queue<Action>();

        public void Connect(string url, bool isPoolWs)
        {
            // The previous socket is closed first, so its pending events are cleared and any it
            // posts later are dropped.
            Close();
            var ws = new ClientWebSocket();
            // The local copy is what Receive and the posted events use, so later changes to _ws do
            // not redirect this loop.
            _ws = ws;
            Task.Run(() => Receive(ws, url));
        }

        // one send at a time, in the order called
        public void Send(string message)
        {
            // The socket is captured when Send is called, so a send queued before a Connect still
            // goes to the old socket.
            ClientWebSocket ws = _ws;
            var bytes = new ArraySegment<byte>(Encoding.UTF8.GetBytes(message));
            // ContinueWith runs whether or not the previous send failed, and Unwrap makes _sending
            // finish only when this SendAsync itself has finished.
            _sending = _sending.ContinueWith(t => ws.SendAsync(bytes, WebSocketMessageType.Text, true, CancellationToken.None)).Unwrap();
        }

        public void OnDisable()
        {
            Close();
        }

        private void Close()
        {
            ClientWebSocket ws = _ws;
            // Clearing _ws first makes any event of this socket, already queued or posted later,
            // fail the ws == _ws check.
            _ws = null;
            lock (_events)
            {
                _events.Clear();
            }
            if (ws != null)
            {
                // after the sends; a socket still connecting, or unanswered for a second, is aborted
                _sending.ContinueWith(t => ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", new CancellationTokenSource(1000).Token)).Unwrap().ContinueWith(t => ws.Dispose());
                // Sends after the close start a fresh chain instead of waiting behind the closing
                // socket.
                _sending = Task.CompletedTask;
            }
        }

        // on a pool thread; a message may span several frames
        private async Task Receive(ClientWebSocket ws, string url)
        {
            try
            {
                await ws.ConnectAsync(new Uri(url), CancellationToken.None);
                Post(ws, () => Raise(onOpenEvent, EventArgs.Empty));
                // Reads are at most 8192 bytes, so a 20000-byte message takes at least three
                // reads, gathered in the stream until EndOfMessage.
                var buffer = new byte[8192];
                var message = new MemoryStream();
                while (true)
                {
                    WebSocketReceiveResult result = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (result.MessageType == WebSocketMessageType.Close)
                    {
                        // CloseReceived means the server closed first, so the close is echoed back
                        // to finish the handshake before the event is raised.
                        if (ws.State == WebSocketState.CloseReceived)
                        {
                            await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        }
                        // A close frame without a status is reported as
                        // WebSocketCloseStatus.Empty.
                        var closed = new CloseEventArgs((ushort) (result.CloseStatus ?? WebSocketCloseStatus.Empty), result.CloseStatusDescription, true);
                        Post(ws, () => Raise(onCloseEvent, closed));
                        return;
                    }
                    message.Write(buffer, 0, result.Count);
                    if (result.EndOfMessage)
                    {
                        var received = new MessageEventArgs(Encoding.UTF8.GetString(message.ToArray()));
                        // The stream is reset so the next message starts empty.
                        message.SetLength(0);
                        Post(ws, () => Raise(onMessageEvent, received));
                    }
                }
            }
            catch (Exception ex)
            {
                // as in WebSocketSharp, a close follows (callers act on it)
                Post(ws, () => Raise(onErrorEvent, new ErrorEventArgs(ex.Message, ex)));
                // Code 1006 with WasClean false marks the connection as lost rather than closed by
                // handshake.
                Post(ws, () => Raise(onCloseEvent, new CloseEventArgs(1006, ex.Message, false)));
            }
        }

        // the events of a socket that was closed or replaced are dropped
        private void Post(ClientWebSocket ws, Action raise)
        {
            lock (_events)
            {
                _events.Enqueue(() =>
                {
                    // The check runs when the event is raised on the main thread, not when it is
                    // posted, so a Close in between still drops it.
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
                // The lock is held only to dequeue, so handlers run outside it and may call
                // Connect, Send or Close, which take the same lock.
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

        private void Raise(EventHandler handler, EventArgs args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }
}
