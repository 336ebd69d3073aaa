/*
 * A move that, when executed against a game controller, first runs the shared card-list move step
 * and then acquires its single card; its description names the card acquired.
 */
namespace CthulhuRealmsCore
{
    public class AcquireCardMove : CardListMove
    {
        public AcquireCardMove()
        {
        }

        public AcquireCardMove(int senderId, IGameCard card) : base(senderId, card)
        {
            timerMultiplier = 1;
        }

        public override void Execute(IGameController gc)
        {
            base.Execute(gc);
            gc.AcquireCard(SingleCard);
        }

        public override string GetDescription()
        {
            base.GetDescription();
            return "Acquire " + SingleCard.Card.Name;
        }
    }
}
