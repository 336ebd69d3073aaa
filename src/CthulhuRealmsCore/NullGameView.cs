/*
 * A view with no display. It records the last input request so the request can be replayed on a
 * real view. Card moves, player variable changes and game end are forwarded to UnderlyingView when
 * one is set. Timer, turn, reset and abjure calls do nothing.
 */
using System;
using com.belvaro;

namespace CthulhuRealmsCore
{
    public class NullGameView : IGameView
    {
        private Action<IGameView> mReplayInput;
        public IGameView UnderlyingView;

        /// <summary>
        /// Replays whichever of standardInput, discardInput or WaitForInput was called last. Throws
        /// NullReferenceException if none has been called yet.
        /// </summary>
        public void ReplayLastInput(IGameView v)
        {
            mReplayInput(v);
        }
        public void reset(IGameState state)
        {
        }
        public void standardInput()
        {
            QualeniaLogger.Log("LastInput=standardInput");
            mReplayInput = (v) => v.standardInput();
        }
        public void MoveCard(MoveCardInfo[] moveCardInfos, MoveReason moveReason)
        {
            if (UnderlyingView != null) UnderlyingView.MoveCard(moveCardInfos, moveReason);
        }

        public void PlayerVarChanges(PlayerVarChangedEvent evt)
        {
            if (UnderlyingView != null) UnderlyingView.PlayerVarChanges(evt);

        }

        public void discardInput(int cardsCount)
        {
            QualeniaLogger.Log("LastInput=discardInput");
            // Captures the card count so the replay asks for the same number of discards.
            mReplayInput = (v) => v.discardInput(cardsCount);
        }
        public void EndGame(IGamePlayer winningPlayer, EndGameReason reason)
        {

            if (UnderlyingView != null) UnderlyingView.EndGame(winningPlayer, reason);
        }

        public void WaitForInput()
        {
            QualeniaLogger.Log("LastInput=WaitForInput");
            mReplayInput = (v) => v.WaitForInput();
        }

        public void StartTimer(float seconds)
        {
        }

        public void AddTimer(float seconds)
        {
        }

        public void EndTimer()
        {
        }

        public void StartTurn()
        {
        }

        /// <summary>
        /// Only stores the value, because no timer runs.
        /// </summary>
        public float TimerLeft { get; set; }

        public void DestroyAbjured()
        {
           
        }
    }
}
