/*
 * Discards the given cards through the controller. The timer weight equals the card count, so 2
 * cards give a TimerDelta of 6.
 */
using System.Collections.Generic;

namespace CthulhuRealmsCore
{
    public class DiscardCardMove : CardListMove
    {
        public DiscardCardMove()
        {
        }

        public DiscardCardMove(int senderId, List<IGameCard> cards)
            : base(senderId, cards)
        {
            timerMultiplier = cards.Count;
        }

        public override void Execute(IGameController gc)
        {
            base.Execute(gc);
            gc.DiscardCards(cards);
        }

        public override string GetDescription()
        {
            base.GetDescription();
            return "Discarding";
        }
    }
}
