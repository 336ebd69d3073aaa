/*
 * Sends queued game moves by HTTP during a game whose move token is held on wsBattleboard.wsgame.
 * Update starts a SendMoves coroutine in a frame where moves are waiting and wsgame.MoveToken is
 * not empty; SendMoves takes the first move, builds its fields with BuildRequest and sends them
 * through HTTPSendMoveWithTimeout, retrying after timeouts. Because SendMoves clears MoveToken as
 * soon as the request is created, the next move goes out only after a new token is placed on
 * wsgame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.CthulhuRealms.UI.Scripts;
using CthulhuRealmsCore;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace Assets.CthulhuRealms.UI.Scripts
{
    /// <summary>
    /// Polls one WWW request and reports the outcome in error: null on success, "timeout", the WWW
    /// error text, or "outofsync" when the reply is not accepted.
    /// </summary>
    public class HTTPSendMoveWithTimeout
    {
        public WWW www;
        public string error = null;
        public float timeout = 5;

        public IEnumerator Send()
        {
            float endTime = Time.time + timeout;

            // Checks every 0.1 seconds; with the default timeout of 5, a request not done about 5
            // seconds of Time.time after Send starts counts as a timeout.
            while (true)
            {
                if (www.isDone)
                {
                    break;
                }

                if (Time.time > endTime)
                {
                    error = "timeout";
                    yield break;
                }
                else
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }

            if (www.error != null)
            {
                error = www.error;
                yield break;
            }
            // A reply is accepted only if it parses as a JSON object of strings whose "Result" is
            // "OK".
            Dictionary<string, string> response = JsonConvert.DeserializeObject<Dictionary<string, string>>(www.text);
            if (!response.ContainsKey("Result") || response["Result"] != "OK")
            {
                com.belvaro.QualeniaLogger.LogWarning("Not valid HTTP move submittion [{0}]", www.text);
                error = "outofsync";
                yield break;
            }
        }
    }
    public class HTTPMoveSender : MonoBehaviour
    {
        public WsBattleBoard wsBattleboard;

        public UnityEvent SendingEvent;
        public UnityEvent StopSendingEvent;

        /// <summary>
        /// Counts timeouts in a row; it is kept across moves and reset after any successful send.
        /// </summary>
        private int reconnectCounter = 0;

        [HideInInspector]
        public bool senderDone = true;


        [NonSerialized]
        private List<GameMove> moveQueue = new List<GameMove>();

        private NetworkGame gameInfo
        {
            get;
            set;
        }

        public void SendMove(GameMove move)
        {
            Debug.Log("[SendMove] " + move.ToString());
            moveQueue.Add(move);
        }

        public int GetQueueCount()
        {
            return moveQueue.Count;
        }

        /// <summary>
        /// Sanity values come from the live game state rather than from the move, and TimerDelta is
        /// sent along.
        /// </summary>
        private Dictionary<string, object> BuildRequest(GameMove move, string token)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            IDictionary<object, object> hash = new Dictionary<object, object>();

            move.SaveToHash(hash);
            data["MoveData"] = JsonConvert.SerializeObject(hash);
            data["TimerDelta"] = move.TimerDelta;

            if (move is EndTurnMove)
            {
                // A forced end of turn is told apart from a normal one by its own action name.
                if ((move as EndTurnMove).forced)
                {
                    data["ServerAction"] = "ForcedNextTurn";
                }
                else
                {
                    data["ServerAction"] = "NextTurn";
                }
            }
            else if(move is ConcedeMove)
            {
                // The conceding sender loses: if the sender is the first player the action is
                // "Win2", otherwise "Win1".
                int winner = move.SenderId == wsBattleboard.underlyingGameController.State.Players[0].PlayerId ? 2 : 1;
                data["ServerAction"] = "Win" + winner;
            }
            else if (wsBattleboard.underlyingGameController != null && wsBattleboard.underlyingGameController.State.GameEnded || move is ConcedeMove)
            {
                // Once the game has ended, the action names the winner: "Win1" for the first
                // player and "Win2" otherwise.
                int winner = wsBattleboard.underlyingGameController.State.GameWinner == wsBattleboard.underlyingGameController.State.Players[0] ? 1 : 2;
                data["ServerAction"] = "Win" + winner;
            }
            if (wsBattleboard.underlyingGameController != null)
            {
                Dictionary<string, object> clientDataHash = new Dictionary<string, object>();
                clientDataHash["P1Sanity"] = wsBattleboard.underlyingGameController.State.Players[0].Sanity;
                clientDataHash["P2Sanity"] = wsBattleboard.underlyingGameController.State.Players[1].Sanity;
                data["ClientData"] = JsonConvert.SerializeObject(clientDataHash);

            }
            return data;
        }

        private IEnumerator SendMoves(string token)
        {
            if (moveQueue.Count == 0)
            {
                yield return null;
            }
            HTTPSendMoveWithTimeout sender = null;
            // The move is taken once, so each retry below resends the same move with the same
            // token.
            GameMove move = moveQueue[0];
            moveQueue.RemoveAt(0);
            do
            {
                // The token sits on wsgame only while CreateWWW runs; clearing it right after
                // stops Update from starting a second send with the same token.
                wsBattleboard.wsgame.MoveToken = token;
                sender = new HTTPSendMoveWithTimeout()
                {
                    www = wsBattleboard.sendMoveCall.CreateWWW(wsBattleboard.wsgame, BuildRequest(move, token)),
                };
                wsBattleboard.wsgame.MoveToken = string.Empty;
                senderDone = false;
                SendingEvent.Invoke();

                yield return StartCoroutine(sender.Send());

                if (sender.error != null)
                {
                    if(sender.error == "timeout")
                    {
                        sender.www.Dispose();
                        wsBattleboard.OnAbnormalSituation();
                        com.belvaro.QualeniaLogger.LogWarning("Error submitting move {0}", sender.error);
                        reconnectCounter++;
                        Debug.LogWarning("[HTTPMoveSender] reconnecting " + reconnectCounter);
                        if (reconnectCounter > 10)
                        {
                            Debug.LogWarning("[HTTPMoveSender] sending move error. Tried " + reconnectCounter + " times!");
                            wsBattleboard.OnDisconnect();
                            yield break;
                        }
                        else
                        {
                            // Waits one second per timeout so far: 1 s after the first, 2 s after
                            // the second, and so on; the eleventh timeout in a row disconnects
                            // instead.
                            yield return new WaitForSeconds(reconnectCounter);
                        }
                    }
                    else
                    {
                        // Any error other than a timeout, including an out-of-sync reply,
                        // disconnects at once without retrying.
                        Debug.LogWarning("[HTTPMoveSender] sending move error. Out of sync! : " + sender.error);
                        wsBattleboard.OnDisconnect();
                        yield break;
                    }
                }
                else
                {
                    reconnectCounter = 0;
                }
            } while (sender.error != null);

            StopSendingEvent.Invoke();
            senderDone = true;

        }

        private void Update()
        {
            // At most one send starts per frame, and only while a token is available.
            if (moveQueue.Count > 0)
            {
                if (!string.IsNullOrEmpty(wsBattleboard.wsgame.MoveToken))
                {
                    StartCoroutine(SendMoves(wsBattleboard.wsgame.MoveToken));
                }
            }
        }
    }
}
