/*
 * A list of game cards tied to one location and one owner. Cards added through AddCards or AddCard
 * are stamped with both. Lists built with canHaveEmpty keep null slots, so cards hold their
 * positions.
 */
using System;
using System.Collections.Generic;

namespace CthulhuRealmsCore
{    
    [Serializable]
    public class CardList : List<IGameCard>
    {
        private readonly bool canHaveEmpty;
        
        private readonly CardLocation locationType;

        public CardList(CardLocation locationType, IGamePlayer owner = null, bool canHaveEmpty = false)
        {            
            this.locationType = locationType;
            Owner = owner;            
            this.canHaveEmpty = canHaveEmpty;
        }

        public IGamePlayer Owner { get; set; }

        public List<IGameCard> GetCards(int count)
        {
            var res = new List<IGameCard>();
            for (var i = 0; i < count; i++)
                res.Add(this.LastAndRemove());
            return res;
        }

        public IGameCard GetCard(int cardId) {
            // Matches by CardId. Slot-keeping lists take the card out through FindAndMakeNull, and
            // all others through FindAndRemove.
            return canHaveEmpty ? this.FindAndMakeNull(c => c.CardId == cardId) : this.FindAndRemove(c => c.CardId == cardId);
        }

        public void AddCards(List<IGameCard> list)
        {
            foreach (var c in list)
            {
                c.Location = locationType;
                c.Player = Owner;
            }
            AddRange(list);
        }

        public int AddCard(IGameCard gameCard)
        {
            gameCard.Location = locationType;
            gameCard.Player = Owner;
            if (canHaveEmpty)
            {
                // Refills the first empty slot and returns its index. A return of -1 means the
                // card was appended instead, which is always the case when canHaveEmpty is false.
                var i = FindIndex(c => c == null);
                if (i >= 0)
                {
                    this[i] = gameCard;
                    return i;
                }
            }
            Add(gameCard);
            return -1;
        }
    }
}
