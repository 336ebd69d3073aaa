/*
 * Serializable record of one card: name, owner id (-1 for none), location and ability states.
 */
using System.Collections.Generic;

namespace CthulhuRealmsCore
{
    public class CardData
    {
        public int CardId { get; set; }
        public CardName Name { get; set; }
        public int PlayerId { get; set; }
        public CardLocation Location { get; set; }
        public List<AbilityData> Abilities { get; set; }
    }
}
