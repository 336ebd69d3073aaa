/*
 * AI match rules that differ from the base only by picking the starting player at random.
 */
using System.Collections.Generic;
using System.Linq;

namespace CthulhuRealmsCore
{
    public class AiGameRules : AiGameRulesBase
    {
        public AiGameRules(IGameView view,  IDealer dealer, IGameState state, IList<GamePlayerInfo> players, AI aiPlayer) : base(view, dealer, state, players, aiPlayer)
        {
        }

        public override void SetCurrentPlayer()
        {
            // Next(0, 2) yields 0 or 1. Single then assumes exactly two players with distinct ids.
            State.CurrentPlayer = State.Players[new System.Random().Next(0, 2)];
            State.NextPlayer = State.Players.Single(p => p.PlayerId != State.CurrentPlayer.PlayerId);
        }
    }
}
