/*
 * Places a card can be in during a game, with None for a card that is nowhere.
 */
namespace CthulhuRealmsCore
{
    public enum CardLocation
    {
        None,
        Deck,
        DiscardPile,
        PlayerHand,
        GeneralDeck,
        Available,
        Locations,
        Abjured,
        Played,
        Initiates,
        AbjuredAway
    }

}
