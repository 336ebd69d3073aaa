/*
 * Plays campaign missions without any screens, through the core game controller, and checks that
 * each mission's rules set decks, hands, acquisitions, costs and achievements. Mission builds a
 * seeded start object for a chapter and mission id, and Start attaches a view and starts the game.
 * Play advances it turn by turn with AI scripts for both players, and AtLocalTurn combines these
 * three to stop at the local player's turn. The tests then adjust player variables or move cards,
 * and check the rules' answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CthulhuRealmsCore;
using Xunit;

// Campaign: missions played under their rules classes, achievements.
public class CampaignTests
{
    // The scene object that the preferences of the player (completion, achievements) go through.
    public CampaignTests()
    {
        // A LoginInfo is created only when the scene has none, so repeated test instances share
        // one.
        if (!UnityEngine.Object.FindObjectOfType<LoginInfo>()) new UnityEngine.GameObject("LoginInfo").AddComponent<LoginInfo>();
    }

    // Records what the rules show; the tests answer it as a player would.
    class View : IGameView
    {
        /// <summary>
        /// Counts StartTurn calls; every other view callback is ignored.
        /// </summary>
        public int LocalTurnStarts;
        public void reset(IGameState state) { }
        public void standardInput() { }
        public void MoveCard(MoveCardInfo[] moveCardInfos, MoveReason moveReason) { }
        public void PlayerVarChanges(PlayerVarChangedEvent evt) { }
        public void discardInput(int cardsCount) { }
        public void EndGame(IGamePlayer winningPlayer, EndGameReason reason) { }
        public void WaitForInput() { }
        public void StartTimer(float seconds) { }
        public void AddTimer(float seconds) { }
        public void EndTimer() { }
        public void StartTurn() { LocalTurnStarts++; }
        /// <summary>
        /// A fixed remaining time of 10 seconds.
        /// </summary>
        public float TimerLeft => 10;
    }

    static IGameController Start(StartGameBase start, IGameView view)
    {
        // The view must be set before StartGame, which returns the controller.
        start.gameView = view;
        var controller = start.StartGame();
        // The controller's own StartGame is what begins play; without it, the tests would see no
        // turns.
        controller.StartGame();
        return controller;
    }

    static StartCampaignGame Mission(int chapter, string id, int seed = -1)
    {
        // Deletes any bool preference stored under the mission id, so a value left by another test
        // does not carry over.
        new UserPrefBool(id, true).Delete();
        // The seed goes to the GameState, so calls that pass the same seed get the same deal.
        return new StartCampaignGame(chapter, id) { playerInfo = new GamePlayerInfo("Player", "Follower", 50), GameState = new GameState(seed) };
    }

    // Each player's turn is played by an AI script: the computer's own, and HardAI for the local player.
    static void Play(IGameController c, Func<bool> stop = null, int turns = 200)
    {
        var local = new ScriptableAI("HardAI");
        // Stops when the game ends, when the turn budget runs out, or when stop returns true; stop
        // is checked before each turn begins.
        while (!c.State.GameEnded && turns-- > 0 && (stop == null || !stop()))
        {
            var me = c.State.CurrentPlayer;
            // A player without its own AI is the local player and is played by HardAI.
            var moves = (me.AI ?? local).BeginTurn(c);
            // The inner loop ends as soon as the turn passes to the other player.
            while (!c.State.GameEnded && c.State.CurrentPlayer == me && moves.MoveNext())
            {
                if (moves.Current == null) continue;
                try { c.ExecuteMove(moves.Current); }
                catch (EndTurnHasCardsInHandException) { c.ExecuteMove(new EndTurnMove(me.PlayerId, true)); }
            }
        }
    }

    internal static IGameController AtLocalTurn(int chapter, string id, IGameView view)
    {
        // Seed 3 is always used, so the local turn is reached in the same state on every run.
        var c = Start(Mission(chapter, id, 3), view);
        Play(c, () => c.State.CurrentPlayer.IsLocalPlayer);
        return c;
    }

    static IGameCard IntoCenterRow(IGameController c, string name)
    {
        // Takes the first card with that name from the general deck and throws if there is none;
        // the card is moved into the available row.
        var card = c.State.GeneralDeck.First(x => x.Card.Name == name);
        c.State.GeneralDeck.Remove(card);
        c.State.Available.AddCard(card);
        return card;
    }

    [Fact]
    public void MissionDecksAreDealtAsTheirFilesSay()
    {
        var repo = new MissionDataRepository(new CampaignProgressRepository());
        foreach (var chapter in new[] { 1, 2 })
            foreach (var difficulty in new[] { "easy", "hard" })
            {
                var list = repo.LoadMissions(chapter, difficulty);
                // Every chapter and difficulty holds eight missions.
                Assert.Equal(8, list.Count);
                foreach (var m in list)
                {
                    var started = Start(Mission(chapter, m.MissionId), new View());
                    Assert.Equal(m.Rules, started.GameRules.GetType().Name);
                    Assert.Equal(difficulty == "easy" ? "EasyAI" : "HardAI", ((ScriptableAI)started.State.RemotePlayer.AI).AiLevel);
                    // For each player, deck plus hand must equal the summed card counts of that
                    // player's deck in the mission data.
                    Assert.All(started.State.Players, p => Assert.Equal(p.Deck.Count + p.Hand.Count, m.Players[started.State.Players.IndexOf(p)].Deck.Sum(x => x.Count)));
                }
            }
        var c = Start(Mission(1, "Chapter1Mission2Easy", 13), new View());
        var ai = c.State.Players.Single(p => p.AI != null);
        Assert.Single(ai.Deck.Concat(ai.Hand), x => x.Card.Name == "Ghoul");
        Assert.Contains(ai.Deck, x => x.Card.Name == "Ghoul");
        // Every card left in the AI's deck belongs to the AI and is located in its deck.
        Assert.All(ai.Deck, x => Assert.Equal((ai, CardLocation.Deck), (x.Player, x.Location)));
        c = Start(Mission(2, "Chapter2Mission2Hard", 7), new View());
        Assert.Single(c.State.LocalPlayer.Deck.Concat(c.State.LocalPlayer.Hand), x => x.Card.Name == "Goon");
        c = Start(Mission(1, "Chapter1Mission6Easy", 7), new View());
        Assert.Equal("Ruins", c.State.LocalPlayer.Locations.Single().Card.Name);
        c = Start(Mission(2, "Chapter2Mission5Easy", 7), new View());
        Assert.Equal(3, c.State.Available.Count);
    }

    [Theory]
    [InlineData("Chapter2Mission8Easy", false)]
    [InlineData("Chapter2Mission8Hard", true)]
    public void HoardingOpponentTakesACardFreeAtItsTurnStartAndThenTheLocalTurnStarts(string id, bool played)
    {
        var view = new View();
        var c = Start(Mission(2, id, 11), view);
        var ai = c.State.CurrentPlayer;
        Assert.NotNull(ai.AI);
        // On hard the free card is played rather than discarded, and either way the opponent keeps
        // no conjuring power.
        Assert.Equal(played ? 0 : 1, ai.Discard.Count);
        Assert.Equal(played ? 1 : 0, c.State.Played.Count);
        Assert.Equal(0, ai.ConjuringPower);
        Play(c, () => c.State.CurrentPlayer.IsLocalPlayer);
        // The opponent's first turn hands over to exactly one local turn start.
        Assert.Equal(1, view.LocalTurnStarts);
    }

    [Fact]
    public void DestroyedHospitalGoesBackIntoTheOpponentsDeck()
    {
        var view = new View();
        var c = AtLocalTurn(1, "Chapter1Mission4Easy", view);
        var ai = c.State.RemotePlayer;
        var hospital = ai.Locations.Single(x => x.Card.Name == "Miskatonic Hospital");
        c.State.LocalPlayer.SetPlayerVar(PlayerVariable.Attack, 10);
        c.ExecuteMove(new AttackCardMove(c.State.LocalPlayer.PlayerId, hospital, c));
        Assert.Contains(hospital, ai.Deck);
        Assert.Empty(ai.Locations);
        // The attack spent equals the hospital's sanity level; for a level of 4, 10 attack leaves
        // 6.
        Assert.Equal(10 - ((Location)hospital.Card).SanityLevel, c.State.LocalPlayer.Attack);
    }

    [Theory]
    [InlineData(1, "Chapter1Mission5Easy", "Arkham City", 3, true, 0)]
    [InlineData(1, "Chapter1Mission5Hard", "Initiate", 1, true, 0)]
    [InlineData(2, "Chapter2Mission1Easy", "Occultist", 1, true, 0)]
    [InlineData(2, "Chapter2Mission7Easy", "Ghoul", 0, true, 0)]
    [InlineData(2, "Chapter2Mission7Hard", "Occultist", 9, false, 9)]
    public void MissionRulesSetWhatTheLocalPlayerMayAcquireAndAtWhatCost(int chapter, string id, string name, int power, bool can, int left)
    {
        var c = AtLocalTurn(chapter, id, new View());
        var me = c.State.LocalPlayer;
        // Adds the difference from the current power, so the result is exactly power; with 5
        // current and power 3 the change is -2.
        me.SetPlayerVar(PlayerVariable.ConjuringPower, power - me.ConjuringPower);
        // Initiates are taken from their own pile, and other cards are moved into the center row.
        var card = name == "Initiate" ? c.State.Initiates.Last() : IntoCenterRow(c, name);
        Assert.Equal(can, c.GameRules.CanAcquireCard(card));
        if (can) c.ExecuteMove(new AcquireCardMove(me.PlayerId, card));
        Assert.Equal(left, me.ConjuringPower);
        Assert.Equal(can ? me : null, card.Player);
        // An acquired location goes to the player's locations.
        if (card.Card.Type == CardType.Location) Assert.Contains(card, me.Locations);
    }

    [Fact]
    public void OpponentAcquiresOnlyInitiatesInItsFirstThreeTurns()
    {
        var c = Start(Mission(1, "Chapter1Mission1Easy", 2), new View());
        // Even with 10 power, the current player may not take the first card in the available row,
        // but may take an Initiate.
        c.State.CurrentPlayer.SetPlayerVar(PlayerVariable.ConjuringPower, 10);
        Assert.False(c.GameRules.CanAcquireCard(c.State.Available.First(x => x != null)));
        Assert.True(c.GameRules.CanAcquireCard(c.State.Initiates.Last()));
    }

    [Fact]
    public void AchievementsFollowTheirActions()
    {
        var c = AtLocalTurn(1, "Chapter1Mission4Easy", new View());
        var rules = (CampaignGameRulesBase)c.GameRules;
        var tracker = new AchievementsTracker(rules);
        var a = rules.MissionData.Achievements.ToDictionary(x => x.Id);
        c.State.AchievementCounters["turns"] = 15;
        tracker.Track("EndGame", null);
        // With 15 turns, "strong" is earned only when the local player's sanity is at least 30.
        Assert.Equal(c.State.LocalPlayer.Sanity > 29, a["strong"].Earned);
        c.State.AchievementCounters["turns"] = 16;
        tracker.Track("EndGame", null);
        // At 16 turns "strong" is not earned, whatever the sanity.
        Assert.False(a["strong"].Earned);
        var location = c.State.GeneralDeck.First(x => x.Card.Type == CardType.Location);
        for (var i = 0; i < 3; i++)
        {
            Assert.False(a["locations"].Earned);
            // The same location card is tracked three times and is not yet counted as earned
            // before any of these calls.
            tracker.Track("AcquireCard", location);
        }
        tracker.Track("AcquireCard", c.State.Initiates.Last());
        // The achievement reads as earned only once the acquisition of an Initiate has also been
        // tracked.
        Assert.True(a["locations"].Earned);

        rules = (CampaignGameRulesBase)AtLocalTurn(1, "Chapter1Mission2Easy", new View()).GameRules;
        tracker = new AchievementsTracker(rules);
        a = rules.MissionData.Achievements.ToDictionary(x => x.Id);
        tracker.Track("DealDamage", 6);
        tracker.Track("StartTurn", null);
        // The 6 damage dealt before StartTurn does not add to the next turn's damage.
        tracker.Track("DealDamage", 6);
        Assert.False(a["damage"].Earned);
        tracker.Track("DealDamage", 4);
        // Within one turn, 6 plus 4 makes 10 damage, which earns the achievement.
        Assert.True(a["damage"].Earned);
        var locations = rules.State.GeneralDeck.Where(x => x.Card.Type == CardType.Location).Take(2).ToList();
        tracker.Track("DestroyLocation", locations.Take(1).ToList());
        Assert.False(a["destroy"].Earned);
        // Two locations destroyed in separate calls are needed for "destroy".
        tracker.Track("DestroyLocation", locations.Skip(1).ToList());
        Assert.True(a["destroy"].Earned);
        Assert.Equal("damage|chapter1mission2easy", a["damage"].AchievementId);
    }

    [Fact]
    public void MissionRulesChangeHandsPlaysAndPrerequisites()
    {
        var c = Start(Mission(1, "Chapter1Mission3Hard", 4), new View());
        // On this mission the two players start with hands of 5 and 7 cards.
        Assert.Equal(new[] { 5, 7 }, c.State.Players.Select(p => p.Hand.Count));

        c = AtLocalTurn(2, "Chapter2Mission3Easy", new View());
        var me = c.State.LocalPlayer;
        var power = me.ConjuringPower;
        c.ExecuteMove(new PlayCardMove(me.PlayerId, me.Hand.First(x => x.Card.Name == "Follower")));
        // Playing a Follower on this mission gives 2 conjuring power.
        Assert.Equal(power + 2, me.ConjuringPower);

        c = AtLocalTurn(1, "Chapter1Mission7Easy", new View());
        me = c.State.LocalPlayer;
        c.GameRules.Dealer.AsDealer().To(me.Hand).Named(CardName.ArkhamCity).Deal();
        var hand = me.Hand.Count;
        c.ExecuteMove(new PlayCardMove(me.PlayerId, me.Hand.Last()));
        // Playing the dealt location leaves the hand size unchanged and puts exactly one location
        // into play.
        Assert.Equal(hand, me.Hand.Count);
        Assert.Single(me.Locations);

        c = AtLocalTurn(2, "Chapter2Mission5Hard", new View());
        c.State.LocalPlayer.SetPlayerVar(PlayerVariable.ConjuringPower, 20);
        // Even with 20 power, the first and last of the five available cards cannot be acquired.
        Assert.Equal(new[] { false, true, true, true, false }, c.State.Available.Select(x => c.GameRules.CanAcquireCard(x)));

        c = AtLocalTurn(2, "Chapter2Mission6Hard", new View());
        var sign = c.State.Box.GetCard(CardName.TheYellowSign, true);
        // The Yellow Sign's ability that has prerequisites counts as met on this mission.
        Assert.True(c.GameRules.PrerequisitesMet(sign.Abilities.Single(a => a.Prerequisites.Any()), c.State, sign));
    }
}
