/*
 * Pairs a moved card with its destination slot, where -1 means no particular slot.
 */
namespace CthulhuRealmsCore
{
    public class MoveCardInfo
    {
        public MoveCardInfo(IGameCard card, int destPos)
        {
            Card = card;
            DestinationPosition = destPos;
        }

        public IGameCard Card { get; set; }
        public int DestinationPosition { get; set; }
    }
}
