/*
 * A move that attacks one card. When it holds no card, its description reads as an attack on the
 * next player for a sanity loss equal to the current player's Attack value. Each attack counts
 * once toward the timer.
 */
namespace CthulhuRealmsCore
{
    public class AttackCardMove : CardListMove
    {
        public AttackCardMove()
        {
        }

        public AttackCardMove(int senderId, IGameCard card, IGameController controller)
            : base(senderId, card, controller)
        {
            timerMultiplier = 1;
        }

        public override void Execute(IGameController gc)
        {
            base.Execute(gc);
            gc.AttackCard(SingleCard);
        }

        public override string GetDescription()
        {
            base.GetDescription();
            if (SingleCard == null)
                return $"Attack {controller.State.NextPlayer} for {controller.State.CurrentPlayer.Attack} sanity loss";
            return $"Attack {SingleCard.Card.Name}";
        }
    }
}
