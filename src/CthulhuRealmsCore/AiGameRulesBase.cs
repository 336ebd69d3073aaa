/*
 * Rules for a local human against one AI, with the AI seated at index 1. StartGame either resumes
 * a saved state or starts a new game through the base. Resuming redraws the view, gives the Played
 * pile back to the current player, recomputes abilities and asks for input. TriggerInput routes
 * each turn: the human is asked to discard or, after a save, for standard input, while an AI turn
 * makes the view wait.
 */
using System.Collections.Generic;
using System.Linq;

namespace CthulhuRealmsCore
{
    public class AiGameRulesBase : GameRulesBase
    {
        public AiGameRulesBase()
        {
            
        }

        public AiGameRulesBase(IGameView view, IDealer dealer, IGameState state, IList<GamePlayerInfo> players, AI aiPlayer) : base(view, dealer, state, players)
        {
            AiPlayer = aiPlayer;
        }

        public AI AiPlayer { get; set; }

        public override void StartGame()
        {
            if (State.Resumed)
            {
                // The save key is the AI player's name, the same key SetAiPlayer sets for a new
                // game.
                SaveGameKey = State.Players[1].Name;
                View.reset(State);
                State.Played.Owner = State.CurrentPlayer;
                RecalculateAbilities();
                TriggerInput();
            }
            else
            {
                base.StartGame();
            }
            
        }

        public override void SetAiPlayer()
        {
            State.Players[1].AI = AiPlayer;
            SaveGameKey = State.Players[1].Name;
        }

        public override void SetLocalPlayer()
        {
            // Assumes one human and one AI; First throws if either is missing.
            State.LocalPlayer = State.Players.First(p => p.AI == null);
            State.RemotePlayer = State.Players.First(p => p.AI != null);
        }

        public override void TriggerInput()
        {
            if (State.CurrentPlayer.AI == null)
            {
                //the local player turn
                if (State.CurrentPlayer.DiscardCounter > 0)
                {
                    TriggerDiscard();
                }
                else
                {
                    SaveGame();
                    View.standardInput();
                }
            }
            else
            {
                View.WaitForInput();
            }
        }
    }
}
