/*
 * Tests the game rules through GameController in two-player games: a local player against an AI,
 * or two pass-and-play players. The helpers build a controller from a seeded GameState, a Dealer
 * and the rules, and start it. They then drive whole turns by pulling moves from an AI's BeginTurn
 * enumerator and passing each one to ExecuteMove. Every game saves into a GameStateRepository
 * built with true. Tests load from it under "EasyAI", "PassAndPlay" or a mission id to check when
 * a save exists. Dispose deletes the "EasyAI" save so one test never finds another's game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CthulhuRealmsCore;
using Xunit;

public class RulesTests : IDisposable
{
    // leaves no saved game to the other tests
    public void Dispose()
    {
        new GameStateRepository(true).Delete("EasyAI");
    }

    /// <summary>
    /// Records what the rules report instead of drawing anything: the winner and reason of the last
    /// EndGame, and how often EndGame and discardInput were called. Every other view call does
    /// nothing, and TimerLeft is always 0.
    /// </summary>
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

    /// <summary>
    /// Seat 0 is the human player, named "Player". Seat 1 is named after the AI script, so by
    /// default it is "EasyAI", the name the AI-game tests load their save under.
    /// </summary>
    static GamePlayerInfo[] Players(string ai = "EasyAI")
    {
        return new[] { new GamePlayerInfo("Player", "Follower"), new GamePlayerInfo(ai, "Goon") };
    }

    static GameController AiGame(View view, int seed, string ai = "EasyAI", IGameState state = null)
    {
        // A state passed in, such as one loaded from the repository, is used as it is, and seed is
        // then ignored. Otherwise a new GameState is seeded so the same seed deals the same game.
        state = state ?? new GameState(seed);
        var rules = new AiGameRules(view, new Dealer(state), state, Players(ai), new ScriptableAI(ai));
        // Set after construction so the game saves into the same kind of repository that the tests
        // load from and that Dispose clears.
        rules.GameStateRepository = new GameStateRepository(true);
        return new GameController(rules);
    }

    // Plays whole turns: the AI of the current player, or the given brain for a local player; each
    // move goes through ExecuteMove, as the battle board does. Returns the moves made.
    static List<GameMove> Play(GameController c, AI local, int turns = 1000)
    {
        var moves = new List<GameMove>();
        // Stops after the given number of turns or as soon as the game ends; the default of 1000
        // serves as playing to the end.
        for (var t = 0; t < turns && !c.State.GameEnded; t++)
        {
            // A player whose AI is null is the local one and plays with the local brain. LocalTurn
            // passes null here, so it only calls Play when the current player has an AI.
            var it = (c.State.CurrentPlayer.AI ?? local).BeginTurn(c);
            while (!c.State.GameEnded && it.MoveNext())
            {
                // A null move from the enumerator is skipped: it is neither recorded nor executed.
                if (it.Current == null)
                    continue;
                moves.Add(it.Current);
                c.ExecuteMove(it.Current);
                // An EndTurnMove closes this turn's enumerator, so the next loop asks the new
                // current player for a fresh one.
                if (it.Current is EndTurnMove)
                    break;
            }
        }
        return moves;
    }

    // The local player's turn of an AI game (the AI plays its turn first if it starts).
    static GameController LocalTurn(View view, IGameState state = null)
    {
        // Seed 5 is fixed, so every LocalTurn deals the same game.
        var c = AiGame(view, 5, "EasyAI", state);
        c.StartGame();
        // If the AI starts, one played turn hands over to the local player, so CurrentPlayer is
        // the local player either way on return.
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
        // Playing Brain Cylinder with Miskatonic University in play must give an attack of 5.
        c.PlayCard(me.Hand.Last());
        var attack = me.Attack;
        Assert.Equal(5, attack);

        // The saved game is loaded and started again, and the attack must be unchanged: abilities
        // already applied are not applied a second time on resume.
        var resumed = LocalTurn(new View(), new GameStateRepository(true).Load("EasyAI"));
        Assert.True(resumed.State.Resumed);
        Assert.Equal(attack, resumed.State.CurrentPlayer.Attack);
    }

    [Fact]
    public void LocalPlayerMovesGoThroughTheirChecks()
    {
        var view = new View();
        var c = LocalTurn(view);
        var me = c.State.CurrentPlayer;
        // An offered card that costs more than 0, which the local player can't afford at the start
        // of the turn, so both the check and the direct acquire refuse it.
        var dear = c.State.Available.First(x => x.Card.ConjuringCost > 0);
        Assert.False(c.CanAcquireCard(dear));
        Assert.Throws<CthulhuException>(() => c.AcquireCard(dear));
        // Ending the turn with cards still in hand is refused with its own exception type.
        Assert.Throws<EndTurnHasCardsInHandException>(() => c.ExecuteMove(new EndTurnMove(me.PlayerId, false)));

        c.Debug_CreateCardInHand(me, CardName.HuntingHorror);
        c.Debug_CreateCardInHand(me, CardName.BookofEibon);
        // Sums the Power of every GainConjuringPowerAbility in hand that has no prerequisites.
        // PlayAllMove must empty the hand and give exactly that conjuring power.
        var power = me.Hand.SelectMany(x => x.Abilities).OfType<GainConjuringPowerAbility>().Where(a => !a.Prerequisites.Any()).Sum(a => a.Power);
        c.ExecuteMove(new PlayAllMove(me.PlayerId, me.Hand.Count));
        Assert.Empty(me.Hand);
        Assert.Equal(power, me.ConjuringPower);
        me.SetPlayerVar(PlayerVariable.ConjuringPower, 2);
        // The running total follows the 2 given through SetPlayerVar, so the check after the
        // purchase expects this total minus the bought card's cost.
        power += 2;

        // The first card, from the offer or the initiates, that CanAcquireCard allows. Once bought
        // it must be in the discard pile, and the offer must again hold five cards.
        var cheap = c.State.Available.Concat(c.State.Initiates).Where(c.CanAcquireCard).First();
        c.ExecuteMove(new AcquireCardMove(me.PlayerId, cheap));
        Assert.Contains(cheap, me.Discard);
        Assert.Equal(power - cheap.Card.ConjuringCost, me.ConjuringPower);
        Assert.Equal(5, c.State.Available.Count(x => x != null));

        var horror = c.State.Played.First(x => x.Card.CardName == CardName.HuntingHorror);
        var abjure = horror.AvailableAbilities.OfType<AbjureCardAbility>().Single();
        // The abjure targets must include the card just bought and no card costing more than 6.
        var targets = c.GetTargetableCards(abjure).ToList();
        Assert.Contains(cheap, targets);
        Assert.DoesNotContain(targets, x => x.Card.ConjuringCost > 6);
        // ActivateAbilityMove maps each ability to the cards it targets.
        c.ExecuteMove(new ActivateAbilityMove(me.PlayerId, new Dictionary<Ability, IList<IGameCard>> { { abjure, new List<IGameCard> { cheap } } }));
        Assert.Contains(cheap, c.State.Abjured);
        Assert.True(abjure.Activated);

        var eibon = c.State.Played.First(x => x.Card.CardName == CardName.BookofEibon);
        var drawDiscard = eibon.AvailableAbilities.OfType<DrawDiscardCardAbility>().Single();
        // ScriptableAI builds the draw-discard move once its me is the local player. Afterwards
        // the hand holds one card, one discard is owed, and the view was asked once for a discard.
        c.ExecuteMove(new ScriptableAI("EasyAI") { me = me }.ActivateAbility(drawDiscard));
        Assert.Single(me.Hand);
        Assert.Equal(1, me.DiscardCounter);
        Assert.Equal(1, view.Discards);
        // Discarding that card settles the owed discard and empties the hand, so the turn may end.
        c.ExecuteMove(new DiscardCardMove(me.PlayerId, me.Hand.ToList()));
        Assert.Equal(0, me.DiscardCounter);
        Assert.Empty(me.Hand);

        var ai = c.State.NextPlayer;
        // Ending the turn must pass play to the AI, refill the local hand to five cards and move
        // abjured cards to AbjuredAway.
        c.ExecuteMove(new EndTurnMove(me.PlayerId, false));
        Assert.Same(ai, c.State.CurrentPlayer);
        Assert.Equal(5, me.Hand.Count);
        Assert.Empty(c.State.Abjured);
        Assert.Contains(cheap, c.State.AbjuredAway);
    }

    [Fact]
    public void AttacksRespectSanctuariesAndNexuses()
    {
        var c = LocalTurn(new View());
        var me = c.State.CurrentPlayer;
        var them = c.State.NextPlayer;
        // Of the opponent's two locations, only Miskatonic Library must be offered as a target,
        // and the player can't be attacked directly.
        c.Debug_CreateLocation(them, CardName.MiskatonicLibrary);
        c.Debug_CreateLocation(them, CardName.MiskatonicUniversity);
        me.SetPlayerVar(PlayerVariable.Attack, 5);

        bool canAttackPlayer;
        var valid = c.GetValidAttacks(out canAttackPlayer).ToList();
        Assert.False(canAttackPlayer);
        Assert.Equal(new[] { CardName.MiskatonicLibrary }, valid.Select(x => x.Card.CardName));
        // A null target attacks the player. While canAttackPlayer is false, the opponent's sanity
        // must stay at 50.
        c.ExecuteMove(new AttackCardMove(me.PlayerId, null, c));
        Assert.Equal(50, them.Sanity);

        // Destroying the library sends it to the opponent's discard and attack drops from 5 to 2.
        // With no location left, the player becomes attackable.
        c.ExecuteMove(new AttackCardMove(me.PlayerId, valid[0], c));
        Assert.Contains(valid[0], them.Discard);
        Assert.Equal(2, me.Attack);
        Assert.Empty(c.GetValidAttacks(out canAttackPlayer));
        Assert.True(canAttackPlayer);

        c.Debug_CreateLocation(them, CardName.ArkhamCity);
        me.SetPlayerVar(PlayerVariable.Attack, 4);
        Assert.Equal(new[] { CardName.ArkhamCity }, c.GetValidAttacks(out canAttackPlayer).Select(x => x.Card.CardName));
        // The overload given 4 must return no targets, even though the player's attack is 4 and
        // the other overload offers Arkham City.
        Assert.Empty(c.GetValidAttacks(4, out canAttackPlayer));

        // With Arkham City still standing, the attack on the player goes through: sanity falls
        // from 50 to 44 and attack to 0, and the game goes on.
        c.ExecuteMove(new AttackCardMove(me.PlayerId, null, c));
        Assert.Equal(44, them.Sanity);
        Assert.Equal(0, me.Attack);
        Assert.False(c.State.GameEnded);

        // An attack of 44 against 44 sanity ends the game with the local player as winner, and the
        // ended game leaves no save.
        me.SetPlayerVar(PlayerVariable.Attack, 44);
        c.ExecuteMove(new AttackCardMove(me.PlayerId, null, c));
        Assert.True(c.State.GameEnded);
        Assert.Same(me, c.State.GameWinner);
        Assert.Null(new GameStateRepository(true).Load("EasyAI"));
    }

    [Fact]
    public void ConcedeGivesTheGameToTheOtherPlayer()
    {
        var view = new View();
        var c = LocalTurn(view);
        var me = c.State.CurrentPlayer;
        // A save exists once the local turn has begun; conceding must remove it.
        Assert.NotNull(new GameStateRepository(true).Load("EasyAI"));
        var concede = new ConcedeMove(me.PlayerId);
        c.ExecuteMove(concede);
        // Conceding ends the game for reason Concede, gives the win to the other player and
        // records that winner's id on the move.
        Assert.Equal(EndGameReason.Concede, view.Reason);
        Assert.Same(c.State.NextPlayer, view.Winner);
        Assert.Equal(view.Winner.PlayerId, concede.Winner);
        Assert.Null(new GameStateRepository(true).Load("EasyAI"));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("Chapter2Mission1Easy")]
    [InlineData("Chapter2Mission7Easy")]
    [InlineData("Chapter2Mission8Easy")]
    public void AcquiringWithAnEmptyGeneralDeckEndsTheGame(string mission)
    {
        var view = new View();
        // a chapter 2 mission's rules acquire in their own way (the campaign's prefs go through LoginInfo)
        if (!UnityEngine.Object.FindObjectOfType<LoginInfo>()) new UnityEngine.GameObject("LoginInfo").AddComponent<LoginInfo>();
        // A null mission plays the plain AI game. The others start chapter 2 missions through
        // CampaignTests.AtLocalTurn.
        var c = mission == null ? LocalTurn(view) : CampaignTests.AtLocalTurn(2, mission, view);
        var me = c.State.CurrentPlayer;
        // With the general deck emptied and 10 conjuring power, the first affordable offered card
        // is bought. The game must end exactly once, for reason DeckEmpty, and the card stays in
        // the offer.
        c.State.GeneralDeck.Clear();
        me.SetPlayerVar(PlayerVariable.ConjuringPower, 10);
        var card = c.State.Available.First(x => c.GameRules.CanAcquireCard(x));
        c.ExecuteMove(new AcquireCardMove(me.PlayerId, card));
        Assert.True(c.State.GameEnded);
        Assert.Equal(EndGameReason.DeckEmpty, view.Reason);
        Assert.Equal(1, view.Ends);
        Assert.Contains(card, c.State.Available);
    }

    [Fact]
    public void DealerAcquiresWithAnEmptyGeneralDeckAndLeavesTheSlotEmpty()
    {
        var c = LocalTurn(new View());
        c.State.GeneralDeck.Clear();
        var card = c.State.Available[2];
        // Called on the Dealer directly, an acquire with an empty deck still moves the card to the
        // current player's discard, and slot 2 is left null.
        c.GameRules.Dealer.Acquire(card);
        Assert.Contains(card, c.State.CurrentPlayer.Discard);
        Assert.Null(c.State.Available[2]);
    }

    [Fact]
    public void PassAndPlaySwapsTheLocalPlayerToTheEnd()
    {
        var view = new View();
        // Seed 3. Pass-and-play has no AI player, so Play gives every turn to the HardAI brain.
        var state = new GameState(3);
        var rules = new PassAndPlayGameRules(view, new Dealer(state), state, new[] { new GamePlayerInfo("One", "Goon"), new GamePlayerInfo("Two", "Follower") });
        rules.GameStateRepository = new GameStateRepository(true);
        var c = new GameController(rules);
        c.StartGame();
        var brain = new ScriptableAI("HardAI");
        var locals = new HashSet<IGamePlayer>();
        while (!c.State.GameEnded)
        {
            // On every turn the current player must be the local one and the next player the
            // remote one, with a save under "PassAndPlay". Collecting LocalPlayer shows that both
            // seats take that place.
            Assert.Same(c.State.CurrentPlayer, c.State.LocalPlayer);
            Assert.Same(c.State.NextPlayer, c.State.RemotePlayer);
            locals.Add(c.State.LocalPlayer);
            Assert.NotNull(new GameStateRepository(true).Load("PassAndPlay"));
            Play(c, brain, 1);
        }
        Assert.Equal(2, locals.Count);
        Assert.Same(c.State.GameWinner, view.Winner);
        Assert.Null(new GameStateRepository(true).Load("PassAndPlay"));
    }

    [Fact]
    public void SavedGameResumesAndPlaysToTheEnd()
    {
        var c = AiGame(new View(), 9);
        c.StartGame();
        var brain = new ScriptableAI("HardAI");
        // Six turns in which the AI plays its own turns and HardAI plays the local ones. One more
        // turn follows if the AI is current, so the save is taken at the local player's turn.
        Play(c, brain, 6);
        if (c.State.CurrentPlayer.AI != null)
            Play(c, brain, 1);
        Assert.False(c.State.GameEnded);

        var view = new View();
        // The save is loaded and compared with the live game: each player's sanity, hand, deck and
        // discard total and whether they have an AI, then the offer and the general deck.
        var loaded = new GameStateRepository(true).Load("EasyAI");
        Assert.True(loaded.Resumed);
        foreach (var p in c.State.Players)
        {
            var q = loaded.Players.Single(x => x.PlayerId == p.PlayerId);
            Assert.Equal(p.Sanity, q.Sanity);
            Assert.Equal(p.Hand.Select(x => x.Card.CardName), q.Hand.Select(x => x.Card.CardName));
            // Deck and discard are compared only as a total, not card by card.
            Assert.Equal(p.Deck.Count + p.Discard.Count, q.Deck.Count + q.Discard.Count);
            Assert.Equal(p.AI == null, q.AI == null);
        }
        Assert.Equal(c.State.Available.Select(x => x.Card.CardName), loaded.Available.Select(x => x.Card.CardName));
        Assert.Equal(c.State.GeneralDeck.Select(x => x.Card.CardName), loaded.GeneralDeck.Select(x => x.Card.CardName));
        Assert.Same(loaded.CurrentPlayer, loaded.LocalPlayer);

        // Seed 0 is unused because the loaded state is passed in; the resumed game is played to
        // the end.
        var resumed = AiGame(view, 0, "EasyAI", loaded);
        resumed.StartGame();
        Play(resumed, brain);
        Assert.True(loaded.GameEnded);
        Assert.Same(loaded.GameWinner, view.Winner);
        Assert.Null(new GameStateRepository(true).Load("EasyAI"));
    }

    [Fact]
    public void MovesSavedAsHashesReplayTheSameGame()
    {
        // Both games use seed 21 and the same players and have no repository set, so the same
        // moves must lead to the same end.
        GameController Start()
        {
            var state = new GameState(21);
            return new GameController(new PassAndPlayGameRules(new View(), new Dealer(state), state, new[] { new GamePlayerInfo("One", "Goon"), new GamePlayerInfo("Two", "Follower") }));
        }
        var first = Start();
        first.StartGame();
        // Each move the first game made is written into its own dictionary with SaveToHash.
        var hashes = Play(first, new ScriptableAI("HardAI")).Select(m =>
        {
            var hash = new Dictionary<object, object>();
            m.SaveToHash(hash);
            return hash;
        }).ToList();
        Assert.True(first.State.GameEnded);

        var second = Start();
        second.StartGame();
        foreach (var hash in hashes)
            second.ExecuteMove(GameMove.FromHash(second, hash));
        Assert.True(second.State.GameEnded);
        Assert.Equal(first.State.GameWinner.PlayerId, second.State.GameWinner.PlayerId);
        Assert.Equal(first.State.Players.Select(p => p.Sanity), second.State.Players.Select(p => p.Sanity));
        Assert.Equal(first.GetGameLog(), second.GetGameLog());
    }

    [Fact]
    public void GameLogAndDebugCards()
    {
        var c = LocalTurn(new View());
        var me = c.State.CurrentPlayer;
        c.Debug_CreateCardInHand(me, CardName.Necronomicon);
        c.Debug_CreateLocation(me, CardName.Ruins);
        // CardName.None must not end up as the last hand card, since the Necronomicon is asserted
        // to still be last.
        c.Debug_CreateCardInHand(me, CardName.None);
        Assert.Equal(CardName.Necronomicon, me.Hand.Last().Card.CardName);
        Assert.Equal(CardLocation.PlayerHand, me.Hand.Last().Location);
        Assert.Equal(CardLocation.Locations, me.Locations.Single().Location);
        // A card is found in State.Cards by its CardId.
        Assert.Same(me.Hand.Last(), c.State.Cards[me.Hand.Last().CardId]);
        c.ExecuteMove(new PlayCardMove(me.PlayerId, me.Hand.Last()));
        c.ExecuteMove(new EndTurnMove(me.PlayerId, true));
        // The log must open with the start banner and contain the play, the end-of-turn banner and
        // the start-of-turn banner, which name players through ToString.
        var log = c.GetGameLog();
        Assert.StartsWith("===Game started===", log);
        Assert.Contains("Play Necronomicon", log);
        Assert.Contains($"===End of {me}'s turn===", log);
        Assert.Contains($"===Start of {c.State.CurrentPlayer}'s turn===", log);
    }

    /// <summary>
    /// A C1M6 mission in which the first player is run by EasyAI. The second player, with no
    /// AiClass, starts with Ruins in play and 4 Goons. The "played" achievement counts PlayCard
    /// stages and is earned if its counter is above 0 at EndGame. The "goons" achievement needs
    /// more than 4 cards named Goon at EndGame.
    /// </summary>
    const string Mission = @"<MissionData><MissionName>Test</MissionName><Rules>C1M6EasyRules</Rules>
  <Players>
    <MissionPlayer AiClass=""EasyAI"" Name=""Voice"" Avatar=""Goon""><CardsInPlay/><Deck><MissionCard Name=""Follower"" Count=""7""/><MissionCard Name=""Goon"" Count=""3""/></Deck></MissionPlayer>
    <MissionPlayer><CardsInPlay><MissionCard Name=""Ruins""/></CardsInPlay><Deck><MissionCard Name=""Follower"" Count=""6""/><MissionCard Name=""Goon"" Count=""4""/></Deck></MissionPlayer>
  </Players>
  <Achievement id=""played"" Name=""Play a card""><AchievementAction stage=""PlayCard"" counter=""true"" counterName=""played""><eval property=""one""/></AchievementAction>
    <AchievementAction stage=""EndGame""><eval property=""counter"" arg=""played"" greaterthan=""0""/></AchievementAction></Achievement>
  <Achievement id=""goons"" Name=""Own 5 Goons""><AchievementAction stage=""EndGame""><eval property=""MyCards"" greaterthan=""4""><eval property=""CardName"" equals=""Goon""/></eval></AchievementAction></Achievement>
</MissionData>";

    [Fact]
    public void CampaignTracksAchievementsAndSavesUnderTheMission()
    {
        MissionData data;
        using (var reader = new System.IO.StringReader(Mission))
            data = (MissionData)new System.Xml.Serialization.XmlSerializer(typeof(MissionData)).Deserialize(reader);
        // as the mission loader does
        data.MissionId = "mission";
        // Each action is linked back to the achievement that holds it.
        foreach (var a in data.Achievements)
            a.Actions.ForEach(x => x.Achievement = a);

        var view = new View();
        var state = new GameState(4);
        // These rules take their parts through properties and need Initialize before a controller
        // is built on them.
        var rules = new C1M6EasyRules(data) { AiPlayer = new ScriptableAI("EasyAI"), View = view, Dealer = new Dealer(state), State = state,
            Players = new[] { new GamePlayerInfo("Voice", "Goon"), new GamePlayerInfo("Player", "Follower") }, GameStateRepository = new GameStateRepository(true) };
        rules.Initialize();
        var c = new GameController(rules);
        c.StartGame();
        Assert.Equal(CardName.Ruins, c.State.LocalPlayer.Locations.Single().Card.CardName);
        // The local player's Goons, in deck or hand, must be the mission's 4.
        Assert.Equal(4, c.State.LocalPlayer.Deck.Concat(c.State.LocalPlayer.Hand).Count(x => x.Card.CardName == CardName.Goon));
        var brain = new ScriptableAI("EasyAI");
        // Four turns, then one more if the AI is current. By then a save exists under the mission
        // id and the played counter is above 0.
        Play(c, brain, 4);
        if (!c.State.CurrentPlayer.IsLocalPlayer)
            Play(c, brain, 1);
        Assert.NotNull(new GameStateRepository(true).Load("mission"));
        Assert.True(c.State.AchievementCounters["played"] > 0);

        c.ExecuteMove(new ConcedeMove(c.State.LocalPlayer.PlayerId));
        Assert.Null(new GameStateRepository(true).Load("mission"));
        // After the concession, "played" is earned and "goons" is not. A Goon created in the
        // current player's hand and a fresh evaluation make both earned. A plain AI game has no
        // achievements.
        Assert.Equal(new[] { true, false }, c.GetAchievements().Select(a => a.Earned));
        c.Debug_CreateCardInHand(c.State.CurrentPlayer, CardName.Goon);
        new AchievementsTracker(rules).EvaluateAchievements();
        Assert.Equal(new[] { true, true }, c.GetAchievements().Select(a => a.Earned));
        Assert.Empty(AiGame(view, 1).GetAchievements());
    }

    [Fact]
    public void AiStepWithAnOrConditionActsOnlyWhenOneOfItsConditionsHolds()
    {
        var c = LocalTurn(new View());
        c.Debug_CreateCardInHand(c.State.CurrentPlayer, CardName.TheUnspeakableOne);
        c.PlayCard(c.State.CurrentPlayer.Hand.Last());
        var ai = new ScriptableAI("HardAI");
        ai.SetupBeginTurn(c);
        // the opponent's 50 sanity is out of reach, so canWin is 0
        var step = new AIStep { ActionType = "GainCombatAbility", abjure = true, IfType = "or", ifevals = new List<AIEval> { new AIEval { Property = "canWin" } } };
        // With only canWin under "or", the step yields only null moves. Adding the "one" eval lets
        // it yield an ActivateAbilityMove.
        Assert.All(step.Perform(ai), Assert.Null);
        step.ifevals.Add(new AIEval { Property = "one" });
        Assert.IsType<ActivateAbilityMove>(step.Perform(ai).First());
    }

    [Fact]
    public void CardScoresCountTheAdjustmentsOfTheCurrentPlayer()
    {
        var c = LocalTurn(new View());
        var ai = new ScriptableAI("HardAI");
        ai.SetupBeginTurn(c);
        var scores = ai.CardScoreRepository;
        // Every card in the repository must score above 0 for this state; the card's name serves
        // as the assert message.
        Assert.All(new CardRepository().Load(), card => Assert.True(scores.getScore(card.Name, c.State) > 0, card.Name));
        var fragment = scores.getScore("Pnakotic Fragment", c.State);
        c.Debug_CreateCardInHand(c.State.CurrentPlayer, CardName.Necronomicon);
        c.Debug_CreateCardInHand(c.State.NextPlayer, CardName.Necronomicon);
        // A Necronomicon in each player's hand raises the Pnakotic Fragment score by exactly 1, so
        // only the current player's cards count.
        Assert.Equal(fragment + 1, scores.getScore("Pnakotic Fragment", c.State));
        Assert.Equal(0, scores.getScore("Unknown", c.State));

        var cards = c.State.CurrentPlayer.Hand.ToList();
        // FindHighestCard picks the Necronomicon from the local hand and returns null for an empty
        // list.
        Assert.Equal(CardName.Necronomicon, scores.FindHighestCard(cards, c).Card.CardName);
        Assert.Null(scores.FindHighestCard(new List<IGameCard>(), c));
    }
}
