/*
 * The four card colors of the core game.
 */
namespace CthulhuRealmsCore
{
    public enum CardColor
    {
        Yellow,
        Purple,
        Green,
        Black
    }

}
