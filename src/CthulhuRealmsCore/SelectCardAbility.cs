/*
 * Ability base for choosing cards: by default it offers no targetable cards and asks for one
 * selection, and subclasses can override both.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    [Serializable]
    [XmlRoot("SelectCardAbility")]
    public class SelectCardAbility : Ability
    {
        public SelectCardAbility() { }

        public virtual IEnumerable<IGameCard> GetTargetableCards()
        {
            return new List<IGameCard>();
        }

        public virtual Int32 NumCardsToSelect()
        {
            return 1;
        }
    }
}
