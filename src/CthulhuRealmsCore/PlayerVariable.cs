/*
 * The four player values that IGamePlayer.SetPlayerVar adjusts.
 */
namespace CthulhuRealmsCore
{
    public enum PlayerVariable
    {
        ConjuringPower,
        Sanity,
        Attack,
        DiscardCounter
    }
}
