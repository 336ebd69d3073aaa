/*
 * Base for card-play conditions: subclasses answer Met for a card in a game state and describe
 * themselves; Clone is a shallow MemberwiseClone.
 */
using System;
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    [Serializable]
    public abstract class Prerequisite : ICloneable
    {
        public abstract Boolean Met(IGameState state, IGameCard card);
        public abstract String GetDescription();

        protected Prerequisite() { }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }
}
