/*
 * Holds one player's live state: stats, four card piles owned by this player, and an optional AI.
 * Stat changes made through SetPlayerVar raise a PlayerVarChangedEvent on the shared IGameState.
 * EndTurn clears the per-turn counters and resets abilities on every card the player holds. The
 * Is*Player properties compare PlayerIds against the state's role slots, so they match by id
 * rather than by instance. GamePlayerInfo is a separate small record of name, avatar and starting
 * sanity.
 */
using System;
using System.Collections.Generic;

namespace CthulhuRealmsCore
{
    [System.Serializable]
    public class GamePlayer : IGamePlayer
    {
        /// <summary>
        /// NonSerialized can only be applied to fields, so the AI sits behind an explicit backing
        /// field and is left out when a GamePlayer is serialized.
        /// </summary>
        [NonSerialized]
        private AI ai;

        public GamePlayer(string name, int sanity, IGameState state)
        {
            State = state;
            Name = name;
            Sanity = sanity;
            // Each pile records its CardLocation and this player as its owner.
            Deck = new CardList(CardLocation.Deck, this, false);
            Hand = new CardList(CardLocation.PlayerHand, this, false);
            Discard = new CardList(CardLocation.DiscardPile, this, false);
            Locations = new CardList(CardLocation.Locations, this, false);
            TurnNumber = 0;
        }

        public GamePlayer(string name, int sanity, IGameState state, string avatar) : this(name, sanity, state)
        {
            Avatar = avatar;
        }

        public string Avatar { get; set; }
        public float ExtendedTime { get; set; }
        public IGameState State { get; set; }
        public int TurnNumber { get; set; }
        public string Name { get; set; }
        public int Sanity { get; set; }
        public int ConjuringPower { get; set; }

        /// <summary>
        /// Adds delta, which may be negative, and then raises the event with the new total. For
        /// example, Attack 3 with delta 2 becomes 5, and the event carries Delta 2 and NewValue 5.
        /// A PlayerVariable with no case here changes nothing and raises no event.
        /// </summary>
        public void SetPlayerVar(PlayerVariable playerVariable, int delta, IGameCard sourceCard = null)
        {
            switch (playerVariable)
            {
                case PlayerVariable.Attack:
                    Attack += delta;
                    State.OnPlayerVarChanged(new PlayerVarChangedEvent(playerVariable, delta, Attack, this, sourceCard));
                    break;
                case PlayerVariable.ConjuringPower:
                    ConjuringPower += delta;
                    State.OnPlayerVarChanged(new PlayerVarChangedEvent(playerVariable, delta, ConjuringPower, this, sourceCard));
                    break;
                case PlayerVariable.Sanity:
                    Sanity += delta;
                    State.OnPlayerVarChanged(new PlayerVarChangedEvent(playerVariable, delta, Sanity, this, sourceCard));
                    break;
                case PlayerVariable.DiscardCounter:
                    DiscardCounter += delta;
                    State.OnPlayerVarChanged(new PlayerVarChangedEvent(playerVariable, delta, DiscardCounter, this, sourceCard));
                    break;
            }
        }

        public int Attack { get; set; }
        public CardList Deck { get; set; }
        public CardList Hand { get; set; }
        public CardList Locations { get; set; }
        public CardList Discard { get; set; }
        public int PlayerId { get; set; }
        public bool Abjured { get; set; }
        public bool Discarded { get; set; }
        public int DiscardCounter { get; set; }

        /// <summary>
        /// Zeroes the per-turn counters and flags and resets abilities in all four piles; Sanity
        /// and TurnNumber are left unchanged.
        /// </summary>
        public void EndTurn()
        {
            ConjuringPower = 0;
            Attack = 0;
            Abjured = false;
            Discarded = false;
            DiscardCounter = 0;
            ResetAbilities(Discard);
            ResetAbilities(Locations);
            ResetAbilities(Deck);
            ResetAbilities(Hand);
        }

        /// <summary>
        /// Because PlayerIds are compared, a rebuilt player object still matches its role slot;
        /// each of these properties needs the matching State slot to be non-null.
        /// </summary>
        public bool IsCurrentPlayer => State.CurrentPlayer.PlayerId == PlayerId;

        public bool IsNextPlayer => State.NextPlayer.PlayerId == PlayerId;

        public bool IsLocalPlayer => State.LocalPlayer.PlayerId == PlayerId;

        public bool IsRemotePlayer => State.RemotePlayer.PlayerId == PlayerId;

        public AI AI
        {
            get { return ai; }
            set { ai = value; }
        }

        private void ResetAbilities(IEnumerable<IGameCard> cards)
        {
            foreach (var card in cards)
            {
                card.ResetAbilities();
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    [System.Serializable]
    public class GamePlayerInfo
    {
        /// <summary>
        /// Sanity defaults to 50 when not given.
        /// </summary>
        public GamePlayerInfo(string playerName, string avatar, int sanity = 50)
        {
            Name = playerName;
            Avatar = avatar;
            Sanity = sanity;
        }

        public string Name { get; set; }
        public string Avatar { get; set; }
        public int Sanity { get; set; }
    }
}
