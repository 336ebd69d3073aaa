/*
 * Sends queued game moves to the server one at a time, in the order they were queued. Callers add
 * moves with SendMove, and StartSending must be called once to store the game info and start the
 * SendMoves coroutine with the first token. BuildRequest turns each move, the game id and the
 * current token into request fields, and each reply's ReturnToken becomes the token for the next
 * move. SendingEvent and StopSendingEvent fire around each request, and senderDone tells outside
 * code whether a request is in flight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CthulhuRealmsCore;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.CthulhuRealms.UI.Scripts
{
    public class AsyncMoveSender : MonoBehaviour
    {

        public AsyncBattleBoard battleboard;

        public UnityEvent SendingEvent;
        public UnityEvent StopSendingEvent;

        /// <summary>
        /// False from the moment a request is created until its reply has been handled, and set
        /// back to true when the send fails.
        /// </summary>
        [HideInInspector]
        public bool senderDone = true;


        [NonSerialized]
        private List<GameMove> moveQueue = new List<GameMove>();

        /// <summary>
        /// Set by StartSending; BuildRequest reads its Id, so no move can be built before
        /// StartSending has run.
        /// </summary>
        private NetworkGame gameInfo
        {
            get;
            set;
        }


        public int GetQueueCount()
        {
            return moveQueue.Count;
        }

        /// <summary>
        /// Returns the form fields for one move: MoveData and ClientData as JSON strings, GameId,
        /// Token and, for an end of turn or a finished game, ServerAction. Any exception is logged
        /// and rethrown, which ends the sending loop in SendMoves.
        /// </summary>
        private Dictionary<string, object> BuildRequest(GameMove move, string token)
        {
            try
            {
                var data = new Dictionary<string, object>();
                IDictionary<object, object> hash = new Dictionary<object, object>();

                move.SaveToHash(hash);
                var moveHash = new Dictionary<string, object>();
                // Keys become strings so the JSON holds a plain object; if two keys give the same
                // string, Add throws.
                foreach (var h in hash)
                {
                    moveHash.Add(h.Key.ToString(), h.Value);
                }
                
                try
                {
                    data["MoveData"] = JsonConvert.SerializeObject(moveHash);
                }
                catch (Exception e)
                {
                    Debug.LogError("Error serializing movehash");
                    Debug.LogError(string.Join(",", moveHash.Select(kv => kv.Key + "=" + kv.Value).ToArray()));
                    Debug.LogException(e);
                    throw;
                }

                data["GameId"] = gameInfo.Id;
                data["Token"] = token;

                if (move is EndTurnMove)
                {
                    data["ServerAction"] = "NextTurn";
                }
                else if (battleboard.underlyingGameController != null &&
                                       battleboard.underlyingGameController.State.GameEnded)
                {
                    // If the game winner is the first player the action is "Win1", otherwise
                    // "Win2".
                    int winner = battleboard.underlyingGameController.State.GameWinner ==
                                 battleboard.underlyingGameController.State.Players[0] ? 1 : 2;
                    data["ServerAction"] = "Win" + winner;
                }
                
                var clientDataHash = new Dictionary<string, object>();
                clientDataHash["P1Sanity"] = move.Player1Sanity;
                clientDataHash["P2Sanity"] = move.Player2Sanity;
                try
                {
                    data["ClientData"] = JsonConvert.SerializeObject(clientDataHash);
                }
                catch (Exception e)
                {
                    Debug.LogError("Error serializing clientData");
                    Debug.LogError(string.Join(",", clientDataHash.Select(kv => kv.Key + "=" + kv.Value).ToArray()));
                    Debug.LogException(e);
                    throw;
                }
                return data;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                throw;
            }
        }

        public void SendMove(GameMove move)
        {
            moveQueue.Add(move);
        }

        private IEnumerator SendMoves(string initToken)
        {
            string token = initToken;
            SendMoveWithTimeout sender = null;

            // Runs until an error breaks out; while the queue is empty it checks once per frame.
            while (true)
            {
                if (moveQueue.Count == 0)
                {
                    yield return null;
                    continue;
                }

                try
                {
                    // The move leaves the queue before it is sent, so a move whose send fails is
                    // not tried again.
                    GameMove move = moveQueue[0];
                    moveQueue.RemoveAt(0);
                    sender = new SendMoveWithTimeout()
                    {
                        www = battleboard.sendMoveCall.CreateWWW(BuildRequest(move, token)),
                    };
                    senderDone = false;
                    SendingEvent.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Debug.LogError("Error sending move");
                    battleboard.OnAbnormalSituation("Lost connection with reality");
                    break;
                }
                // Waiting for each send to finish keeps moves in order and lets each one use the
                // token returned for the one before it.
                yield return StartCoroutine(sender.Send());
                StopSendingEvent.Invoke();

                // On any error the loop ends, so moves still in the queue stay unsent until
                // StartSending runs again.
                if (sender.error != null)
                {
                    battleboard.OnAbnormalSituation("Lost connection with reality");
                    senderDone = true;
                    com.belvaro.QualeniaLogger.LogWarning("Error submitting move {0}", sender.error);
                    break;
                }

                // The token from this reply is what the next move is sent with.
                token = sender.ReturnToken;
                senderDone = true;
            }
        }

        public void StartSending(NetworkGame gameInfo, string initToken)
        {
            this.gameInfo = gameInfo;
            StartCoroutine(SendMoves(initToken));
        }
    }
}
