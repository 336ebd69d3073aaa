/*
 * Carries one integer seed from a sender; it writes the seed into a shared key-value hash after
 * the base move's fields and reads it back the same way.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CthulhuRealmsCore
{
    public class SeedMove : GameMove
    {
        public int seed;

        public SeedMove() { }

        /// <summary>
        /// Leaves seed at its default of 0.
        /// </summary>
        public SeedMove(int senderId) : base(senderId, null) { }

        public SeedMove(int senderId, int seed) : base(senderId, null)
        {
            this.seed = seed;
        }

        public override void SaveToHash(IDictionary<object, object> hash)
        {
            base.SaveToHash(hash);
            hash["seed"] = seed;
        }
        public override void LoadFromHash(IGameController gc, IDictionary<object, object> hash)
        {
            base.LoadFromHash(gc, hash);
            // Unboxing needs the stored value to be exactly an int, as SaveToHash writes it.
            seed = (int)hash["seed"];
        }
        public override string GetDescription()
        {
            return string.Empty;
        }
    }
}
