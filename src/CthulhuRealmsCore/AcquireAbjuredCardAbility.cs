/*
 * Lets the player choose among the cards in the game state's Abjured list and hands the choice to
 * the rules' AcquireAbjured when activated.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace CthulhuRealmsCore
{
	[Serializable]
	[XmlRoot("AcquireAbjuredCardAbility")]
	public class AcquireAbjuredCardAbility : SelectCardAbility
	{
		public AcquireAbjuredCardAbility() { }

		public override IEnumerable<IGameCard> GetTargetableCards()
		{
			return Card.Player.State.Abjured;
		}

		public override void Activate(IGameRules rules, IList<IGameCard> cards)
		{
			// The rules act on the chosen cards before the base marks the ability activated and
			// applies its own Abjure flag.
			rules.AcquireAbjured(cards);
			base.Activate(rules, cards);
		}

		public override string GetDescription()
		{
			return "Choose a card in the box that was Abjured this turn, and place it on top of your deck.";
		}
		public override string GetShortDescription()
		{
			return "Acquire an abjured card";
		}

		public override Ability Clone()
		{
			AcquireAbjuredCardAbility a = (AcquireAbjuredCardAbility)base.Clone();

			return a;
		}
		protected override Ability GetInstance() { return new AcquireAbjuredCardAbility(); }
	}
}
