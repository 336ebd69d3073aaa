/*
 * Source of game cards that hands out cards by name or unnamed, fills the deck, and raises
 * CardCreated for each card it makes.
 */
using System;

namespace CthulhuRealmsCore
{
    public interface IBox
    {
        IGameCard GetCard(CardName cardName, bool newCard = false);
        
        IGameCard GetCard();

        void FillDeck();

        event Action<IGameCard> CardCreated;
    }
}
