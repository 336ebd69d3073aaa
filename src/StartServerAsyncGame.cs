/*
 * Loading screen for an asynchronous server game. Start launches a coroutine that asks the server
 * for the game's moves by GameId. Errors are reported to statusText and the logger; otherwise a
 * NetworkGame is built from the response. If a first move exists, its "seed" field restores the
 * game's seed; with no moves a fresh seed is drawn. Either way the battleboard is pushed with the
 * seed, all moves, both players and the replay flag. Args must hold "GameId" before Start runs.
 */
using CthulhuRealmsCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using com.belvaro;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = System.Random;
using UnityEngine.UI;
using Logger = com.belvaro.QualeniaLogger;

public class StartServerAsyncGame : UiScreen
{
    public Button cancelButton;
    public Text statusText;
    public ServerWwwCall listMovesCall;

    private AsyncListMovesResponse gameMovesResponse;
    NetworkGame Game { get; set; }

    private int NetGameId
    {
        // The unboxing cast needs "GameId" to be stored as a boxed int.
        get { return (int) Args["GameId"]; }
    }

    private bool FullReplay
    {
        get
        {
            // When the arg is absent, the value is false.
            if (Args.ContainsKey("FullReplay"))
            {
                return (bool)Args["FullReplay"];
            }

            return false;
        }
    }

    private bool mFailed;

    public class AsyncListMovesResponse
    {
        public string Result;
        public List<String> Moves;
        public ListGameItem Game;
    }

    private void Start()
    {
        StartCoroutine(ListMoves());
    }

    IEnumerator ListMoves()
    {
        var form = new Dictionary<string, System.Object>();
        form["GameId"] = NetGameId;
        
        var call = listMovesCall.CreateWWW(form);
            statusText.text = "Loading moves...";
            // Yielding the WWW suspends the coroutine until the request finishes.
            yield return call;
            if (!string.IsNullOrEmpty(call.error))
            {
                OnError("Error getting moves", call);
                yield break;
            }

            gameMovesResponse = JsonConvert.DeserializeObject<AsyncListMovesResponse>(call.text);
            // A successful call whose response has no Game is still treated as not found.
            if (gameMovesResponse.Game == null)
            {
                OnError("Game not found", call);
                yield break;
            }

            Game = new NetworkGame(gameMovesResponse.Game);

            // The first move is read as a JSON object that holds the seed. An empty move list
            // means no game has been played yet.
            var seedMove = gameMovesResponse.Moves.FirstOrDefault();
            if (seedMove != null)
            {
                var objectMove = ParseMoveData(seedMove);
                // Going through ToString accepts the seed whether ParseMoveData stored it as an
                // int or a string; for example, "seed": 12345 gives 12345.
                ResumeGame(Int32.Parse(objectMove["seed"].ToString()));
                yield break;
            }

            StartNewGame();
            
    }
    private void OnError(string message, WWW call = null)
    {
        // Without a call, the message ends in an empty error, for example "Game not found: ".
        string error = string.Format("{0}: {1}", message, call == null ? string.Empty : call.error);
        statusText.text = error;
        Logger.Log(error);
    }

    private void StartNewGame()
    {
        int seed = new QualeniaRandom().Seed;
        ResumeGame(seed);
    }

    private void ResumeGame(int seed)
    {
        // Game.Players needs at least two entries; index 0 and index 1 become the two battleboard
        // players.
        var players = new GamePlayerInfo[]
		{
			new GamePlayerInfo(Game.Players[0].Name, Game.Players[0].Avatar, 50),
			new GamePlayerInfo(Game.Players[1].Name,
            Game.Players[1].Avatar, 50)
		};

        StartAsyncGame startMessage = new StartAsyncGame(seed, this.gameMovesResponse.Moves, players, this.Game, FullReplay);
        navManager.PopAndPushScreen("battleboard", new Hashtable {
			{
                "start",
                startMessage
            }
        }, 1);
    }

    /// <summary>
    /// Copies only top-level string, integer and array fields. Other token types such as floats,
    /// booleans, objects and nulls are dropped, and arrays must hold integers.
    /// {"seed":5,"name":"x","cards":[1,2]} gives seed 5, name "x" and cards int[]{1,2}.
    /// </summary>
    private Dictionary<object, object> ParseMoveData(string move)
    {
        JObject jObject = JObject.Parse(move);
        var result = new Dictionary<object, object>();
        foreach (var pair in jObject)
        {
            if (pair.Value.Type == JTokenType.String)
            {
                result[pair.Key] = pair.Value.ToObject<string>();
            }

            if (pair.Value.Type == JTokenType.Integer)
            {
                result[pair.Key] = pair.Value.ToObject<Int32>();
            }

            if (pair.Value.Type == JTokenType.Array)
            {
                result[pair.Key] = pair.Value.ToObject<int[]>();
            }
        }
        return result;
    }
}
