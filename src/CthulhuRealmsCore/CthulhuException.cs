/*
 * Defines a common exception base for the game and derived exceptions for conditions that stop a
 * turn from ending. Each type keeps the standard three Exception constructors. Two types also
 * build their own message, one from a card and one with no input.
 */
using System;

namespace CthulhuRealmsCore
{
    /// <summary>
    /// Catching CthulhuException also catches every derived type below, so one handler covers all
    /// end-of-turn refusals.
    /// </summary>
    public class CthulhuException : Exception
    {
        public CthulhuException() { }
        public CthulhuException(string message) : base(message) { }
        public CthulhuException(string message, Exception innerException) : base(message, innerException) { }
    }

    public class EndTurnHasCardsInHandException : CthulhuException
    {
        public EndTurnHasCardsInHandException() { }
        public EndTurnHasCardsInHandException(string message) : base(message) { }
        public EndTurnHasCardsInHandException(string message, Exception innerException) : base(message, innerException) { }

        private static string FormatMessage(IGameCard gameCard)
        {
            return $"{gameCard.Card.Name} has unactivated abilities. Please activate all abilities before the end of turn.";
        }
    }

    public class EndTurnHasUnactivatedAbilities : CthulhuException
    {
        public EndTurnHasUnactivatedAbilities() { }
        public EndTurnHasUnactivatedAbilities(string message) : base(message) { }
        public EndTurnHasUnactivatedAbilities(string message, Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// The message is built from card.Card.Name before the body runs, so a null card throws
        /// NullReferenceException here. Example: a card named Ghoul gives "Ghoul has unactivated
        /// abilities. Please activate…".
        /// </summary>
        public EndTurnHasUnactivatedAbilities(IGameCard card) : base(FormatMessage(card))
        {
            Card = card;
        }
        /// <summary>
        /// Only the card constructor sets this property. The other three leave it null, so handlers
        /// must check it first.
        /// </summary>
        public IGameCard Card { get; set; }

        private static string FormatMessage(IGameCard gameCard)
        {
            return $"{gameCard.Card.Name} has unactivated abilities. Please activate all abilities before the end of turn.";
        }
    }

    public class EndTurnUnspentCombatException : CthulhuException
    {
        /// <summary>
        /// Unlike the other parameterless constructors, this one supplies a fixed player-facing
        /// message instead of the default Exception text.
        /// </summary>
        public EndTurnUnspentCombatException() : base(FormatMessage()) { }
        public EndTurnUnspentCombatException(string message) : base(message) { }
        public EndTurnUnspentCombatException(string message, Exception innerException) : base(message, innerException) { }

        private static string FormatMessage()
        {
            return $"You have unspent combat points. Please, spend all combat points to continue.";
        }
    }
}
