/*
 * One participant in a match: a name, sanity, derived conjuring power and attack, four card lists
 * (deck, hand, locations and discard pile), flags for abjuring and discarding with a discard
 * counter, and turn role, AI, avatar and timing. Player variables change through SetPlayerVar,
 * which takes a delta and the card that caused the change. Each player also holds a reference to
 * the shared game state.
 */
namespace CthulhuRealmsCore
{
    public interface IGamePlayer
    {
        string Name { get; set; }
        int Sanity { get; set; }
        int ConjuringPower { get; }
        void SetPlayerVar(PlayerVariable playerVariable, int delta, IGameCard sourceCard = null);
        int Attack { get; }
        CardList Deck { get; set; }
        CardList Hand { get; set; }
        CardList Locations { get; set; }
        CardList Discard { get; set; }
        int PlayerId { get; set; }
        bool Abjured { get; set; }
        bool Discarded { get; set; }
        int DiscardCounter { get; set; }

        void EndTurn();
        bool IsCurrentPlayer { get; }
        bool IsNextPlayer { get; }
        bool IsLocalPlayer { get; }
        bool IsRemotePlayer { get; }
        AI AI { get; set; }
        string Avatar { get; set; }
        IGameState State { get; set; }
        int TurnNumber { get; set; }
        float ExtendedTime { get; set; }
    }
}
