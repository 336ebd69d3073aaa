/*
 * Starts a game whose past moves arrive as a list of JSON strings and replays them into a new
 * controller. StartGame builds the state from the seed and takes the first player from the first
 * stored move. It connects the controller to the scene's AsyncBattleBoard and AsyncMoveSender and
 * hooks ReplayMoves to GameStarted. ReplayMoves parses the moves again against the live
 * controller, may append a concede move, and hands the list to the board. SendMove executes a move
 * locally, then passes it to the move sender.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.CthulhuRealms.UI.Scripts;
using CthulhuRealmsCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class StartAsyncGame : StartGameBase
{
    private readonly int randomSeed;
    private List<string> gameMovesList;
    private List<GameMove> gameMoves;
    private readonly GamePlayerInfo[] players;
    private readonly bool ishost;
    private readonly NetworkGame gameInfo;

    private AsyncMoveSender moveSender;
    private AsyncBattleBoard battleboard;
    private GameController controller;
    private bool fullReplay;

    public StartAsyncGame(int seed, List<string> gameMovesList, GamePlayerInfo[] players, NetworkGame gameInfo, bool fullReplay = false)
    {
        this.randomSeed = seed;
        this.gameInfo = gameInfo;
        this.gameMovesList = gameMovesList;
        this.players = players;
        Debug.Log("nickname=" + LoginInfo.Instance.Username);
        // Host status comes from matching the first player's name against the logged-in username.
        this.ishost = players[0].Name == LoginInfo.Instance.Username;
        this.fullReplay = fullReplay;
    }

    public void SendMove(GameMove move)
    {
        battleboard.underlyingGameController.ExecuteMove(move);
        moveSender.SendMove(move);
    }

    public override IGameController StartGame()
    {
        var gameState = new GameState(randomSeed);
        int firstPlayerId = 0;
        if (gameMovesList.Any())
        {
            // Parsed here only to read the first sender; controller is still null at this point,
            // so ReplayMoves parses the moves again.
            ParseMovesData(gameMovesList);
            firstPlayerId = gameMoves.First().SenderId;
        }

        var gameRules = new OnlineGameRules(new NullGameView(), new Dealer(gameState), gameState, players, ishost, firstPlayerId)
        {endTurnTimer = 0};
        controller = new GameController(gameRules);
        battleboard = Object.FindObjectOfType<AsyncBattleBoard>();
        battleboard.underlyingGameController = controller;
        // Replay waits for GameStarted so the moves run against a started controller.
        controller.GameStarted += ReplayMoves;
        moveSender = Object.FindObjectOfType<AsyncMoveSender>();
        moveSender.StartSending(gameInfo, gameInfo.Token);

        if (!gameMovesList.Any())//if there is no moves at the server we are first player and should send 0-seed to start the game
            SendMove(new SeedMove(0, randomSeed));

        // Moves made through the returned controller go through SendMove.
        return new NetworkGameController(controller, SendMove); 
    }

    private void ReplayMoves()
    {
        ParseMovesData(gameMovesList);

        //check for surrender
        if (gameInfo.IsEnded && gameInfo.PlayerSanityInt > 0 && gameInfo.OpponentSanityInt > 0 && gameMoves.Any() && !(gameMoves.Last() is ConcedeMove)) //the player has conceded
        {
            // An ended game in which both sanity values are still above zero and whose last move
            // is not a concede is treated as a surrender. A concede is appended for the loser. For
            // example, MyIdx 1 with IsMyWin true gives ConcedeMove(1), and with IsMyWin false
            // gives ConcedeMove(0).
            int player = gameInfo.MyIdx == 1 ? 0 : 1;
            int opponent = gameInfo.MyIdx == 1 ? 1 : 0;
            gameMoves.Add(new ConcedeMove(gameInfo.IsMyWin ? opponent : player));
        }

        // fullReplay, set only through the constructor, selects ReplayAllGameEvents instead of
        // ReplayEvents.
        if (fullReplay)
            battleboard.ReplayAllGameEvents(gameMoves);
        else
            battleboard.ReplayEvents(gameMoves);
    }

    private void ParseMovesData(IEnumerable<string> moves)
    {
        // Replaces the previous list on every call.
        gameMoves = new List<GameMove>();
        foreach (var rawMove in moves)
        {
            if (string.IsNullOrEmpty(rawMove))
                continue;

            JObject jObject = JObject.Parse(rawMove);
            var jsonDict = new Dictionary<object, object>();
            // Only string, integer, array and boolean values are copied, and arrays are read as
            // int arrays; other token types such as floats, nulls or objects are dropped.
            foreach (var item in jObject)
            {
                if (item.Value.Type == JTokenType.String)
                    jsonDict[item.Key] = item.Value.ToObject<string>();

                if (item.Value.Type == JTokenType.Integer)
                    jsonDict[item.Key] = item.Value.ToObject<int>();

                if (item.Value.Type == JTokenType.Array)
                    jsonDict[item.Key] = item.Value.ToObject<int[]>();

                if (item.Value.Type == JTokenType.Boolean)
                    jsonDict[item.Key] = item.Value.ToObject<bool>();
            }

            // GameMove.FromHash builds the concrete move from the flat dictionary.
            gameMoves.Add(GameMove.FromHash(controller, jsonDict));
        }
    }
}
