/*
 * Plays the move's single card. It is constructed without a controller, which Execute attaches
 * before resolving the card. Each play counts once toward the timer.
 */
namespace CthulhuRealmsCore
{
    public class PlayCardMove : CardListMove
    {
        public PlayCardMove()
        {
        }

        public PlayCardMove(int senderId, IGameCard card)
            : base(senderId, card, null)
        {
            timerMultiplier = 1;
        }

        public override void Execute(IGameController gc)
        {
            base.Execute(gc);
            gc.PlayCard(SingleCard);
        }

        public override string GetDescription()
        {
            base.GetDescription();
            return "Play " + SingleCard.Card.Name;
        }
    }
}
