/*
 * Turns a WebSocket connection into a stream of text messages delivered on Unity's main thread.
 * Each subscription hooks the message and open handlers. It also starts a timer that pings at the
 * given interval and closes the socket when a ping fails, and it reconnects after the same
 * interval whenever the socket closes. Socket errors are only logged, so the stream never ends
 * with an error. Disposing the subscription closes the socket and unhooks the handlers.
 */
using com.belvaro;
using System;
using UniRx;

namespace qualenia.rtnet2
{
    public class RtWebsocket
    {
        public RtWebsocket()
        {

        }

        public static UniRx.IObservable<string> Connect(string url, float pingTimeSecs = 5.0f)
        {
            var pingTime = TimeSpan.FromSeconds(pingTimeSecs);

            var log = QualeniaLogger.GetLog("RtWebsocket " + url);

            // One socket is created per Connect call, and every subscription to the returned
            // stream shares it.
            var ws = new WebSocketSharp.WebSocket(url);
            ws.OnError += (sender, e) =>
            {
                log.LogException(e.Exception);
            };

            var o = Observable.Create<string>(
                (obs) =>
                {
                    EventHandler onOpen = (sender, e) => log.Log("Connected");
                    ws.OnOpen += onOpen;

                    var d = new CompositeDisposable();

                    ReconnectOnClose(ws, pingTime, log).AddTo(d);
                    ping(ws, pingTime, log).AddTo(d);

                    Disposable.Create(() =>
                    {
                        ws.CloseAsync();
                    }).AddTo(d);

                    EventHandler<WebSocketSharp.MessageEventArgs> onMessage = (sender, e) => { obs.OnNext(e.Data); };
                    ws.OnMessage += onMessage;
                    Disposable.Create(() => { ws.OnOpen -= onOpen; ws.OnMessage -= onMessage; }).AddTo(d);
                    log.Log("Connecting...");
                    ws.ConnectAsync();

                    return d;
                }
            );

            // Moves delivery to Unity's main thread before subscribers see the messages.
            return o.ObserveOnMainThread();
        }

        private static IDisposable ping(WebSocketSharp.WebSocket ws, TimeSpan pingTime, QualeniaLog log)
        {
            return Observable
                .Interval(pingTime)
                .Subscribe((l) =>
                {
                    if (!ws.Ping())
                    {
                        log.Log("Ping failed");
                        ws.CloseAsync();
                    }
                });
        }

        private static IDisposable ReconnectOnClose(WebSocketSharp.WebSocket ws, TimeSpan pingTime, QualeniaLog log)
        {
            // Every close, including one caused by a failed ping, starts a reconnect one ping
            // interval later; with the default 5 seconds, the socket retries 5 seconds after
            // closing.
            var closeO = Observable.FromEventPattern<EventHandler<WebSocketSharp.CloseEventArgs>, WebSocketSharp.CloseEventArgs>((h) => h, (h) => ws.OnClose += h, (h) => ws.OnClose -= h);

            return closeO
                .Delay(pingTime)
                .Subscribe((e) =>
                {
                    log.Log("Reconnecting...");
                    ws.ConnectAsync();
                });
        }
    }
}
