/*
 * Reasons a game ends: zero sanity, empty deck, tutorial end, or concession.
 */
namespace CthulhuRealmsCore
{
    public enum EndGameReason
    {
        ZeroSanity,
        DeckEmpty,
        TutorialEnd,
        Concede
    }
}
