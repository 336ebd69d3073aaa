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
            Winner = senderId;
        }

        public int Winner { get; set; }

        public override void Execute(IGameController gc)
        {
            base.Execute(gc);
            gc.Concede(gc.State.Players.First(p => p.PlayerId != Sender.PlayerId).PlayerId);
        }
    }
}
