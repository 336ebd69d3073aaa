/*
 * Bridges a websocket game connection to the local board. After Connect and
 * SubscribeToConnectorEvents, incoming moves arrive as strings in OnGameEvent, are parsed from
 * JSON into GameMove objects and run on the underlying controller. Timer updates restart the board
 * timer, and a disconnect shows a lost-connection win screen before reopening the game start
 * screen. ReplayEvents rebuilds state from earlier moves through a NullGameView, then makes the
 * board the live view.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.CthulhuRealms.UI.Scripts;
using CthulhuRealmsCore;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class WsBattleBoard : MonoBehaviour
{
    public BattleBoard board;
    public WsGameItem wsgame;
    public IGameController underlyingGameController;
    public StatusText statusText;
    public QualeniaAnimHelper animHelper;
    public QualeniaInputMode waitForInputMode;
    public HTTPMoveSender HTTPMoveSender;
    public ServerWwwCall sendMoveCall;

    private List<GameMove> mMoveBuffer;

    private bool mAborted = false;

    WsGameConnect _gameConnector;

    public void Connect(WsGameConnect connector)
    {
        _gameConnector = connector;
    }

    public void SubscribeToConnectorEvents()
    {
        // Clearing every listener first keeps repeated calls from adding duplicate handlers; the
        // initial and connected events are left with no handler.
        _gameConnector.onGameInitial.RemoveAllListeners();
        _gameConnector.onGameMove.RemoveAllListeners();
        _gameConnector.onConnected.RemoveAllListeners();
        _gameConnector.onDisconnected.RemoveAllListeners();
        _gameConnector.onError.RemoveAllListeners();
        _gameConnector.onTimerUpdated.RemoveAllListeners();

        _gameConnector.onGameMove.AddListener(OnGameEvent);
        _gameConnector.onError.AddListener(OnAbnormalSituation);
        _gameConnector.onTimerUpdated.AddListener(OnTimerUpdated);
        _gameConnector.onDisconnected.AddListener(OnDisconnect);

        _gameConnector.readyForMessages = true;
    }

    // Remote player has made a move (at least, we do not know any other source of OnGameEvent).
    public void OnGameEvent(string move)
    {
        Debug.Log("[OnGameEvent] move = " + move);

        if (mAborted || underlyingGameController.State.GameEnded)
            return;

        // A bare "win1" or "win2", in any case, ends the game for the first or second player with
        // a Concede reason, before any JSON parsing.
        if (move.ToLower() == "win1")
        {
            board.EndGame(underlyingGameController.State.Players[0], EndGameReason.Concede);
            return;
        }
        if (move.ToLower() == "win2")
        {
            board.EndGame(underlyingGameController.State.Players[1], EndGameReason.Concede);
            return;
        }
        // The outer object's MoveData field holds the move itself, which is parsed again from its
        // string form.
        var obj = JObject.Parse(move);
        obj = JObject.Parse(obj["MoveData"].ToString());
        var gameMove = ParseGameMove(obj);
        // An incoming end turn while local moves still wait in the HTTP send queue is treated as
        // out of sync and handled like a disconnect.
        if (gameMove is EndTurnMove && HTTPMoveSender.GetQueueCount() > 0)
        {
            Debug.LogWarning("[WsBattleBoard] [OnGameEvent] OUT OF SYNC!");
            OnDisconnect();
            return;
        }
        
        // Moves are skipped when the sender index equals the local player's seat, since they echo
        // the local player's own moves.
        if (underlyingGameController.State.Players.IndexOf(underlyingGameController.State.LocalPlayer) == wsgame.SenderIdx)
        {
            // we get own move response. not interesting.
            return;
        }

        statusText.BracketText(gameMove.GetDescription(), 
            () => underlyingGameController.ExecuteMove(gameMove));
    }

    /// <summary>
    /// Copies only string, integer, integer-array and boolean fields into the hash
    /// GameMove.FromHash reads; other token types, such as floats or nested objects, are dropped.
    /// </summary>
    public GameMove ParseGameMove(JObject obj)
    {
        var t = new Dictionary<object, object>();
        foreach (var kvp in obj)
        {
            if (kvp.Value.Type == JTokenType.String)
                t[kvp.Key] = kvp.Value.ToObject<string>();
            if (kvp.Value.Type == JTokenType.Integer)
                t[kvp.Key] = kvp.Value.ToObject<int>();
            if (kvp.Value.Type == JTokenType.Array)
                t[kvp.Key] = kvp.Value.ToObject<int[]>();
            if (kvp.Value.Type == JTokenType.Boolean)
                t[kvp.Key] = kvp.Value.ToObject<bool>();
        }

        return GameMove.FromHash(underlyingGameController, t);
    }

    // Connectivity is screwed, something went wrong.
    public void OnAbnormalSituation()
    {
        Debug.LogWarning("[OnAbnormalSituation]");
    }

    /// The timer in the server game has changed
    public void OnTimerUpdated()
    {
        board.timer.StartTimer(wsgame.TimerValue);
    }

    public void OnDisconnect()
    {
        // The lost-connection text is set only when a WinInputMode is found; the input mode switch
        // happens either way.
        var inp = board.inputModes["WinInputMode"] as WinInputMode;
        if (inp != null)
        {
            inp.WinText = "Lost connection with reality"; 
        }
        board.cardSystem.SetInputMode(inp);

        // LeaveScene runs one second later and reopens the StartWsGame screen with the same
        // wsgame.
        Invoke(nameof(LeaveScene), 1.0f);
    }

    void LeaveScene()
    {
        var battleBoardScreen = FindObjectOfType<BattleBoardScreen>();
        var navmgr = battleBoardScreen.navManager;
        var parameters = new Hashtable();
        parameters.Add("wsgame", wsgame);
        navmgr.PopAndPushScreen("StartWsGame", parameters);
    }

    /// <summary>
    /// Moves run on the underlying controller before the board is reset from the resulting state. A
    /// ConcedeMove stops the loop and is kept to run after the reset, so any moves after it are
    /// skipped.
    /// </summary>
    public void ReplayEvents(List<GameMove> moves)
    {
        if (mAborted)
            return;

        // we cannot replay the concede move
        GameMove concMove = null;
        for (int i = 0; i < moves.Count; i++)
        {
            if (moves[i].GetType() == typeof(ConcedeMove))
            {
                concMove = moves[i];
                break;
            }

            underlyingGameController.ExecuteMove(moves[i]);
        }

        var nullgameview = underlyingGameController.View as NullGameView;

        board.reset(underlyingGameController.State);
        Debug.Log("Replaying Events to Live View n=" + moves.Count);
        // Routing the NullGameView to the board lets the concede and the replayed last input show
        // on screen; the board becomes the direct view only afterward.
        nullgameview.UnderlyingView = board;

        if (concMove != null)
        {
            try
            {
                statusText.BracketText(concMove.GetDescription(), 
                    () => underlyingGameController.ExecuteMove(concMove));
            }
            catch (System.Exception ex)
            {
                // A failing concede is logged and ends the handoff early, leaving the controller's
                // view as the NullGameView.
                Debug.LogException(ex);
                OnAbnormalSituation();
                return;
            }
        }

        nullgameview.ReplayLastInput(board);

        underlyingGameController.View = board;
        board.RefreshPlayerDisplay();
    }

    public void WaitForInput()
    {
        board.cardSystem.SetInputMode(board.inputModes["RemoteWaitForInputMode"]);
    }
}
