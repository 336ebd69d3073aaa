/*
 * Base of every move. It holds the sender id and the controller, derives a timer delta, and saves
 * itself to a hash under "type" (its class name) and "senderid". FromHash creates the named class
 * in this namespace through its parameterless constructor, lets it load its fields, and then
 * attaches the controller. Execute attaches a controller if none is set and calls Init, so
 * subclasses can resolve ids before acting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CthulhuRealmsCore
{
    public class GameMove
    {
        private int senderId;
        protected IGameController controller;
        private const double TIMER_BASE = 3;
        protected double timerMultiplier = 0;

        public double TimerDelta
        {
            // Three per unit of weight, for example a multiplier of 2 gives 6. Moves that never
            // set the multiplier give 0.
            get { return timerMultiplier * TIMER_BASE; }
        }

        public GameMove()
        {
        }

        public GameMove(int senderid, IGameController controller = null)
        {
            this.senderId = senderid;
            this.controller = controller;
        }

        public int Player1Sanity
        {
            // Player 1 is the first entry of State.Players and player 2 is the last.
            get { return controller.State.Players.First().Sanity; }
        }

        public int Player2Sanity
        {
            get { return controller.State.Players.Last().Sanity; }
        }

        public int SenderId
        {
            get { return senderId; }
        }

        public IGamePlayer Sender
        {
            // Single throws unless exactly one player has the sender's id.
            get { return controller.State.Players.Single(p => p.PlayerId == senderId); }
        }

        public virtual void Init()
        {
        }

        public virtual void Execute(IGameController gc)
        {
            if (controller == null)
                this.controller = gc;
            Init();
        }

        public virtual string GetDescription()
        {
            // Calls Init so that overrides, which call this first, can read resolved references.
            Init();
            return GetType().Name;
        }

        public virtual void SaveToHash(IDictionary<object, object> hash)
        {
            hash["type"] = GetType().Name;
            hash["senderid"] = senderId;
        }

        public virtual void LoadFromHash(IGameController gc, IDictionary<object, object> hash)
        {
            senderId = System.Convert.ToInt32(hash["senderid"]);
        }

        public static GameMove FromHash(IGameController controller, IDictionary<object, object> hash)
        {
            string typeName = "CthulhuRealmsCore." + hash["type"];
            var move = Activator.CreateInstance(Type.GetType(typeName)) as GameMove;
            // The as cast yields null for a type that is not a GameMove, and that null is returned
            // as it is.
            if (move == null)
                return move;
            move.LoadFromHash(controller, hash);
            // The controller is attached only after LoadFromHash, so overrides of LoadFromHash
            // must use their gc argument.
            move.controller = controller;
            return move;
        }
    }
}
