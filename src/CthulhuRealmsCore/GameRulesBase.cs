/*
 * Runs a two-player card game. The constructor stores the view, dealer, state and player list,
 * then subscribes to state and dealer events, forwarding each dealer event to the view as a card
 * move with its reason. StartGame builds the state, resets the view, deals first hands and opens a
 * turn. Each player action changes state through the dealer, then calls TriggerInput, which
 * subclasses define to choose what input to request, and mostly AddTime to extend the turn timer.
 * Ending a turn clears played cards, draws a new hand, swaps the players and restarts the timer.
 * The game ends on an empty general deck, zero sanity or a concession.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;

namespace CthulhuRealmsCore
{
    public abstract class GameRulesBase : IGameRules
    {
        /// <summary>
        /// Turn length in seconds; a value of zero or less turns off every timer call in this
        /// class.
        /// </summary>
        public float endTurnTimer = 30f;
        public float perTurnTimer = 10f;
        /// <summary>
        /// Seconds added to the running timer per action, scaled by AddTime's multiplier, e.g.
        /// playing three cards adds 9 seconds.
        /// </summary>
        public float secondsPerAction = 3f;

        protected GameRulesBase()
        {
        }

        /// <summary>
        /// Initialize runs here, before any derived constructor body, so an override of it cannot
        /// rely on fields that a derived constructor sets.
        /// </summary>
        protected GameRulesBase(IGameView view, IDealer dealer, IGameState state, IList<GamePlayerInfo> players)
        {
            View = view;
            Dealer = dealer;
            State = state;
            Players = players;
            Initialize();
        }

        #region Public methods

        public IGameState State { get; set; }
        public IDealer Dealer { get; set; }

        protected string SaveGameKey { get; set; }

        public IGameStateRepository GameStateRepository { get; set; }

        public IGameView View { get; set; }
        public IList<GamePlayerInfo> Players { get; set; }

        public virtual void Initialize()
        {
            // Defaults the save key to the runtime type name, so each rules subclass saves under
            // its own key unless it assigns one.
            SaveGameKey = GetType().ToString();
            // Calling Initialize a second time would add each handler again, and every event would
            // reach the view twice.
            State.PlayerVarChanged += PlayerVarChanged;

            Dealer.Drawn += DealerDrawn;
            Dealer.Played += DealerPlayed;
            Dealer.PlayedLocation += DealerPlayedLocation;
            Dealer.Discarded += DealerDiscarded;
            Dealer.Acquired += DealerAcquired;
            Dealer.ReplacedAvailable += DealerReplacedAvailable;
            Dealer.Shuffled += DealerShuffled;
            Dealer.BatchReleased += DealerBatchReleased;
        }

        public virtual void SaveGame()
        {
            // Saving is skipped while no repository is assigned.
            if (GameStateRepository != null)
                GameStateRepository.Save(State, SaveGameKey);
        }

        private void PlayerVarChanged(PlayerVarChangedEvent e)
        {
            View.PlayerVarChanges(e);
        }

        public virtual void StartGame()
        {
            // Order matters: the view is reset only once the state is populated, and the first
            // hands are dealt before the turn opens and input is requested.
            InitState();
            View.reset(State);
            DealFirstHand();
            StartTurn();
            TriggerInput();
        }

        public virtual void DiscardCards(IList<IGameCard> cards)
        {
            Dealer.AsBatch().Discard(State.CurrentPlayer.Hand, cards).ReleaseBatch();
            // Passing the negated counter as the change brings the discard counter to zero once
            // the cards are discarded.
            State.CurrentPlayer.SetPlayerVar(PlayerVariable.DiscardCounter, -State.CurrentPlayer.DiscardCounter);
            TriggerInput();
        }

        public abstract void TriggerInput();

        #endregion

        #region Private & protected methods

        public virtual void InitState()
        {
            // The general deck is shuffled before players are created and before the initiate and
            // available cards are dealt from it.
            Dealer.Shuffle(State.GeneralDeck);
            foreach (var playerInfo in Players)
                State.AddPlayer(new GamePlayer(playerInfo.Name, playerInfo.Sanity, State, playerInfo.Avatar));

            // AI assignment comes first, then current player, then local player, because the base
            // SetLocalPlayer copies the current and next player.
            SetAiPlayer();
            SetCurrentPlayer();
            SetLocalPlayer();

            // The shared Played zone is tagged with whoever's turn it is and is re-tagged at each
            // turn end.
            State.Played.Owner = State.CurrentPlayer;
            foreach (var gamePlayer in State.Players)
                DealSpecial(gamePlayer);

            // A single Initiate card is dealt into the Initiates pile.
            Dealer.AsDealer().To(State.Initiates).Cards(1).Named(CardName.Initiate).Deal(false);
            DealAvailable();

            if (endTurnTimer > 0)
            {
                View.StartTimer(endTurnTimer);
            }
        }

        public virtual void SetCurrentPlayer()
        {
            State.CurrentPlayer = State.Players.First();
            // Single throws unless exactly one other player has a different id, so the game needs
            // exactly two players.
            State.NextPlayer = State.Players.Single(p => p.PlayerId != State.CurrentPlayer.PlayerId);
        }

        public virtual void DealAvailable()
        {
            // Fills the available row with five cards dealt from the dealer.
            Dealer.AsDealer().To(State.Available).Cards(5).Deal(false);
        }

        public virtual void SetLocalPlayer()
        {
            State.LocalPlayer = State.CurrentPlayer;
            State.RemotePlayer = State.NextPlayer;
        }

        public virtual void DealSpecial(IGamePlayer gamePlayer)
        {
            // Each starting deck holds 10 cards (6 Followers, 2 Goons, 2 Initiates) and is
            // shuffled after all are dealt.
            Dealer.AsDealer().To(gamePlayer.Deck).Cards(6).Named(CardName.Follower).Deal(false);
            Dealer.AsDealer().To(gamePlayer.Deck).Cards(2).Named(CardName.Goon).Deal(false);
            Dealer.AsDealer().To(gamePlayer.Deck).Cards(2).Named(CardName.Initiate).Deal(false);
            Dealer.Shuffle(gamePlayer.Deck);
        }

        public virtual void SetAiPlayer()
        {
        }

        public virtual void StartTurn()
        {
            // Only the local player's turn start is shown by the view.
            if (State.CurrentPlayer.IsLocalPlayer)
                View.StartTurn();
        }

        public virtual void EndTurn()
        {
            // Runs after SwitchPlayers, so CurrentPlayer here is the player whose turn is starting
            // and NextPlayer the one who just finished.
            State.CurrentPlayer.TurnNumber++;

            if (endTurnTimer > 0)
            {
                View.EndTimer();
                // The finishing player banks half of the time left, e.g. 12 seconds left gives 6
                // extra seconds on their next turn.
                State.NextPlayer.ExtendedTime = View.TimerLeft / 2f;
            }

            if (endTurnTimer > 0)
            {
                // The starting player gets the base time plus the bonus banked at their last turn
                // end, e.g. 30 + 6 = 36 seconds.
                View.StartTimer(endTurnTimer + State.CurrentPlayer.ExtendedTime);
            }
        }

        public virtual void EndTurn(bool forced)
        {
            QualeniaLogger.Log("EndTurn: forced={0}", forced);
            // An unforced end by the local player with cards in hand throws, so the caller can
            // confirm and call again with forced set to true.
            if (!forced && State.CurrentPlayer.Hand.Any() && State.LocalPlayer == State.CurrentPlayer)
            {
                throw new EndTurnHasCardsInHandException("You still have cards in hand. Do you really want to continue?");
            }
            // All abjured cards are moved away, then the hand and played cards are discarded in
            // one batch, so the view receives them as a single batched move.
            Dealer.AsDealer()
                .From(State.Abjured)
                .To(State.AbjuredAway)
                .Cards(State.Abjured.Count)
                .Deal(true)
                .AsBatch()
                .Discard(State.CurrentPlayer.Hand)
                .Discard(State.Played)
                .ReleaseBatch();
            // The finishing player draws a fresh hand of five before the players are swapped.
            DrawHand(State.CurrentPlayer, Dealer);

            State.CurrentPlayer.EndTurn();
            SwitchPlayers();
            EndTurn();

            // Played is re-tagged with the new current player before the view is reset and
            // abilities are recalculated for their cards.
            State.Played.Owner = State.CurrentPlayer;
            ResetView();

            StartTurn();
            RecalculateAbilities();
            TriggerInput();
        }

        protected virtual void ResetView()
        {
        }

        private void SwitchPlayers()
        {
            var tmp = State.CurrentPlayer;
            State.CurrentPlayer = State.NextPlayer;
            State.NextPlayer = tmp;
        }

        public virtual void DealFirstHand()
        {
            // The player who starts draws three cards and the other draws five.
            Dealer.Draw(3, State.CurrentPlayer);
            Dealer.Draw(5, State.NextPlayer);
        }

        public virtual bool CanAcquireCard(IGameCard card)
        {
            return Dealer.CanAcquire(card);
        }

        /// <summary>
        /// Returns true and ends the game when the general deck has no cards left; callers use it
        /// both as a check and for this side effect.
        /// </summary>
        protected bool DeckEmpty()
        {
            if (State.GeneralDeck.Count > 0)
                return false;
            EndGame(EndGameReason.DeckEmpty);
            return true;
        }

        public virtual void AcquireCard(IGameCard gameCard)
        {
            if (!CanAcquireCard(gameCard))
                throw new CthulhuException("Unable to acquire card!");

            // With an empty general deck, the acquire ends the game instead of moving the card.
            if (DeckEmpty())
                return;
            Dealer.AsBatch().Acquire(gameCard).ReleaseBatch();
            // The cost is taken from conjuring power with the card passed as the source of the
            // change.
            State.CurrentPlayer.SetPlayerVar(PlayerVariable.ConjuringPower, -gameCard.Card.ConjuringCost, gameCard);
            TriggerInput();
            AddTime();
        }

        public void Concede(int winnerId)
        {
            EndGame(EndGameReason.Concede, winnerId);
            View.EndTimer();
        }

        protected virtual void EndGame(EndGameReason reason, int winnerId = -1)
        {
            // A winner id of -1 defaults to the remote player; First throws if the id matches no
            // player. For any reason other than a concession the winner is then chosen by sanity,
            // and a tie goes to NextPlayer, e.g. 5 against 5.
            IGamePlayer winner = winnerId == -1 ? State.RemotePlayer : State.Players.First(p => p.PlayerId == winnerId);
            if (reason != EndGameReason.Concede)
                winner = State.CurrentPlayer.Sanity > State.NextPlayer.Sanity ? State.CurrentPlayer : State.NextPlayer;

            // The saved game is deleted so a finished game cannot be resumed.
            if (GameStateRepository != null)
                GameStateRepository.Delete(SaveGameKey);

            State.EndGame(winner);
            View.EndGame(winner, reason);
        }


        public virtual void PlayCard(IGameCard gameCard)
        {
            PlayAll(new List<IGameCard> { gameCard });
        }

        public virtual void PlayAll(List<IGameCard> cards)
        {
            // Time is added per card played, e.g. two cards with 3 seconds per action add 6
            // seconds.
            var cardCount = cards.Count;
            Dealer.Play(cards);
            RecalculateAbilities();
            TriggerInput();
            AddTime(cardCount);
        }

        protected void RecalculateAbilities()
        {
            // Recalculation covers the cards played this turn and the current player's locations.
            RecalculateAbilities(State.Played);
            RecalculateAbilities(State.CurrentPlayer.Locations);
        }

        public virtual void ActivateAbility(Dictionary<Ability, IList<IGameCard>> abilities)
        {
            foreach (var entry in abilities)
            {
                // Abilities already activated are skipped, so resending the same selection does
                // not fire them twice.
                if (entry.Key.Activated) continue;
                ActivateAbility(entry.Key, entry.Value);
            }

            TriggerInput();
            AddTime();
        }

        protected virtual void ActivateAbility(Ability ability, IList<IGameCard> targetedCards)
        {
            ability.Activate(this, targetedCards);
            // An ability may draw cards, so the empty-deck check follows, then all abilities are
            // recalculated because this activation can change other prerequisites.
            DeckEmpty();
            RecalculateAbilities();
        }


        private void RecalculateAbilities(IEnumerable<IGameCard> gameCards)
        {
            foreach (var card in gameCards)
                RecalculateAbilities(card);
        }

        private void RecalculateAbilities(IGameCard card)
        {
            // Cards without abilities are skipped.
            if (!card.Abilities.Any())
                return;

            // Ability.Available is set to false if prerequisites are not met
            foreach (var ability in card.Abilities.Where(a => !a.Activated))
            {
                if (!PrerequisitesMet(ability, State, card))
                {
                    ability.Available = false;
                    continue;
                }
                // Auto abilities fire at once with no targets, and this re-enters
                // RecalculateAbilities through ActivateAbility.
                if (ability.Auto)
                {
                    ActivateAbility(ability, new List<IGameCard>());
                    continue;
                }

                var choice = ability as ChoiceAbility;
                if (choice != null)
                {
                    // A choice ability counts as activated once any of its choices is, and becomes
                    // available only when every choice meets its prerequisites; otherwise its
                    // Available flag is left as it was.
                    if (choice.Choices.Any(a => a.Activated))
                    {
                        ability.Activated = true;
                        continue;
                    }
                    if (choice.Choices.All(a => PrerequisitesMet(a, State, card)))
                        ability.Available = true;
                    continue;
                }

                var destroyAbility = ability as DestroyLocationAbility;
                if (destroyAbility == null)
                {
                    ability.Available = true;
                    continue;
                }

                // A destroy-location ability is available only while at least one target exists.
                ability.Available = destroyAbility.GetTargetableCards().Any();
            }
        }

        public IEnumerable<IGameCard> GetTargetableCards(SelectCardAbility ability)
        {
            return ability.GetTargetableCards();
        }

        public virtual void AbjureCard(IList<IGameCard> cards)
        {
            foreach (var gameCard in cards)
                Dealer.Abjure(Dealer.GetCardCollection(gameCard), gameCard);
        }

        public virtual void AcquireAbjured(IList<IGameCard> cards)
        {
            Dealer.AsBatch().AcquireAbjured(cards).ReleaseBatch();
        }

        public virtual void DestroyLocation(IList<IGameCard> cards)
        {
            Dealer.AsBatch().DestroyLocation(cards).ReleaseBatch();
        }

        public virtual void DrawCard(int count)
        {
            Dealer.Draw(count);
        }

        public virtual void GainSanity(int amount, IGameCard card)
        {
            State.CurrentPlayer.SetPlayerVar(PlayerVariable.Sanity, amount, card);
        }


        public IEnumerable<IGameCard> GetValidAttacks(out bool canAttackPlayer)
        {
            return GetValidAttacks(State.CurrentPlayer.Attack, out canAttackPlayer);
        }

        public IEnumerable<IGameCard> GetValidAttacks(int attack, out bool canAttackPlayer)
        {
            canAttackPlayer = false;
            var gameCards = new List<IGameCard>();
            // With no attack, nothing is targetable and the player cannot be attacked.
            if (attack <= 0)
                return gameCards;

            // Available Locations with nexus trait are valid attacks
            var nexuses = State.NextPlayer
                .Locations.Where(l => l.Card is Location && ((Location)l.Card).IsNexus).ToList();

            // The opponent can be attacked directly only while they hold no sanctuary location.
            if (!State.NextPlayer.Locations.Any(l => l.Card is Location && ((Location)l.Card).IsSanctuary))
                canAttackPlayer = true;

            // Nexus locations take priority: while any exist, only nexuses are valid targets. E.g.
            // with attack 4, a nexus at level 5 and a plain location at level 3, the list is
            // empty.
            if (nexuses.Count() != 0)
            {
                gameCards.AddRange(nexuses.Where(n => n.Card is Location && !(((Location)n.Card).SanityLevel > attack)));
                return gameCards;
            }
            // If there are no available Locations with nexus taits
            // These locations can always be attacked
            gameCards.AddRange(State.NextPlayer.Locations.Where(n => n.Card is Location && !(((Location)n.Card).SanityLevel > attack)));
            return gameCards;
        }

        public virtual bool PrerequisitesMet(Ability ability, IGameState state, IGameCard card)
        {
            return ability.PrerequisitesMet(state, card);
        }

        public virtual void DrawHand(IGamePlayer player, IDealer dealer)
        {
            dealer.Draw(5, player);
        }

        public virtual void AttackCard(IGameCard card)
        {
            Attack(card);
            // Input is not requested once the attack has ended the game.
            if (!State.GameEnded)
                TriggerInput();
            AddTime();
        }

        public virtual void DealDamage(IGamePlayer player, int damage)
        {
            State.NextPlayer.SetPlayerVar(PlayerVariable.Sanity, -damage);
        }

        public virtual void Attack(IGameCard card = null)
        {
            // A null card means attacking the opponent directly, using the whole attack value.
            if (card == null)
            {
                // cannot attack (locations that are sanctuaries must be attacked first)
                if (State.NextPlayer.Locations.Any(l => l.Card is Location && ((Location)l.Card).IsSanctuary))
                    return;
                DealDamage(State.NextPlayer, State.CurrentPlayer.Attack);
                // The attack pool is spent completely, and the game ends once the opponent's
                // sanity reaches zero or less.
                State.CurrentPlayer.SetPlayerVar(PlayerVariable.Attack, -State.CurrentPlayer.Attack);
                if (State.NextPlayer.Sanity <= 0)
                    EndGame(EndGameReason.ZeroSanity);
            }
            else
            {
                // Only locations whose sanity level fits within the attack can be hit. E.g. attack
                // 7 against level 4 leaves 3 attack, and the location is destroyed.
                if (!(card.Card is Location) || ((Location)card.Card).SanityLevel > State.CurrentPlayer.Attack)
                    return;
                State.CurrentPlayer.SetPlayerVar(PlayerVariable.Attack, -((Location)card.Card).SanityLevel, card);
                DestroyLocation(new List<IGameCard> { card });
            }
        }

        protected virtual void TriggerDiscard()
        {
            var discards = State.CurrentPlayer.DiscardCounter;
            // The requested discards are capped at hand size, e.g. a counter of 3 with two cards
            // in hand asks for 2.
            if (discards > State.CurrentPlayer.Hand.Count)
                discards = State.CurrentPlayer.Hand.Count;
            AddTime(State.CurrentPlayer.DiscardCounter);
            View.discardInput(discards);
        }

        #endregion

        #region Event Handlers

        private void DealerAcquired(MoveCardInfo[] obj)
        {
            View.MoveCard(obj, MoveReason.Acquire);
        }

        private void DealerDiscarded(MoveCardInfo[] obj)
        {
            // Any discard event marks the current player as having discarded, whoever owned the
            // cards.
            State.CurrentPlayer.Discarded = true;
            View.MoveCard(obj, MoveReason.Discard);
        }

        private void DealerPlayed(MoveCardInfo[] obj)
        {
            View.MoveCard(obj, MoveReason.Play);
        }

        private void DealerPlayedLocation(MoveCardInfo[] obj)
        {
            View.MoveCard(obj, MoveReason.PlayLocation);
        }

        private void DealerDrawn(MoveCardInfo[] obj)
        {
            View.MoveCard(obj, MoveReason.Draw);
        }

        private void DealerReplacedAvailable(MoveCardInfo[] obj)
        {
            View.MoveCard(obj, MoveReason.ReplaceAvailable);
        }

        protected virtual void DealerShuffled(MoveCardInfo[] obj)
        {
            View.MoveCard(obj, MoveReason.Shuffled);
        }

        private void DealerBatchReleased(MoveCardInfo[] obj)
        {
            View.MoveCard(obj, MoveReason.BatchedMove);
        }

        /// <summary>
        /// Extends the running timer; does nothing when the turn timer is disabled.
        /// </summary>
        private void AddTime(int multiplier = 1)
        {
            if (endTurnTimer > 0)
            {
                View.AddTimer(secondsPerAction * multiplier);
            }
        }

        #endregion
    }
}
