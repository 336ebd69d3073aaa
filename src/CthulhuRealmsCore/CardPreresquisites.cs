/*
 * Two prerequisites that look for another card already in play for the current player:
 * CardColorPrerequisite matches on color, CardTypePrerequisite on card type. Both search the
 * current player's locations and the state's played cards, and both skip the checked card by
 * CardId so it cannot satisfy its own requirement.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    //if we have any card in play of this color
    [Serializable]
    [XmlRoot("CardColorPrerequisite")]
    public class CardColorPrerequisite : Prerequisite
    {
        [XmlAttribute("Color")]
        public CardColor Color { get; set; }

        public CardColorPrerequisite() { }

        /// <summary>
        /// One matching card in either place is enough; a second card of that color among played
        /// cards meets it even with no locations.
        /// </summary>
        public override Boolean Met(IGameState state, IGameCard card)
        {
            // check locations or played cards
            return state.CurrentPlayer.Locations.Where(c => c.CardId != card.CardId).Any(c => c.Card.Color == Color)
                || state.Played.Where(c => c.CardId != card.CardId).Any(c => c.Card.Color == Color);
        }

        public override String GetDescription()
        {
            return $"{Color} in play";
        }
    }

    [Serializable]
    [XmlRoot("CardTypePrerequisite")]
    public class CardTypePrerequisite : Prerequisite
    {
        [XmlAttribute("CardType")]
        public CardType CardType { get; set; }

        public CardTypePrerequisite() { }

        public override Boolean Met(IGameState state, IGameCard card)
        {
             // check locations or played cards
            return state.CurrentPlayer.Locations.Where(c => c.CardId != card.CardId).Any(c => c.Card.Type == CardType) 
                || state.Played.Where(c => c.CardId != card.CardId).Any(c => c.Card.Type == CardType);
        }

        public override String GetDescription()
        {
            return $"{CardType} in play";
        }
    }
}
