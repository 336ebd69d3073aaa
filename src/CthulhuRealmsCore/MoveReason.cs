/*
 * Why cards moved; IGameView.MoveCard receives it together with the array of moves.
 */
namespace CthulhuRealmsCore
{
    public enum MoveReason
    {
        Play,
        PlayLocation,
        Acquire,
        Draw,
        Discard,
        Abjure,
        ReplaceAvailable,
        Shuffled,
        BatchedMove,
        StartTurn,
    }
}
