/*
 * Turn helper for the game AI: SetupBeginTurn stores the controller, its state, the current player
 * as me and the next player as opponent, and creates a new CardScoreRepository each turn. The move
 * helpers build GameMove objects from me.PlayerId, so they need SetupBeginTurn to have run first.
 * Subclasses override BeginTurn to yield their moves one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CthulhuRealmsCore
{
    /// <summary>
    /// Base AI class. Contains utility functions and basic behaviours
    /// </summary>
    public class AI
    {
        public IGamePlayer me;
        public IGamePlayer opponent;
        public IGameController controller;
        public IGameState state;
        public CardScoreRepository CardScoreRepository;

        public AI()
        {

        }

        public void SetupBeginTurn(IGameController controller)
        {
            this.controller = controller;
            state = controller.State;
            me = controller.State.CurrentPlayer;
            opponent = controller.State.NextPlayer;
            CardScoreRepository = new CardScoreRepository();  
        }

        /// <summary>
        /// BeginTurn is an iterator, so SetupBeginTurn runs only when the caller first advances it;
        /// this base version yields a single null and stops.
        /// </summary>
        public virtual IEnumerator<GameMove> BeginTurn(IGameController controller)
        {
            SetupBeginTurn(controller);
            yield return null;
        }

        public GameMove PlayAll()
        {
            // An empty hand returns null instead of a move, so callers must check for it.
            if(me.Hand.Count==0)
            {
                return null;
            }
            return new PlayAllMove(me.PlayerId, me.Hand.Count);
        }

        public GameMove PlayCard(IGameCard card)
        {
            return new PlayCardMove(me.PlayerId, card);
        }

        public GameMove EndTurn()
        {
            return new EndTurnMove(me.PlayerId, false);
        }

        public GameMove AcquireCard(IGameCard gc)
        {
            return new AcquireCardMove(me.PlayerId, gc);
        }

        public GameMove ActivateAbility(Ability ab, IGameCard target = null)
        {
            // The move takes a map from each ability to its targets; with no target the list stays
            // empty rather than null.
            Dictionary<Ability, IList<IGameCard>> abilities = new Dictionary<Ability, IList<IGameCard>>();
            abilities[ab]=new List<IGameCard>();
            if (target != null)
            {
                abilities[ab].Add(target);
            }
            
            return new ActivateAbilityMove(me.PlayerId, abilities);
        }

        public GameMove AttackCard(IGameCard gc)
        {
            return new AttackCardMove(me.PlayerId, gc, controller);
        }

        public GameMove AttackPlayer()
        {
            // Uses the same move type as AttackCard, with a null card as the target.
            return new AttackCardMove(me.PlayerId, null, controller);
        }

        public GameMove DiscardCards(List<IGameCard> l)
        {
            return new DiscardCardMove(me.PlayerId, l);
        }

        //all cards we can buy
        public List<IGameCard> AcquirableCards
        {
            get
            {
                List<IGameCard> cards = state.Available.Where(x => controller.CanAcquireCard(x)).ToList();

                //court card is always last
                IGameCard courtCard = state.Initiates.Last();
                // The last entry of state.Initiates is offered after the available cards; Last
                // throws if Initiates is empty.
                if (controller.CanAcquireCard(courtCard))
                {
                    cards.Add(courtCard);
                }

                return cards;
            }
        }

        public IEnumerable<Ability> AllAbilities
        {
            get
            {
                // Abilities of played cards come first, then those of my locations; the query is
                // lazy, so it reflects the state at the time it is enumerated.
                return state.Played.SelectMany(x => x.AvailableAbilities).Concat(
                    me.Locations.SelectMany(x => x.AvailableAbilities)
                    );
            }
        }
    }
}
