/*
 * Moves cards between card lists for the game state it holds, and reports each kind of move
 * through its own event that carries an array of MoveCardInfo. Single moves are direct calls.
 * AsDealer returns a chainable builder for targeted deals, and AsBatch returns one for grouped
 * moves.
 */
using System;
using System.Collections.Generic;

namespace CthulhuRealmsCore
{
    public interface IDealer
    {
        void Abjure(CardList source, IGameCard card);
        void Acquire(IGameCard card);
        bool CanAcquire(IGameCard card);
        void Discard(CardList source, IGameCard card);
        void Discard(CardList source);
        /// <summary>
        /// The player parameter defaults to null, so callers may leave it out.
        /// </summary>
        void Draw(int numberOfCards, IGamePlayer player = null);
        void Play(List<IGameCard> cards);
        void Shuffle(IList<IGameCard> cards);

        event Action<MoveCardInfo[]> Drawn;
        event Action<MoveCardInfo[]> Played;
        event Action<MoveCardInfo[]> PlayedLocation;
        event Action<MoveCardInfo[]> Discarded;
        event Action<MoveCardInfo[]> Acquired;
        event Action<MoveCardInfo[]> Abjured;
        event Action<MoveCardInfo[]> ReplacedAvailable;
        event Action<MoveCardInfo[]> Shuffled;
        event Action<MoveCardInfo[]> BatchReleased;

        IDealerDealInterface AsDealer();
        IDealerBatchInterface AsBatch();

        CardList GetCardCollection(IGameCard card);
        IGameState State { get; set; }
    }
}
