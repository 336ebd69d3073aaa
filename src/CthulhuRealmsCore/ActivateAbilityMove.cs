/*
 * A move that activates, or abjures, one ability against a list of target cards. It is built from
 * a map of abilities to targets, but only the first entry is kept, while the timer weight counts
 * every entry. It is serialized as the ability's id, and Init turns that id back into the ability
 * through the controller's state.
 */
using System.Collections.Generic;
using System.Linq;

namespace CthulhuRealmsCore
{
    public class ActivateAbilityMove : CardListMove
    {
        public Ability ability;
        /// <summary>
        /// -1 means the move was not loaded from a hash, so Init keeps the ability set by the
        /// constructor.
        /// </summary>
        private int abilityId = -1;

        public ActivateAbilityMove()
        {
        }

        public ActivateAbilityMove(int senderId, Dictionary<Ability, IList<IGameCard>> abilities)
            : base(senderId)
        {
            timerMultiplier = abilities.Count;
            // First throws on an empty map, and which entry comes first follows the dictionary's
            // enumeration order.
            ability = abilities.First().Key;
            cards = abilities[ability].ToList();
        }

        public override void Init()
        {
            base.Init();
            if (abilityId != -1)
                ability = controller.State.Abilities[abilityId];
        }

        public override void Execute(IGameController gc)
        {
            base.Execute(gc);
            // The controller takes a map, so the single kept ability and its targets are wrapped
            // back into a one-entry dictionary.
            var abilities = new Dictionary<Ability, IList<IGameCard>>();
            abilities[ability] = cards;
            gc.ActivateAbility(abilities);
        }

        public override string GetDescription()
        {
            // Runs Init through the base class so the ability and cards are resolved before they
            // are read.
            base.GetDescription();
            string action = ability.Abjure ? "Abjure" : "Activate";
            // With exactly one target, the target card's name is added on a second line.
            if (cards.Count == 1)
            {
                IGameCard targetCard = cards[0];
                return $"{action} {ability.Card.Card.Name}: {ability.GetShortDescription()}\n Target {targetCard.Card.Name}";
            }

            return $"{action} {ability.Card.Card.Name}: {ability.GetShortDescription()}";
        }

        public override void SaveToHash(IDictionary<object, object> hash)
        {
            base.SaveToHash(hash);
            hash["abilityid"] = ability.AbilityId;
        }

        public override void LoadFromHash(IGameController gc, IDictionary<object, object> hash)
        {
            base.LoadFromHash(gc, hash);
            abilityId = System.Convert.ToInt32(hash["abilityid"]);
        }
    }
}
