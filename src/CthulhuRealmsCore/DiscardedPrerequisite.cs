/*
 * Prerequisite met whenever the current player's Discarded flag is set, whatever card is checked.
 */
using System;
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    [Serializable]
    [XmlRoot("DiscardedPrerequisite")]
    public class DiscardedPrerequisite : Prerequisite
    {
        public DiscardedPrerequisite() { }

        public override Boolean Met(IGameState state, IGameCard card)
        {
            return state.CurrentPlayer.Discarded;
        }

        public override String GetDescription()
        {
            return "Card was discarded";
        }
    }
}
