/*
 * Rules for a networked two-player game: the host is local as the first player in the list, the
 * other side as the second. The starting player is chosen by index. Input is requested only when
 * the local player is current, and discards take priority over normal input; otherwise the view
 * waits for the remote side.
 */
using System.Collections.Generic;
using System.Linq;
using com.belvaro;

namespace CthulhuRealmsCore
{
    public class OnlineGameRules : GameRulesBase
    {
        private readonly bool isHost;
        private int firstPlayerIdx;

        public OnlineGameRules(IGameView view, IDealer dealer, IGameState state, IList<GamePlayerInfo> players, bool ishost, int firstPlayerIndex = 0)
            : base(view, dealer, state, players)
        {
            isHost = ishost;
            firstPlayerIdx = firstPlayerIndex;
        }

        public override void SetLocalPlayer()
        {
            State.LocalPlayer = isHost ? State.Players[0] : State.Players[1];
            State.RemotePlayer = isHost ? State.Players[1] : State.Players[0];
        }

        public override void TriggerInput()
        {
            if (State.CurrentPlayer == State.LocalPlayer)
            {
                if (State.CurrentPlayer.DiscardCounter > 0)
                    TriggerDiscard();
                else
                    View.standardInput();
            }
            else
            {
                View.WaitForInput();
            }
        }

        public override void SetCurrentPlayer()
        {
            // The index must be 0 or 1; the opponent is then the single player with the other id.
            State.CurrentPlayer = State.Players[firstPlayerIdx];
            State.NextPlayer = State.Players.Single(p => p.PlayerId != State.CurrentPlayer.PlayerId);
        }
    }
}
