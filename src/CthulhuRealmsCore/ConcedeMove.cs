/*
 * On execute, records as winner the first player whose id differs from the sender's, and concedes
 * the game to that player through the controller.
 */
using System.Linq;

namespace CthulhuRealmsCore
{
    public class ConcedeMove : GameMove
    {
        public ConcedeMove()
        {
        }

        public ConcedeMove(int senderId)
            : base(senderId)
        {
        }

        public int Winner { get; set; }

        public override void Execute(IGameController gc)
        {
            base.Execute(gc);
            Winner = gc.State.Players.First(p => p.PlayerId != Sender.PlayerId).PlayerId;
            gc.Concede(Winner);
        }
    }
}
