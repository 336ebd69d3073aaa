/*
 * Starts a live game found through matchmaking and continued over a web socket. The constructor
 * builds both player records from the game item. StartGame builds the controller from the item's
 * seed, current player and timer. It attaches the controller to the scene's WsBattleBoard and
 * connects the board through the WsGameConnect passed in the screen arguments. The controller it
 * returns executes each move locally, then sends it through the board's HTTPMoveSender. When the
 * game starts, ReplayMoves replays the initial history, then refreshes the timer and subscribes to
 * live events if the game is still running.
 */
using System.Collections.Generic;
using CthulhuRealmsCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class StartWsOnlineGame : StartGameBase
{
    public WsGameItem gameItem;
    private WsBattleBoard _battleboard;
    private GamePlayerInfo[] _players;
    private string _initialMoves;

    public StartWsOnlineGame(WsGameItem game, string initialMoves)
    {
        gameItem = game;
        _initialMoves = initialMoves;
        _players = new GamePlayerInfo[]
        {
            new GamePlayerInfo(gameItem.P1, gameItem.P1Avatar, 50),
            new GamePlayerInfo(gameItem.P2, gameItem.P2Avatar, 50)
        };
    }
    public override IGameController StartGame()
    {
        var screen = Object.FindObjectOfType<BattleBoardScreen>();
        // Expects the screen to have been opened with a gameConnector argument.
        var gameConnector = screen.Args["gameConnector"] as WsGameConnect;

        //localPlayer is p1, opponent is p2, if this player is in first position
        var gameState = new GameState(gameItem.Seed);
        var controller = new GameController(
            new OnlineGameRules(new NullGameView(), new Dealer(gameState), gameState, _players, gameItem.isIP1, gameItem.CurrentPlayerIdx)
            {
                endTurnTimer = gameItem.TimerValue
            }
        );

        controller.GameStarted += ReplayMoves;

        _battleboard = Object.FindObjectOfType<WsBattleBoard>();
        _battleboard.underlyingGameController = controller;
        _battleboard.wsgame = gameItem;
        _battleboard.Connect(gameConnector);

        return new NetworkGameController(controller, 
            move =>
            {
                _battleboard.underlyingGameController.ExecuteMove(move);
                _battleboard.HTTPMoveSender.SendMove(move);
            });
    }

    private void ReplayMoves()
    {
        Debug.Log("[StartWsOnlineGame] [ReplayMoves] _initialMoves = " + _initialMoves);
        _battleboard.ReplayEvents(ParseInitialMovesData());

        // An ended game skips the timer refresh and the live subscriptions.
        if (_battleboard.underlyingGameController.State.GameEnded)
            return;

        _battleboard.OnTimerUpdated();
        _battleboard.board.timer.AddTime(0, false);

        // Live events are subscribed only after the history is replayed, so incoming moves come
        // after it.
        _battleboard.SubscribeToConnectorEvents();
        return;
    }

    private List<GameMove> ParseInitialMovesData()
    {
        // Expects a JSON array whose items each have a payload field.
        JArray jMoves = JArray.Parse(_initialMoves);
        var gameMoves = new List<GameMove>();
        foreach (var jMove in jMoves)
        {
            JObject movesData;
            JObject innerJobject;

            try
            {
                // A payload starting with Win ends the history: Win1 gives ConcedeMove(1), any
                // other Win value gives ConcedeMove(0), and later items are ignored.
                if (jMove["payload"].ToString().StartsWith("Win"))
                {
                    int loser = jMove["payload"].ToString() == "Win1" ? 1 : 0;
                    gameMoves.Add(new ConcedeMove(loser));
                    break;
                }

                Debug.Log("parsing " + jMove["payload"]);
                // The payload is itself a JSON string holding a MoveData field, which is again a
                // JSON string, so both are parsed in turn.
                movesData = JObject.Parse(jMove["payload"].ToString());
                innerJobject = JObject.Parse(movesData["MoveData"].ToString());
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
                return null;
            }

            // The board turns the inner object into a concrete move.
            var gm = _battleboard.ParseGameMove(innerJobject);
            gameMoves.Add(gm);
        }
        return gameMoves;
    }
}
