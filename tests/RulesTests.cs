using System;
using System.Collections.Generic;
using System.Linq;
using CthulhuRealmsCore;
using Xunit;

public class RulesTests
{
    class View : IGameView
    {
        public IGamePlayer Winner;
        public EndGameReason Reason;
        public int Ends, Discards;
        public void reset(IGameState state) { }
        public void standardInput() { }
        public void MoveCard(MoveCardInfo[] moveCardInfos, MoveReason moveReason) { }
        public void PlayerVarChanges(PlayerVarChangedEvent evt) { }
        public void discardInput(int cardsCount) { Discards++; }
        public void EndGame(IGamePlayer winningPlayer, EndGameReason reason) { Winner = winningPlayer; Reason = reason; Ends++; }
        public void WaitForInput() { }
        public void StartTimer(float seconds) { }
        public void AddTimer(float seconds) { }
        public void EndTimer() { }
        public void StartTurn() { }
        public float TimerLeft { get { return 0; } }
    }

    static GamePlayerInfo[] Players(string ai = "EasyAI")
    {
        return new[] { new GamePlayerInfo("Player", "Follower"), new GamePlayerInfo(ai, "Goon") };
    }

    static GameController AiGame(View view, int seed, string ai = "EasyAI", IGameState state = null)
    {
        state = state ?? new GameState(seed);
        var rules = new AiGameRules(view, new Dealer(state), state, Players(ai), new ScriptableAI(ai));
        rules.GameStateRepository = new GameStateRepository(true);
        return new GameController(rules);
    }

    // Plays whole turns: the AI of the current player, or the given brain for a local player; each
    // move goes through ExecuteMove, as the battle board does. Returns the moves made.
    static List<GameMove> Play(GameController c, AI local, int turns = 1000)
    {
        var moves = new List<GameMove>();
        for (var t = 0; t < turns && !c.State.GameEnded; t++)
        {
            var it = (c.State.CurrentPlayer.AI ?? local).BeginTurn(c);
            while (!c.State.GameEnded && it.MoveNext())
            {
                if (it.Current == null)
                    continue;
                moves.Add(it.Current);
                c.ExecuteMove(it.Current);
                if (it.Current is EndTurnMove)
                    break;
            }
        }
        return moves;
    }

    [Theory]
    [InlineData("EasyAI", 7)]
    [InlineData("HardAI", 11)]
    public void AiGamePlaysToTheEnd(string ai, int seed)
    {
        var view = new View();
        var c = AiGame(view, seed, ai);
        c.StartGame();
        var moves = Play(c, new ScriptableAI("HardAI"));
        Assert.True(c.State.GameEnded);
        Assert.Equal(1, view.Ends);
        Assert.Same(c.State.GameWinner, view.Winner);
        Console.WriteLine($"{ai}: {moves.Count} moves, winner {view.Winner} {view.Reason}, sanity {string.Join(",", c.State.Players.Select(p => p.Sanity))} turn {c.State.Turn}");
    }

    // The local player's turn of an AI game (the AI plays its turn first if it starts).
    static GameController LocalTurn(View view, IGameState state = null)
    {
        var c = AiGame(view, 5, "EasyAI", state);
        c.StartGame();
        if (c.State.CurrentPlayer.AI != null)
            Play(c, null, 1);
        return c;
    }

    [Fact]
    public void ResumedGameDoesNotFireAbilitiesAgain()
    {
        var c = LocalTurn(new View());
        var me = c.State.CurrentPlayer;
        c.Debug_CreateLocation(me, CardName.MiskatonicUniversity);
        c.Debug_CreateCardInHand(me, CardName.BrainCylinder);
        c.PlayCard(me.Hand.Last());
        var attack = me.Attack;
        Assert.Equal(5, attack);

        var resumed = LocalTurn(new View(), new GameStateRepository(true).Load("EasyAI"));
        Assert.True(resumed.State.Resumed);
        Assert.Equal(attack, resumed.State.CurrentPlayer.Attack);
    }
}
