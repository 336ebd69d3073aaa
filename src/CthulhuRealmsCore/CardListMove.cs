/*
 * Base for moves that carry a list of cards. Saving stores only their card ids under "cards", and
 * loading restores just those ids. Init later turns the ids into card objects through the
 * controller's state, once Execute or FromHash has supplied a controller.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CthulhuRealmsCore
{
    public class CardListMove : GameMove
    {
        public List<IGameCard> cards;
        public int[] cardIds;

        public CardListMove()
        {
        }

        public CardListMove(int senderId)
            : base(senderId)
        {
            cards = new List<IGameCard>();
        }

        public CardListMove(int senderId, List<IGameCard> cards)
            : base(senderId)
        {
            this.cards = cards;
        }

        /// <summary>
        /// A null card leaves the list empty, so SingleCard returns null.
        /// </summary>
        public CardListMove(int senderId, IGameCard card, IGameController controller = null)
            : base(senderId, controller)
        {
            cards = new List<IGameCard>();
            if (card != null)
                cards.Add(card);
        }

        public override void Init()
        {
            base.Init();
            // A list built in-process is kept as it is, and only id-only moves are resolved.
            if (cards != null)
                return;
            if (cardIds == null)
                return;
            cards = cardIds.Select(id =>
            {
                // An id missing from the game state throws, naming the move type and the id.
                if (!controller.State.Cards.ContainsKey(id))
                    throw new UnityException(GetType().Name + ":card " + id + " was not found!");
                return controller.State.Cards[id];

            })
                .ToList();
        }

        public IGameCard SingleCard
        {
            get
            {
                // Returns null for an empty list. If the list is still null, as after
                // parameterless construction before Init, reading Count throws.
                if (cards.Count == 0)
                    return null;
                return cards[0];
            }
        }

        public override void SaveToHash(IDictionary<object, object> hash)
        {
            base.SaveToHash(hash);
            int[] ids = cards.Select(c => c.CardId).ToArray();
            hash["cards"] = ids;
        }

        public override void LoadFromHash(IGameController gc, IDictionary<object, object> hash)
        {
            base.LoadFromHash(gc, hash);
            cardIds = (int[])hash["cards"];
        }
    }
}
