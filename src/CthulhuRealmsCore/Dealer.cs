/*
 * Moves game cards between the piles of the shared game state and tells listeners about each move.
 * Most public commands open a batch through AsBatch and make one or more moves. Each move takes a
 * card out of a source list, adds it to a target list and records a MoveCardInfo. ReleaseBatch
 * then raises BatchReleased once with every recorded move and starts an empty batch. Draw raises
 * Drawn and Shuffled directly instead of batching. The From/To/Cards/Named/Deal chain fills one
 * pending request that Deal always clears, so each chain must end with Deal before the next chain
 * starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CthulhuRealmsCore
{
    public class Dealer : IDealer, IDealerDealInterface, IDealerBatchInterface
    {
        public Dealer(IGameState state)
        {
            State = state;
        }

        private IGameState state;
        public IGameState State
        {
            get { return state; }
            set { state = value; }
        }

        public event Action<MoveCardInfo[]> Drawn;
        public event Action<MoveCardInfo[]> Played;
        public event Action<MoveCardInfo[]> PlayedLocation;
        public event Action<MoveCardInfo[]> Discarded;
        public event Action<MoveCardInfo[]> Acquired;
        public event Action<MoveCardInfo[]> Abjured;

        public event Action<MoveCardInfo[]> ReplacedAvailable;
        public event Action<MoveCardInfo[]> Shuffled;
        public event Action<MoveCardInfo[]> BatchReleased;
        /// <summary>
        /// Collects moves until ReleaseBatch. AsBatch returns this same object, so every caller
        /// shares this one batch until it is released.
        /// </summary>
        private DealerBatch Batch = new DealerBatch();
        /// <summary>
        /// Holds the settings of the deal chain in progress. Its defaults are no source, no target,
        /// CardName default and a count of 1.
        /// </summary>
        private DealRequest request = new DealRequest();

        public void Abjure(CardList source, IGameCard card)
        {
            AsBatch()
                .Abjure(source, card)
                .ReleaseBatch();
        }

        public void Acquire(IGameCard card)
        {
            AsBatch()
                .Acquire(card)
                .ReleaseBatch();
        }
        /// <summary>
        /// Only cards in the market row or the Initiates pile can be bought. An Initiate also has
        /// to be the last card of the Initiates pile. Every card's conjuring cost must not exceed
        /// the current player's conjuring power: a cost of 3 passes with power 3 and fails with
        /// power 2.
        /// </summary>
        public bool CanAcquire(IGameCard card)
        {
            if (card.Location != CardLocation.Available
                && card.Location != CardLocation.Initiates)
            {
                return false;
            }

            if (card.Card.CardName == CardName.Initiate
                && State.Initiates.Last() == card
                && card.Card.ConjuringCost <= state.CurrentPlayer.ConjuringPower)
            {
                return true;
            }

            if (card.Card.CardName != CardName.Initiate
                && card.Card.ConjuringCost <= state.CurrentPlayer.ConjuringPower)
            {
                return true;
            }

            return false;
        }

        public void Discard(CardList source, IGameCard card)
        {
            AsBatch()
                .Discard(source, card)
                .ReleaseBatch();
        }

        public void Discard(CardList source)
        {
            AsBatch()
                .Discard(source)
                .ReleaseBatch();
        }

        /// <summary>
        /// Draws for the given player, or for the current player when none is given. If the deck
        /// holds too few cards, the whole deck goes to hand first. The entire discard pile is then
        /// moved into the deck and shuffled, and the rest is drawn, capped at the new deck size.
        /// Example: asking for 5 with a deck of 2 and a discard of 4 draws 2, shuffles 4 into the
        /// deck, then draws 3. With a discard of 1, only 1 more card is drawn. Drawn can therefore
        /// fire twice.
        /// </summary>
        public void Draw(int numberOfCards, IGamePlayer player = null)
        {
            IGamePlayer thePlayer = player == null ? state.CurrentPlayer : player;

            // they want to draw more than they have...
            if (thePlayer.Deck.Count < numberOfCards)
            {
                // The shortfall is worked out before the deck is emptied, because Deck.Count drops
                // to zero once its cards are taken.
                numberOfCards -= thePlayer.Deck.Count;
                if (thePlayer.Deck.Count != 0)
                {
                    // draw till empty
                    List<IGameCard> drawn = thePlayer.Deck.GetCards(thePlayer.Deck.Count);
                    thePlayer.Hand.AddCards(drawn);
                    OnDrawn(drawn);
                }

                // now put all the cards from discard back into deck
                List<IGameCard> shuffled = thePlayer.Discard.GetCards(thePlayer.Discard.Count);
                thePlayer.Deck.AddCards(shuffled);
                Shuffle(thePlayer.Deck);
                OnShuffled(shuffled);
            }

            // Reached when both the deck and the discard pile were empty.
            if (thePlayer.Deck.Count == 0)
            {
                // no cards available, just return
                return;
            }

            if (thePlayer.Deck.Count < numberOfCards)
            {
                // reset to what is in deck
                numberOfCards = thePlayer.Deck.Count;
            }

            List<IGameCard> cardsDrawn = thePlayer.Deck.GetCards(numberOfCards);
            thePlayer.Hand.AddCards(cardsDrawn);
            OnDrawn(cardsDrawn);
        }

        public void Play(List<IGameCard> cards)
        {
            AsBatch()
                .Play(cards)
                .ReleaseBatch();
        }

        /// <summary>
        /// Shuffles the list in place from the end. Each pass swaps slot n with a slot k chosen by
        /// state.Random.Range(n + 1), then shrinks n. Lists of 0 or 1 cards are left unchanged.
        /// </summary>
        public void Shuffle(IList<IGameCard> cards)
        {
            int n = cards.Count();
            while (n > 1)
            {
                n--;
                int k = state.Random.Range(n + 1);
                IGameCard value = cards[k];
                cards[k] = cards[n];
                cards[n] = value;
            }
        }

        public IDealerDealInterface AsDealer()
        {
            return this;
        }

        public IDealerBatchInterface AsBatch()
        {
            return this;
        }

        private class DealRequest
        {
            public CardList Source;
            public CardList Target;
            public CardName CardName;
            public int Count = 1;
        }

        /// <summary>
        /// Finds the list that currently holds the card from its Location. Hand, discard and deck
        /// resolve to the current player's piles. Locations resolve to the card owner's pile. Any
        /// other location, such as Initiates or the general deck, gives null.
        /// </summary>
        public CardList GetCardCollection(IGameCard card)
        {
            switch (card.Location)
            {
                case CardLocation.PlayerHand:
                    return state.CurrentPlayer.Hand;
                case CardLocation.DiscardPile:
                    return state.CurrentPlayer.Discard;
                case CardLocation.Available:
                    return state.Available;
                case CardLocation.Deck:
                    return state.CurrentPlayer.Deck;
                case CardLocation.Locations:
                    return card.Player.Locations;
                case CardLocation.Played:
                    return state.Played;
            }

            return null;
        }

        /// <summary>
        /// Uses -1 as the destination because these notifications name no particular slot.
        /// </summary>
        private MoveCardInfo[] GetCardInfos(List<IGameCard> cards)
        {
            MoveCardInfo[] info = new MoveCardInfo[cards.Count];
            for (int i = 0; i < cards.Count; i++)
            {
                info[i] = new MoveCardInfo(cards[i], -1);
            }
            return info;
        }

        #region event handlers
        private void OnDrawn(List<IGameCard> cards)
        {
            if (Drawn == null) { return; }
            MoveCardInfo[] info = GetCardInfos(cards);
            Drawn(info);
        }

        /// <summary>
        /// Played and PlayedLocation stay silent for an empty list, while Drawn, Discarded and
        /// Shuffled fire even with no cards.
        /// </summary>
        private void OnPlayed(List<IGameCard> cards)
        {
            if (Played == null || cards.Count == 0) { return; }
            MoveCardInfo[] info = GetCardInfos(cards);
            Played(info);
        }

        private void OnPlayedLocation(List<IGameCard> cards)
        {
            if (PlayedLocation == null || cards.Count == 0) { return; }
            MoveCardInfo[] info = GetCardInfos(cards);
            PlayedLocation(info);
        }

        private void OnDiscarded(List<IGameCard> cards)
        {
            if (Discarded == null) { return; }
            MoveCardInfo[] info = GetCardInfos(cards);
            Discarded(info);
        }

        private void OnAcquired(IGameCard card)
        {
            if (Acquired == null) { return; }
            MoveCardInfo[] info = new MoveCardInfo[] { new MoveCardInfo(card, -1) };
            Acquired(info);
        }

        private void OnReplacedAvailable(IGameCard card, int position)
        {
            if (ReplacedAvailable == null) { return; }
            MoveCardInfo[] info = new MoveCardInfo[] { new MoveCardInfo(card, position) };
            ReplacedAvailable(info);
        }

        private void OnShuffled(List<IGameCard> cards)
        {
            if (Shuffled == null) { return; }
            MoveCardInfo[] info = GetCardInfos(cards);
            Shuffled(info);
        }

        private void OnBatchReleased(List<MoveCardInfo> cards)
        {
            if (BatchReleased == null) { return; }
            BatchReleased(cards.ToArray());
        }
        #endregion event handlers

        #region Batch commands/Deal implementations
        /// <summary>
        /// Empties the whole source into the current player's discard pile.
        /// </summary>
        IDealerBatchInterface IDealerBatchInterface.Discard(CardList source)
        {
            List<IGameCard> cards = source.GetCards(source.Count);
            state.CurrentPlayer.Discard.AddCards(cards);
            Batch.AddRange(cards);
            return this;
        }

        /// <summary>
        /// Each card is looked up in source by CardId, so the passed objects only identify which
        /// cards to move.
        /// </summary>
        IDealerBatchInterface IDealerBatchInterface.Discard(CardList source, IList<IGameCard> cards)
        {
            foreach (IGameCard card in cards)
            {
                IGameCard c = source.GetCard(card.CardId);
                state.CurrentPlayer.Discard.AddCard(c);
                Batch.Add(c);
            }
            return this;
        }

        /// <summary>
        /// Moves the listed cards, matched by CardId, from source to target.
        /// </summary>
        public IDealerBatchInterface Move(CardList source, CardList target, IList<IGameCard> cards)
        {
            foreach (IGameCard card in cards)
            {
                IGameCard c = source.GetCard(card.CardId);
                target.AddCard(c);
                Batch.Add(c);
            }
            return this;
        }

        /// <summary>
        /// Sends the card from source to the shared Abjured pile. If the card came from the market
        /// row and the general deck is not empty, the deck's last card refills the row. That refill
        /// is recorded with the slot index returned by AddCard.
        /// </summary>
        IDealerBatchInterface IDealerBatchInterface.Abjure(CardList source, IGameCard card)
        {
            // Location is read before the card leaves source, so the refill check sees where the
            // card came from.
            CardLocation loc = card.Location;
            IGameCard c = source.GetCard(card.CardId);
            state.Abjured.AddCard(c);
            Batch.Add(c);

            if (loc == CardLocation.Available)
            {
                if (state.GeneralDeck.Count > 0)
                {
                    IGameCard replacement = state.GeneralDeck.LastAndRemove();
                    int slot = state.Available.AddCard(replacement);
                    Batch.Add(replacement, slot);
                }
            }

            // Counts every move in the batch, including moves made earlier in the same batch, when
            // marking the current player as having abjured.
            if (Batch.Cards.Count > 0)
            {
                state.CurrentPlayer.Abjured = true;
            }

            return this;
        }

        /// <summary>
        /// Pulls the matching cards out of the Abjured pile by CardId and adds them to the current
        /// player's deck.
        /// </summary>
        public IDealerBatchInterface AcquireAbjured(IEnumerable<IGameCard> cards)
        {
            IEnumerable<IGameCard> gameCards = cards.Select(card => state.Abjured.GetCard(card.CardId));
            foreach (IGameCard card in gameCards)
            {
                state.CurrentPlayer.Deck.AddCard(card);
                Batch.Add(card);
            }
            return this;
        }

        /// <summary>
        /// Each location leaves its own owner's Locations pile for that owner's discard, so cards
        /// of any player can be destroyed.
        /// </summary>
        public IDealerBatchInterface DestroyLocation(IEnumerable<IGameCard> cards)
        {
            IEnumerable<IGameCard> gameCards = cards.Select(c => c.Player.Locations.GetCard(c.CardId));
            foreach (IGameCard card in gameCards)
            {
                card.Player.Discard.AddCard(card);
                Batch.Add(card);
            }
            return this;
        }

        /// <summary>
        /// Finds each card's current pile through GetCardCollection. Location-type cards go to the
        /// current player's Locations. All other cards go to the shared Played pile.
        /// </summary>
        IDealerBatchInterface IDealerBatchInterface.Play(List<IGameCard> cards)
        {
            foreach (IGameCard card in cards)
            {
                CardList orig = GetCardCollection(card);
                IGameCard c = orig.GetCard(card.CardId);
                if (card.Card.Type == CardType.Location)
                {
                    state.CurrentPlayer.Locations.AddCard(c);
                    Batch.Add(c);
                    continue;
                }

                state.Played.AddCard(c);
                Batch.Add(c);
            }

            return this;
        }

        /// <summary>
        /// Raises BatchReleased only when moves were recorded. The batch is always replaced, so
        /// recorded moves are never reported twice.
        /// </summary>
        public IDealer ReleaseBatch()
        {
            if (Batch.Cards.Count != 0)
            {
                OnBatchReleased(Batch.Cards);
            }

            Batch = new DealerBatch();

            return this;
        }

        /// <summary>
        /// An Initiate goes from the Initiates pile to the discard, and a new Initiate taken from
        /// the Box refills that pile. Any other card leaves the market row, and if the general deck
        /// is not empty, its last card takes its place at the returned slot index.
        /// </summary>
        IDealerBatchInterface IDealerBatchInterface.Acquire(IGameCard card)
        {
            if (card.Card.CardName == CardName.Initiate)
            {
                state.CurrentPlayer.Discard.AddCard(state.Initiates.GetCard(card.CardId));
                Batch.Add(card);

                // replace Initiate
                IGameCard initiate = state.Box.GetCard(CardName.Initiate, false);
                state.Initiates.AddCard(initiate);
                Batch.Add(initiate);

                return this;
            }


            state.CurrentPlayer.Discard.AddCard(state.Available.GetCard(card.CardId));
            Batch.Add(card);

            if (state.GeneralDeck.Count > 0)
            {
                IGameCard replacement = state.GeneralDeck.LastAndRemove();
                int slot = state.Available.AddCard(replacement);
                Batch.Add(replacement, slot);
            }
            return this;
        }


        /// <summary>
        /// Uses the card owner's discard pile, not the current player's.
        /// </summary>
        IDealerBatchInterface IDealerBatchInterface.Discard(CardList source, IGameCard card)
        {
            IGameCard c = source.GetCard(card.CardId);
            card.Player.Discard.AddCard(c);
            Batch.Add(c);
            return this;
        }
        #endregion Batch commands

        #region Deal implementation
        public IDealerDealInterface From(CardList source)
        {
            request.Source = source;
            return this;
        }

        public IDealerDealInterface To(CardList target)
        {
            request.Target = target;
            return this;
        }

        public IDealerDealInterface Cards(int count)
        {
            request.Count = count;
            return this;
        }

        public IDealerDealInterface Named(CardName name)
        {
            request.CardName = name;
            return this;
        }

        /// <summary>
        /// Requires a target. A count of zero or less does nothing. With no source, it creates
        /// Count cards from the Box, either any card or only the named one, and records no move.
        /// With a source, it takes Count cards from that source. The moves are batched only when
        /// sendMoveEvent is set, and they are reported only at the next ReleaseBatch. The finally
        /// block resets the request even when Deal throws.
        /// </summary>
        public IDealer Deal(bool sendMoveEvent = false)
        {
            try
            {
                if (request.Target == null)
                {
                    throw new Exception("Target not specified.");
                }

                if (request.Count <= 0) return this;

                if (request.Source == null)
                {
                    for (int i = 0; i < request.Count; i++)
                    {
                        request.Target.AddCard(
                            request.CardName == CardName.None ? state.Box.GetCard() : state.Box.GetCard(request.CardName, false));
                    }
                    return this;
                }

                List<IGameCard> data = request.Source.GetCards(request.Count);

                request.Target.AddCards(data);

                if (!sendMoveEvent) { return this; }
                Batch.AddRange(data);
            }
            finally
            {
                CleanupDealRequest();
            }
            return this;
        }

        private void CleanupDealRequest()
        {
            request = new DealRequest();
        }
        #endregion Deal implementation

        /// <summary>
        /// Ordered list of card moves waiting to be reported together. Cards added without a
        /// position get -1.
        /// </summary>
        public class DealerBatch
        {
            public DealerBatch()
            {
                Cards = new List<MoveCardInfo>();
            }

            public List<MoveCardInfo> Cards { get; set; }

            public void Add(IGameCard card, int position = -1)
            {
                Cards.Add(new MoveCardInfo(card, position));
            }

            public void AddRange(IEnumerable<IGameCard> cards)
            {
                foreach (IGameCard card in cards)
                {
                    Cards.Add(new MoveCardInfo(card, -1));
                }
            }
        }
    }
}
