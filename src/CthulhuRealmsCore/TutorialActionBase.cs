/*
 * Abstract tutorial step run against the game rules; subclasses share one list of card locations
 * to search.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    public abstract class TutorialActionBase
    {
        /// <summary>
        /// Cards in any other location, such as deck or discard pile, are not found by these
        /// searches.
        /// </summary>
        protected readonly List<CardLocation> locations = new List<CardLocation>
        {
            CardLocation.Available,
            CardLocation.Played,
            CardLocation.Locations,
            CardLocation.PlayerHand
        };

        [XmlIgnore]
        public bool PlayerAction { get; set; }

        public abstract void Execute(IGameRules rules);
    }
}
