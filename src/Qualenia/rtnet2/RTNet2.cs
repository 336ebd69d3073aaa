/*
 * Keeps a numbered, ordered exchange with a server through pluggable send, poll and push
 * functions, and turns it into a queue that the caller drains with Receive. StartReceive listens
 * on the push stream and polls whenever a whole wait period passes with nothing pushed; both paths
 * feed HandleMessage, which accepts payloads only in move order. Send queues outgoing items and
 * sends them one at a time. It advances the move order before the server answers and adopts the
 * returned tag afterwards. The first error from any path is stored, blocks further sends and
 * message handling, and from then on Receive reports that exception.
 */
using com.belvaro;
using System;
using System.Collections.Generic;
using System.Text;
using UniRx;
using UnityEngine;

namespace qualenia.rtnet2
{

    /// <summary>
    /// Position in the exchange: the move order expected next and the tag that goes with it.
    /// </summary>
    public class RTNetState
    {
        public RTNetState(int order, string tag = null)
        {
            this.MoveOrder = order;
            this.ETag = tag;
        }

        public int MoveOrder { get; private set; }
        public string ETag { get; private set; }
    }

    /// <summary>
    /// One server message. The payload constructor numbers payloads upward from firstorder, while
    /// the status-only constructor sets the order to -1 and leaves no payload.
    /// </summary>
    public class RTNetMessage<T, TStatus>
    {
        public RTNetMessage(int firstorder, TStatus status, T[] payloads, string nextEtag = null)
        {
            NextEtag = nextEtag;
            FirstPayloadMoveOrder = firstorder;
            Status = status;
            Payload = Functional.Option.Some(payloads);
        }

        public RTNetMessage(TStatus status, string nextEtag = null)
        {
            NextEtag = nextEtag;
            Status = status;
            FirstPayloadMoveOrder = -1;
            Payload = Functional.Option.None<T[]>();
        }

        public int FirstPayloadMoveOrder { get; private set; }
        public string NextEtag { get; private set; }
        public TStatus Status { get; private set; }
        public Functional.Option<T[]> Payload { get; private set; }
    }

    /// <summary>
    /// Server answer to a send: its status and the tag to use for the next move.
    /// </summary>
    public class RTNetSendReturn<TStatus>
    {
        public RTNetSendReturn(TStatus status, string etag = null)
        {
            ETag = etag;
            Status = status;
        }

        public string ETag { get; private set; }
        public TStatus Status { get; private set; }
    }

    public class RTNet2<T, TSend, TStatus> : IDisposable
    {
        public RTNet2(
            Func<RTNetState, TSend, UniRx.IObservable<RTNetSendReturn<TStatus>>> asender,
            Func<RTNetState, UniRx.IObservable<RTNetMessage<T, TStatus>>> apoller,
            UniRx.IObservable<RTNetMessage<T, TStatus>> rcv)
        {
            // Starts at move 0 with an empty tag until StartReceive sets the real position.
            NextCoreState = new RTNetState(0, string.Empty);
            Sender = asender;
            Poller = apoller;
            Receiver = rcv;
        }

        // Edit this to implement http, websocket or otherwise
        public Func<RTNetState, TSend, UniRx.IObservable<RTNetSendReturn<TStatus>>> Sender { get; set; }

        public Func<RTNetState, UniRx.IObservable<RTNetMessage<T, TStatus>>> Poller { get; private set; }

        public UniRx.IObservable<RTNetMessage<T, TStatus>> Receiver { get; private set; }

        public float PollWaitTimeSecs { get; private set; }

        public Functional.Option<Exception> LastError { get; private set; }

        private QualeniaLog mLog = QualeniaLogger.GetLog("rtnet2");
        private bool mSending;
        /// <summary>
        /// Time of the last handled message; only DebugText reads it.
        /// </summary>
        private float mLastInTime;

        public RTNetState NextCoreState { get; private set; }
        private Queue<TSend> mSendQueue = new Queue<TSend>();
        /// <summary>
        /// Holds everything for the caller in arrival order: statuses, accepted payloads and at
        /// most one exception.
        /// </summary>
        private Queue<RTNetRcv<T, TStatus>> mRcvQueue = new Queue<RTNetRcv<T, TStatus>>();

        /// <summary>
        /// Holds the StartReceive subscriptions; Dispose releases them and resets this to the empty
        /// disposable.
        /// </summary>
        private IDisposable mDispose = Disposable.Empty;

        public void StartReceive(int nextMoveOrder, float pollwaitsecs, string nextEtag = null)
        {
            NextCoreState = new RTNetState(nextMoveOrder, nextEtag);

            PollWaitTimeSecs = pollwaitsecs;
            mLastInTime = Time.time;

            var sub = new CompositeDisposable();

            // Share lets both pipelines below use one subscription to the receiver. The first
            // groups pushed messages into windows of pollwaitsecs and polls with the current state
            // after each window that had none. With 2 seconds and a silent channel, a poll runs
            // every 2 seconds. Poll replies go straight to HandleMessage and do not count as
            // pushed messages.
            var rxch = Receiver.Share();
            // innactivity buffer -> query
            rxch
                .Buffer(TimeSpan.FromSeconds(pollwaitsecs))
                .Where(l => l.Count == 0)
                .SelectMany(l => Poller(NextCoreState))
                .Subscribe(HandleMessage, HandleError)
                .AddTo(sub);

            // rx subscribers
            rxch
                .Subscribe(HandleMessage, HandleError)
                .AddTo(sub);

            mDispose = sub;
        }

        public void Dispose()
        {
            // Only the receive pipelines are released; sends already in flight still report back
            // through their own subscriptions.
            mDispose.Dispose();

            mDispose = Disposable.Empty;
        }

        public bool IsError
        {
            get
            {
                return LastError.IsSome;
            }
        }

        // Any message order, skip receipt log
        void HandleMessage(RTNetMessage<T, TStatus> message)
        {
            // Once an error is stored, later messages are dropped unread.
            if (IsError) return;
            mLastInTime = Time.time;

            // A status is queued for every message, ahead of its payloads, even when the message
            // has no payload.
            mRcvQueue.Enqueue(new RTNetRcvStatus<T, TStatus>(message.Status));

            message.Payload.MatchAction(payload =>
            {
                for (int i = 0; i < payload.Length; i++)
                {
                    // Each payload is matched against the expected move. With expected move 5 and
                    // a message starting at 4 with three payloads, move 4 is discarded and moves 5
                    // and 6 are queued, leaving the expected move at 7 with the message's tag.
                    var order = message.FirstPayloadMoveOrder + i;

                    if (order == NextCoreState.MoveOrder)
                    {
                        // This message is sequential, handle it
                        mRcvQueue.Enqueue(new RTNetRcvPayload<T, TStatus>(payload[i]));
                        NextCoreState = new RTNetState(order + 1, message.NextEtag);
                    }
                    else
                    {
                        // This message skipped, ignore it.
                        mLog.LogWarning("Discarding message as order=" + order + " != " + NextCoreState.MoveOrder);
                    }
                }
            });
        }

        // May send next item from queue
        void SendNext()
        {

            // After an error nothing more is sent, and the queue keeps whatever it holds.
            if (IsError) return;

            // mSending keeps one send in flight; the next send starts only from the success
            // callback of the previous one.
            if (!mSending && mSendQueue.Count > 0)
            {
                mSending = true;
                var payload = mSendQueue.Dequeue();

                // sendCore is the state sent with this item, and HandleSendReturn later compares
                // against it.
                var sendCore = NextCoreState;

                // Optimistically assume the server receives the sent message & returns a success state.
                // Unless this is a security thing it's safe to advance this state here, then correct it later when send confirmation is received.
                // This will mean the user sees results faster than the roundtrip to the server, which seems more logical to me.
                NextCoreState = new RTNetState(sendCore.MoveOrder + 1, sendCore.ETag);

                Sender(sendCore, payload).Subscribe(
                    (RTNetSendReturn<TStatus> m) =>
                    {
                        // Monitor send returns and ensure they are handled in order
                        HandleSendReturn(sendCore, m);
                        mSending = false;
                        SendNext();
                    },
                    (Exception err) =>
                    {
                        // A failed send stores the error, which stops any further sending.
                        HandleError(err);
                    }
                );
            }
        }

        public void Send(TSend payload)
        {
            if (IsError) return;

            mSendQueue.Enqueue(payload);
            SendNext();
        }

        public RTNetRcv<T, TStatus> EMPTY_RECEIVE = new RTNetRcvEmpty<T, TStatus>();
        public RTNetRcv<T, TStatus> Receive()
        {
            if (mRcvQueue.Count == 0)
            {
                return EMPTY_RECEIVE;
            }

            // After an error the queue holds at least the exception item and is never dequeued
            // again, so every later call returns a new exception result.
            return LastError.Match(
                (ex) => (RTNetRcv<T, TStatus>)new RTNetRcvException<T, TStatus>(ex),
                () => mRcvQueue.Dequeue()
            );
        }

        void HandleSendReturn(RTNetState sendState, RTNetSendReturn<TStatus> m)
        {

            if (IsError) return;

            // After an emit return there will always be another null-payload message on the receive channel as
            // the comet '__'-turn handler.
            if (NextCoreState.MoveOrder == sendState.MoveOrder + 1)
            {
                // The returned status and tag apply only if no received payload moved the order
                // past the optimistic step. A send at move 3 sets the order to 4; if a push
                // meanwhile took it to 5, this return is ignored.
                mRcvQueue.Enqueue(new RTNetRcvStatus<T, TStatus>(m.Status));
                // This might not actually be a correct order! If this is a challenge message, the subsequent choice
                // is all goof. It will be immediately corrected when the RTDatabase.Instance.Snapshot notification comes down the
                // channel, but the tag just returned has to be capable of completing this move - Maybe we should
                // include it in the move payload.
                NextCoreState = new RTNetState(NextCoreState.MoveOrder, m.ETag);
            }
        }

        void HandleError(Exception ex)
        {
            // Only the first error is kept, logged and queued; later errors are ignored.
            if (LastError.IsNone)
            {
                LastError = Functional.Option.Some(ex);
                Debug.LogError(LastError);
                mRcvQueue.Enqueue(new RTNetRcvException<T, TStatus>(ex));
            }
        }

        public int SendQueueLength
        {
            get
            {
                // Counts the item in flight too, so one item sending with two queued gives 3.
                return mSendQueue.Count + (mSending ? 1 : 0);
            }
        }

        /// <summary>
        /// Builds three lines: the order, tag and send queue length; the seconds since the last
        /// handled message; and the stored error message, or nothing.
        /// </summary>
        public string DebugText()
        {
            var sb = new StringBuilder();
            sb.AppendLine(string.Format("CoreState: {0} {1} {2}", NextCoreState.MoveOrder, NextCoreState.ETag, SendQueueLength));
            sb.AppendLine(string.Format("LastIn -{0}s", Time.time - mLastInTime));
            sb.AppendLine(string.Format("LastErr {0}", LastError.Match(ex => ex.Message, () => string.Empty)));
            return sb.ToString();
        }
    }

    /// <summary>
    /// Result of Receive. Each subclass calls exactly one of the four functions given to Match, so
    /// callers handle the payload, status, error and empty cases without type checks.
    /// </summary>
    public abstract class RTNetRcv<T, TStatus>
    {
        protected RTNetRcv()
        {

        }

        abstract public R Match<R>(Func<T, R> payloadAction, Func<TStatus, R> statusAction, Func<Exception, R> exAction, Func<R> emptyAction);

        /// <summary>
        /// Runs act only for a payload and reports whether it ran; MatchStatus and MatchException
        /// do the same for their own cases.
        /// </summary>
        public bool MatchPayload(Action<T> act)
        {
            return Match(
              (t) => { act(t); return true; },
              (s) => false,
              (ex) => false,
               () => false
            );
        }

        public bool MatchStatus(Action<TStatus> act)
        {
            return Match(
              (t) => false,
              (s) => { act(s); return true; },
              (ex) => false,
               () => false
            );
        }

        public bool MatchException(Action<Exception> act)
        {
            return Match(
              (t) => false,
              (s) => false,
              (ex) => { act(ex); return true; },
              () => false
            );
        }
    }

    public class RTNetRcvPayload<T, TStatus> : RTNetRcv<T, TStatus>
    {
        private T mPayload;

        public RTNetRcvPayload(T payload)
        {
            mPayload = payload;
        }

        public override R Match<R>(Func<T, R> payloadAction, Func<TStatus, R> statusAction, Func<Exception, R> exAction, Func<R> emptyAction)
        {
            return payloadAction(mPayload);
        }
    }

    public class RTNetRcvStatus<T, TStatus> : RTNetRcv<T, TStatus>
    {
        private TStatus mStatus;

        public RTNetRcvStatus(TStatus status)
        {
            mStatus = status;
        }

        public override R Match<R>(Func<T, R> payloadAction, Func<TStatus, R> statusAction, Func<Exception, R> exAction, Func<R> emptyAction)
        {
            return statusAction(mStatus);
        }
    }

    public class RTNetRcvException<T, TStatus> : RTNetRcv<T, TStatus>
    {
        private Exception mException;

        public RTNetRcvException(Exception ex)
        {
            mException = ex;
        }

        public override R Match<R>(Func<T, R> payloadAction, Func<TStatus, R> statusAction, Func<Exception, R> exAction, Func<R> emptyAction)
        {
            return exAction(mException);
        }
    }

    public class RTNetRcvEmpty<T, TStatus> : RTNetRcv<T, TStatus>
    {
        public RTNetRcvEmpty()
        {
        }

        public override R Match<R>(Func<T, R> payloadAction, Func<TStatus, R> statusAction, Func<Exception, R> exAction, Func<R> emptyAction)
        {
            return emptyAction();
        }
    }

}
