/*
 * Display side of a match: resets from a state, shows card moves with their reason and player
 * variable changes, requests standard or discard input, runs a turn timer and shows the end of the
 * game.
 */
namespace CthulhuRealmsCore
{
    public interface IGameView
    {
        void reset(IGameState state);
        void standardInput();
        void MoveCard(MoveCardInfo[] moveCardInfos, MoveReason moveReason);
        void PlayerVarChanges(PlayerVarChangedEvent evt);
        void discardInput(int cardsCount);
        void EndGame(IGamePlayer winningPlayer, EndGameReason reason);
        void WaitForInput();
        void StartTimer(float seconds);
        void AddTimer(float seconds);
        void EndTimer();
        void StartTurn();

        float TimerLeft { get; }
    }
}
