/*
 * Prerequisite met whenever the current player's Abjured flag is set; the card being checked is
 * not consulted.
 */
using System;
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    [Serializable]
    [XmlRoot("AbjuredPrerequisite")]
    public class AbjuredPrerequisite : Prerequisite
    {
        public AbjuredPrerequisite() { }

        public override Boolean Met(IGameState state, IGameCard card)
        {
            return state.CurrentPlayer.Abjured;
        }

        public override String GetDescription()
        {
            return "Card was abjured";
        }
    }
}
