/*
 * Hands out game cards. FillDeck stocks a caller-supplied deck list with the repository's common
 * cards, and the GetCard overloads either take cards from that list or build new ones. Each newly
 * built GameCard is announced through CardCreated; cards taken from the deck are not announced.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CthulhuRealmsCore
{
    [Serializable]
    public class Box : IBox
    {
        private List<IGameCard> generalDeck;

        private readonly ICardRepository cardRepository = new CardRepository();

        /// <summary>
        /// The deck list is kept by reference, so the caller sees every card added or removed here.
        /// The listener becomes the CardCreated handler.
        /// </summary>
        public Box(Action<IGameCard> listener, List<IGameCard> generalDeck)
        {            
            CardCreated = listener;
            this.generalDeck = generalDeck;
        }

        public void FillDeck()
        {            
            foreach (var cardDef in cardRepository.Common)
            {
                // Adds BoxCounts[cardDef] copies of each common definition; a count of 3 adds
                // three separate GameCard objects.
                for (var i = 0; i < cardRepository.BoxCounts[cardDef]; i++)
                {
                    var gameCard = new GameCard(cardDef);
                    generalDeck.Add(gameCard);
                    OnCardCreated(gameCard);
                }
            }
        }

        public event Action<IGameCard> CardCreated;

        public IGameCard GetCard(CardName cardName, bool newCard = false)
        {
            // Follower, Goon and Initiate never come from the deck; each call builds a new card.
            if (cardName == CardName.Follower)
            {
                var gameCard = new GameCard(cardRepository.GetCard(cardName));
                OnCardCreated(gameCard);
                return gameCard;
            }

            if (cardName == CardName.Goon)
            {
                var gameCard = new GameCard(cardRepository.GetCard(cardName));
                OnCardCreated(gameCard);
                return gameCard;
            }

            if (cardName == CardName.Initiate)
            {
                var gameCard = new GameCard(cardRepository.GetCard(cardName));
                OnCardCreated(gameCard);
                return gameCard;
            }

            IGameCard item = null;
            // Otherwise the first deck card with that name is removed and returned. newCard skips
            // the search, and a miss falls through to building a new card.
            if (!newCard)
            {
                item = generalDeck.FirstOrDefault(c => c.Card.CardName == cardName);
            }

            if (item != null)
            {                
                generalDeck.Remove(item);
                return item;
            }

            var gameCard2 = new GameCard(cardRepository.GetCard(cardName));
            OnCardCreated(gameCard2);
            return gameCard2;
        }

        public IGameCard GetCard()
        {
            // Takes the first card in list order, or returns null when the deck is empty.
            var item = generalDeck.FirstOrDefault();
            if (item != null)
            {                
                generalDeck.Remove(item);
                return item;
            }
            return null;
        }
        
        private void OnCardCreated(IGameCard card)
        {
            if(CardCreated != null)
                CardCreated(card);
        }
    }
}
