/*
 * A runtime copy of a card definition with its own cloned abilities, so activation state is never
 * shared between copies. It also tracks where the card lies and who owns it. Abilities are reset
 * whenever the card moves away from Played or Locations.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CthulhuRealmsCore
{
	[Serializable]
	public class GameCard : IGameCard, IComparer<IGameCard>
    {
		private CardLocation location;

		/// <summary>
		/// Clones each ability of the definition. Each clone, and each option inside a
		/// ChoiceAbility, is pointed back at this instance.
		/// </summary>
		public GameCard(CardDef card)
        {
			Card = card;
            Location = CardLocation.GeneralDeck;
            Abilities = card.Abilities.Select(a => a.Clone()).ToList();
            foreach (Ability ability in Abilities)
            {
                if (ability is ChoiceAbility)
                {
                    foreach (Ability choice in (ability as ChoiceAbility).Choices)
                    {
                        choice.Card = this;
                    }
                }


                ability.Card = this;
            }
        }

        /// <summary>
        /// Builds a placeholder card named None and leaves Abilities unset.
        /// </summary>
        public GameCard()
        {
            Card = new CardDef {Name = "None"};
        }

        public List<Ability> Abilities { get; set; }

        /// <summary>
        /// Searches top-level abilities and the options of choice abilities. The first matching id
        /// wins, and the method returns null when nothing matches.
        /// </summary>
        public Ability GetAbility(int abilityId)
        {
            foreach (Ability ability in Abilities)
            {
                if (ability is ChoiceAbility)
                {
                    foreach (Ability choice in (ability as ChoiceAbility).Choices
                        .Where(choice => choice.AbilityId == abilityId))
                    {
                        return choice;
                    }
                }

                if (ability.AbilityId == abilityId)
                {
                    return ability;
                }
            }

            return null;
        }

        /// <summary>
        /// Flattens the abilities. A ChoiceAbility is replaced by its options and is not listed
        /// itself.
        /// </summary>
        public List<Ability> AllAbilities
        {
            get
            {
                List<Ability> abilities = new List<Ability>();

                foreach (Ability ability in Abilities)
                {
                    if (ability is ChoiceAbility)
                    {
                        abilities.AddRange((ability as ChoiceAbility).Choices);
                        continue;
                    }
                    
                    abilities.Add(ability);
                }

                return abilities;
            }
        }

        /// <summary>
        /// Abilities are offered only while the card is in Played or Locations. Only top-level
        /// abilities that are available and not yet activated are included.
        /// </summary>
        public List<Ability> AvailableAbilities
        {
            get
            {
                return Location != CardLocation.Played && Location != CardLocation.Locations
                    ? new List<Ability>()
                    : Abilities.Where(a => a.Available && !a.Activated).ToList();
            }
        }

	    public int CardId { get; set; }

	    public CardDef Card { get; set; }

        public object ViewObject { get; set; }

		public CardLocation Location
        {
			get { return location; }
			set 
            {
                // The check uses the old location. Any assignment made while in Played or
                // Locations resets abilities, even one that sets the same value again.
                if (location == CardLocation.Played || location == CardLocation.Locations)
                {
                    ResetAbilities();
                }

				location = value; 
			}
		}

		public void ResetAbilities()
		{
			foreach (Ability ability in Abilities)
			{
				if (ability is ChoiceAbility)
				{
					foreach (Ability choice in (ability as ChoiceAbility).Choices)
					{
						choice.Activated = false;
						choice.Available = false;
					}
				}
				ability.Activated = false;
				ability.Available = false;
			}
		}

	    public IGamePlayer Player { get; set; }



        /// <summary>
        /// Orders cards by Color, then by conjuring cost when the colors are equal.
        /// </summary>
        public int Compare(IGameCard x, IGameCard y)
		{
			var v = x.Card.Color.CompareTo(y.Card.Color);
			return  v != 0 ? v : x.Card.ConjuringCost.CompareTo(y.Card.ConjuringCost);
		}

        public override string ToString()
        {
            return string.Format("{0} : {1}", Card.Name, CardId);
        }
    }
}
