/*
 * Plays every card in the sender's hand. The timer weight comes from the card count given at
 * construction, but Execute plays whatever the hand holds when it runs.
 */
using System.Linq;
using UnityEngine;

namespace CthulhuRealmsCore
{
    public class PlayAllMove : GameMove
    {
        public PlayAllMove()
        {
        }

        public PlayAllMove(int senderId, int cardsNumber)
            : base(senderId)
        {
            timerMultiplier = cardsNumber;
        }

        public override void Execute(IGameController gc)
        {
            base.Execute(gc);
            Debug.Log("PlayAllMove n=" + Sender.Hand.Count);
            // ToList passes a snapshot, so changes the controller makes to the hand do not alter
            // the list being played.
            gc.PlayAll(Sender.Hand.ToList());
        }

        public override string GetDescription()
        {
            base.GetDescription();
            return "Play All";
        }
    }
}
