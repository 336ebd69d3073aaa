/*
 * Chainable builder for grouped card moves: every step returns this interface so the calls can be
 * chained, and ReleaseBatch ends the chain by returning the IDealer.
 */
using System.Collections.Generic;

namespace CthulhuRealmsCore
{
    public interface IDealerBatchInterface
    {
        IDealerBatchInterface Discard(CardList source, IGameCard card);
        IDealerBatchInterface Discard(CardList source);
        IDealerBatchInterface Abjure(CardList source, IGameCard card);
        IDealerBatchInterface AcquireAbjured(IEnumerable<IGameCard> cards);
        IDealerBatchInterface DestroyLocation(IEnumerable<IGameCard> cards);
        IDealerBatchInterface Play(List<IGameCard> cards);
        IDealer ReleaseBatch();
        IDealerBatchInterface Acquire(IGameCard card);
        IDealerBatchInterface Discard(CardList source, IList<IGameCard> cards);
        /// <summary>
        /// Generic step that moves the given cards between any two card lists.
        /// </summary>
        IDealerBatchInterface Move(CardList source, CardList target, IList<IGameCard> cards);
    }
}
