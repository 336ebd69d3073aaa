/*
 * Rules for two players sharing one device. Games save under a fixed key and can resume from a
 * saved state without dealing again. After each turn the local role follows the current player.
 * The view is reset at each turn end, and the game is saved whenever normal input is requested.
 */
using System.Collections.Generic;

namespace CthulhuRealmsCore
{
    public class PassAndPlayGameRules : GameRulesBase
    {
        public PassAndPlayGameRules(IGameView view, IDealer dealer, IGameState state, IList<GamePlayerInfo> players)
            : base(view, dealer, state, players)
        {
        }

        public override void StartGame()
        {
            SaveGameKey = "PassAndPlay";
            // A resumed state skips dealing and only re-links the view, Played owner and
            // abilities.
            if (State.Resumed)
            {
                View.reset(State);
                State.Played.Owner = State.CurrentPlayer;
                RecalculateAbilities();
                TriggerInput();
            }
            else
                base.StartGame();
        }

        public override void EndTurn()
        {
            base.EndTurn();
            State.LocalPlayer = State.CurrentPlayer;
            State.RemotePlayer = State.NextPlayer;
        }

        protected override void ResetView()
        {
            View.reset(State);
            base.ResetView();
        }

        public override void TriggerInput()
        {
            if (State.CurrentPlayer.DiscardCounter > 0)
            {
                TriggerDiscard();
            }
            else
            {
                // Saving happens only on normal input, not while a discard is pending.
                SaveGame();
                View.standardInput();
            }
        }
    }
}
