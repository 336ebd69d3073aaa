/*
 * Keeps the client in step with the server's message stream, which is numbered by sequence.
 * StartNetwork starts four coroutines: fast receiver polling; a slower HTTP poller that waits
 * while the receiver has delivered recently; a sender that sends queued messages one at a time
 * using the current eTag; and a watcher that reopens HTTP polling when the receiver fails. Every
 * incoming response passes through ProcessNetworkResponse, which accepts only the next sequence
 * number, advances _lastSequenceNum and _nextEtag, and queues the message for Receive. Failures
 * are reported through onOutOfSyncError and onFatalError, and a fatal report also throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.belvaro;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;

namespace com.belvaro.rtnetwork
{
    /// <summary>
    /// One server message together with its sequence number and the eTag it leaves the stream at.
    /// </summary>
    public class NetworkResponse
    {
        public string eTag;
        public int sequenceNum;
        public INetworkMessage message;

        public NetworkResponse(int seq, string etag, INetworkMessage msg)
        {
            eTag = etag;
            sequenceNum = seq;
            message = msg;
        }
    }

    /// <summary>
    /// State shared with IPoller: the poller fills status, response and errorMessage, and the
    /// manager reads them after the poll coroutine completes.
    /// </summary>
    public class PollRequest
    {
        public int sequenceNum;
        public NetworkStatus status;

        public NetworkResponse[] response;

        public string errorMessage;

        public PollRequest(int sequenceNum)
        {
            this.sequenceNum = sequenceNum;
        }
    }

    [Serializable]
    public class StringUnityEvent : UnityEvent<string> { }

    /// <summary>
    /// RT network manager provides:
    /// 
    /// - continues poll (http poll and receiver) from the server after startNetwork
    /// - sending new messages to the server
    /// - added missing messages between http poll and receiver
    /// </summary>
    public class RTNetworkManager : MonoBehaviour
    {
        public IPoller poller;
        public IReceiver receiver;
        public ISender sender;
        public UnityEvent onOutOfSyncError;
        public StringUnityEvent onFatalError;

        public float startHttpPollerTimeDelta = 5f; // seconds to wait before http poller starts (receiver working in almost realtime via web sockets)
        public float httpPollingTimeDelta = 2f; // seconds between http polls
        public float pollingReceiverTimeDelta = 0.1f; // time between polls to websocket receiver

        private PollRequest _pollRequest;
        private SendRequest _sendRequest;

        private string _nextEtag; // current level of messages/last processed message
        /// <summary>
        /// One counter for both directions: incoming messages advance it, and Send increments it
        /// for each outgoing message.
        /// </summary>
        private int _lastSequenceNum = 0;

        /// <summary>
        /// Time of the last non-empty receiver batch. PollerCoroutine holds off HTTP polls while
        /// this is recent.
        /// </summary>
        private float _lastMessagesFromReceiverTime;

        private Queue<INetworkMessage> _receivedMessagesQueue = new Queue<INetworkMessage>();
        private Queue<ISendNetworkMessage> _sendingMessagesQueue = new Queue<ISendNetworkMessage>();

        private QualeniaLog mLogger = QualeniaLogger.GetLog("RTNetworkManager");

        public int ReceivedMessagesQueue { get { return _receivedMessagesQueue.Count; } }
        public int SendingMessagesQueue { get { return _sendingMessagesQueue.Count; } }
        public string NextEtag { get { return _nextEtag; } }
        public int LastSequenceNum { get { return _lastSequenceNum; } }
        public float LastMessagesFromReceiverTime { get { return _lastMessagesFromReceiverTime; } }
        public PollRequest PollRequest { get { return _pollRequest; } }
        public SendRequest SendRequest { get { return _sendRequest; } }

        /// <summary>
        /// Call this function after player saved state before exit from app
        /// </summary>
        public void StartNetwork(string nextEtag, int lastSequenceNum)
        {
            mLogger.Log("StartNetwork {0} {1}", nextEtag, lastSequenceNum);

            // These come from saved state, so in-order receiving resumes at lastSequenceNum + 1.
            _nextEtag = nextEtag;
            _lastSequenceNum = lastSequenceNum;

            // get poller/receiver
            poller = gameObject.GetComponentInChildren<IPoller>();
            receiver = gameObject.GetComponentInChildren<IReceiver>();
            sender = gameObject.GetComponentInChildren<ISender>();

            // The lookup includes this object itself. The throw happens before any coroutine
            // starts.
            if (poller == null || receiver == null || sender == null)
            {
                throw new InvalidProgramException("[RTNetworkManager] IPoller, IReceiver and ISender must be children of RTNetworkManager in hierarchy");
            }

            StartCoroutine(ReceiverCoroutine());
            StartCoroutine(PollerCoroutine());
            StartCoroutine(SenderCoroutine());
            StartCoroutine(UpdateNetworkStatus());
        }

        /// <summary>
        /// Apply received messages from network
        /// </summary>
        /// <returns></returns>
        public INetworkMessage Receive()
        {
            // Returns one message per call and null when the queue is empty, so callers drain it
            // by looping until null.
            if (_receivedMessagesQueue != null && _receivedMessagesQueue.Count > 0)
            {
                return _receivedMessagesQueue.Dequeue();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Send new messages to server
        /// </summary>
        public int Send(ISendNetworkMessage message)
        {
            // Example: with the counter at 41, the message gets 42 and 42 is returned. Because the
            // counter moves here, a later response carrying this same number falls into the
            // equal-number branch of ProcessNetworkResponse, not the next-number branch.
            _lastSequenceNum++;
            message.MessageSequenceNum = _lastSequenceNum;
            _sendingMessagesQueue.Enqueue(message);
            return _lastSequenceNum;
        }

        /// <summary>
        /// Change pollers delays
        /// </summary>
        public void SetTimers(float startPoller, float pollerDelta, float receiverDelta)
        {
            // A new pollerDelta lasts only until the next RetryRequred or Done poll, when
            // PollerCoroutine resets it from the base value it captured at start.
            startHttpPollerTimeDelta = startPoller;
            httpPollingTimeDelta = pollerDelta;
            pollingReceiverTimeDelta = receiverDelta;
        }

        IEnumerator ReceiverCoroutine()
        {
            while (true)
            {
                PollReceiver();
                // Default interval is 0.1 s.
                yield return new WaitForSeconds(pollingReceiverTimeDelta);
            }
        }

        void RaiseOutOfSyncError()
        {
            mLogger.LogWarning("OutOfSync");
            onOutOfSyncError.Invoke();
        }

        void RaiseFatalError(string message)
        {
            mLogger.LogWarning("Fatal Error {0}", message);

            onFatalError.Invoke(message);
            // Listeners run first; the throw then ends the coroutine step that called this method.
            throw new InvalidOperationException("Fatal error: " + message);
        }

        IEnumerator PerformPoll()
        {
            // A fresh request for every poll, so GetPollingStatus always reflects the latest one.
            _pollRequest = new PollRequest(_lastSequenceNum);
            {
                IEnumerator co;
                try
                {
                    // Only creating the iterator is guarded. C# forbids yield return inside a try
                    // with a catch, so errors raised while the poll coroutine runs are not caught
                    // here.
                    co = poller.Poll(_pollRequest);
                }
                catch (Exception exn)
                {
                    _pollRequest.status = NetworkStatus.FatalError;
                    RaiseFatalError(exn.Message);
                    yield break;
                }
                yield return StartCoroutine(co);
            }
            // RetryRequred has no case here; PollerCoroutine shortens the interval instead.
            switch (_pollRequest.status)
            {
                case NetworkStatus.OutOfSync:
                    mLogger.LogWarning("Poller error {0}", _pollRequest.errorMessage);
                    RaiseOutOfSyncError();
                    break;
                case NetworkStatus.FatalError:
                    RaiseFatalError(_pollRequest.errorMessage);
                    break;
                case NetworkStatus.Done:
                    ProcessNetworkResponse(_pollRequest.response);
                    break;
                case NetworkStatus.InProgress:
                    RaiseFatalError("Poller returned InProgress response");
                    break;
            }
        }

        IEnumerator PollerCoroutine()
        {
            // Captured once, so it is the reference value for every later reset.
            var basePollingTimeDelta = httpPollingTimeDelta;

            while (true)
            {
                yield return StartCoroutine(PerformPoll());

                if (_pollRequest.status == NetworkStatus.RetryRequred)
                {
                    // Example: with a 2 s base, a retry poll sets 1 s and the next Done restores 2
                    // s. Other statuses keep the current value.
                    httpPollingTimeDelta = basePollingTimeDelta * 0.5f; // twice faster
                }
                else if (_pollRequest.status == NetworkStatus.Done)
                {
                    httpPollingTimeDelta = basePollingTimeDelta;
                }

                // Example with defaults 5 s and 2 s: receiver data at t=100 and a poll at t=101
                // mean the next poll waits until t≥105. Checks run in 1 s steps, so the poll can
                // start up to about a second late.
                var lastPollTime = Time.realtimeSinceStartup;
                while (true)
                {
                    var now = Time.realtimeSinceStartup;
                    // We don't make http polls if some messages has been received recently or to quick for http poll
                    if (now >= _lastMessagesFromReceiverTime + startHttpPollerTimeDelta && now >= lastPollTime + httpPollingTimeDelta)
                        break;
                    yield return new WaitForSeconds(1);
                }
            }
        }

        IEnumerator SendMessageCoroutine(ISendNetworkMessage tosend)
        {
            int errorCount = 0;

            while (true)
            {
                // Drains pending receiver messages first, so _nextEtag is as current as possible
                // before the request is built.
                PollReceiver();

                // Rebuilt on every attempt, so a retry uses any eTag that arrived meanwhile.
                _sendRequest = new SendRequest(_nextEtag, tosend);

                mLogger.Log("Sending {0}", _sendRequest.eTag);

                IEnumerator co;
                try
                {
                    co = sender.Send(_sendRequest);
                }
                catch (Exception exn)
                {
                    RaiseFatalError(exn.Message);
                    break;
                }
                yield return StartCoroutine(co);

                switch (_sendRequest.status)
                {
                    case NetworkStatus.RetryRequred:
                        mLogger.LogWarning("Error sending {0}: {1}", _sendRequest.eTag, _sendRequest.errorMessage);
                        errorCount++;
                        // Consecutive retries wait errorCount² seconds (1, 4, 9, 16). The fifth
                        // raises a fatal error. OutOfSync results also count here through the goto
                        // below.
                        if (errorCount < 5)
                        {
                            // small delay to recover
                            yield return new WaitForSeconds(errorCount * errorCount);
                        }
                        else
                        {
                            RaiseFatalError(_sendRequest.errorMessage);
                        }
                        break;
                    case NetworkStatus.FatalError:
                        RaiseFatalError(_sendRequest.errorMessage);
                        break;
                    case NetworkStatus.OutOfSync:
                        mLogger.LogWarning("Error sending {0}: {1}", _sendRequest.eTag, _sendRequest.errorMessage);
                        RaiseOutOfSyncError();
                        goto case NetworkStatus.RetryRequred; // wait, then resend with the tag the receiver or poller brought meanwhile
                    case NetworkStatus.Done:
                        if (tosend.OnSentAction != null)
                            tosend.OnSentAction(tosend);
                        // The reply's eTag becomes the base for the next send.
                        // ProcessNetworkResponse may overwrite it if the reply is the next number
                        // in sequence.
                        _nextEtag = _sendRequest.response.eTag;
                        ProcessNetworkResponse(new NetworkResponse[] { _sendRequest.response });
                        // yield break finishes only this message; SenderCoroutine then takes the
                        // next one.
                        errorCount = 0;
                        yield break;
                    case NetworkStatus.InProgress:
                        RaiseFatalError("Sender returned InProgress response");
                        break;
                }
            }
        }

        /// <summary>
        /// Sends strictly one message at a time in queue order, waiting one frame between checks.
        /// </summary>
        IEnumerator SenderCoroutine()
        {
            while (true)
            {
                if (_sendingMessagesQueue.Count > 0)
                {
                    var tosend = _sendingMessagesQueue.Dequeue();

                    yield return StartCoroutine(SendMessageCoroutine(tosend));
                }

                yield return 0;
            }
        }

        public NetworkStatus GetPollingStatus()
        {
            // Before the first poll there is no request, so the status reads Done.
            if (_pollRequest == null)
                return NetworkStatus.Done;
            return _pollRequest.status;
        }

        public NetworkStatus GetSendingStatus()
        {
            if (_sendRequest == null)
                return NetworkStatus.Done;
            return _sendRequest.status;
        }

        void PollReceiver()
        {
            var received = receiver.Receive();
            // A null or empty batch leaves the timestamp unchanged, letting the HTTP poller resume
            // once the delay passes.
            if (received != null && received.Length > 0)
            {
                _lastMessagesFromReceiverTime = Time.realtimeSinceStartup;
                ProcessNetworkResponse(received);
            }
        }

        void ProcessNetworkResponse(NetworkResponse[] messages)
        {
            if (messages == null || messages.Length == 0)
                return;

            // Example with _lastSequenceNum 10: seq 11 is accepted (counter 11); seq 10 is queued
            // as timerOnly; seq 13 raises out-of-sync and is dropped with the counter unchanged;
            // seq 9 is ignored.
            for (int i = 0; i < messages.Length; i++)
            {
                // The throw stops the batch midway; earlier entries in it are already queued.
                if (messages[i].message == null)
                    throw new Exception("Null message is not allowed in ProcessNetworkResponse");

                if (messages[i].sequenceNum == _lastSequenceNum + 1)
                {
                    // Right order message. Act it.
                    _lastSequenceNum = messages[i].sequenceNum;
                    _nextEtag = messages[i].eTag;
                    messages[i].message.NetworkMessageType = NetworkMessageType.normal;
                    _receivedMessagesQueue.Enqueue(messages[i].message);

                }
                else if (messages[i].sequenceNum == _lastSequenceNum)
                {
                    // Some old update message. We don't need it, but we will act for secure that local timer will not stop.
                    messages[i].message.NetworkMessageType = NetworkMessageType.timerOnly;
                    _receivedMessagesQueue.Enqueue(messages[i].message);
                }
                else if (messages[i].sequenceNum > _lastSequenceNum + 1)
                {
                    // Some message is missed!!!
                    QualeniaLogger.LogError("Some message is missed!");
                    RaiseOutOfSyncError();
                }
                else
                {
                    // If some message was received earlier via poller - ignore all repeatd receive from websocket
                    QualeniaLogger.LogWarning("Too old message is received!");
                }
            }
        }

        /// <summary>
        /// Check for receiver state
        /// </summary>
        public IEnumerator UpdateNetworkStatus()
        {
            while (true)
            {
                if (receiver.Status == NetworkStatus.FatalError)
                {
                    // Backdated by startHttpPollerTimeDelta + 1, so the poller's receiver gate is
                    // already open. With a 5 s delay it is set to now − 6. This is rechecked every
                    // frame.
                    _lastMessagesFromReceiverTime = Time.realtimeSinceStartup - startHttpPollerTimeDelta - 1;
                }
                yield return null;
            }
        }

        /// <summary>
        /// True only when nothing is queued and the last send (if any) finished Done.
        /// </summary>
        public bool IsAllSent { get { return (_sendingMessagesQueue.Count == 0 && GetSendingStatus() == NetworkStatus.Done); } }

        /// <summary>
        /// Checks once per frame. Callers yield on it or pass it to StartCoroutine to wait for the
        /// send queue to finish.
        /// </summary>
        public IEnumerator WaitForAllSent()
        {
            while (true)
            {
                if (IsAllSent)
                    yield break;
                yield return 0;
            }
        }
    }
}
