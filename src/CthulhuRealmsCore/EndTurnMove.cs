/*
 * Ends the turn through ForceEndTurn when forced and through EndTurn otherwise. The flag
 * round-trips through the hash, so a move rebuilt by GameMove.FromHash takes the same path.
 */
using System.Collections.Generic;

namespace CthulhuRealmsCore
{
    public class EndTurnMove : GameMove
    {
        /// <summary>
        /// Defaults to false. A move made with the parameterless constructor gets its value only
        /// from LoadFromHash.
        /// </summary>
        public bool forced = false;

        public EndTurnMove()
        {
        }

        public EndTurnMove(int senderId, bool forced = false)
            : base(senderId)
        {
            this.forced = forced;
        }

        public override void Execute(IGameController gc)
        {
            base.Execute(gc);
            if (forced)
                gc.ForceEndTurn();
            else
                gc.EndTurn();
        }

        public override string GetDescription()
        {
            base.GetDescription();
            return "End Turn";
        }

        public override void SaveToHash(IDictionary<object, object> hash)
        {
            base.SaveToHash(hash);
            hash["forced"] = forced;
        }

        public override void LoadFromHash(IGameController gc, IDictionary<object, object> hash)
        {
            base.LoadFromHash(gc, hash);
            // Convert.ToBoolean accepts a stored bool as well as convertible values such as the
            // string "True".
            forced = System.Convert.ToBoolean(hash["forced"]);
        }
    }
}
