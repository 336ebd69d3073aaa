/*
 * Ways a game is played: against AI, in the campaign, pass-and-play or online.
 */
namespace CthulhuRealmsCore
{
    public enum GameType
    {
        SingleVsAi,
        SingleCampain,
        PassAndPlay,
        OnlinePlay
    }
}
