/*
 * Lets the player pick a card with conjuring cost 6 or less from their hand, their discard pile or
 * the shared available cards, and abjures the picked cards when activated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace CthulhuRealmsCore
{
	[Serializable]
	[XmlRoot("AbjureCardAbility")]
	public class AbjureCardAbility : SelectCardAbility
	{
		public AbjureCardAbility() { }

		public override IEnumerable<IGameCard> GetTargetableCards()
		{
            // only cards with conjuring cost 6 or less
            var targetable = new List<IGameCard>();
            // Candidates are gathered in the order hand, discard, available, each filtered by the
            // same cost limit of 6 that GetDescription states.
            targetable.AddRange(Card.Player.Hand.Where( c => c.Card.ConjuringCost <= 6));
            targetable.AddRange(Card.Player.Discard.Where(c => c.Card.ConjuringCost <= 6));
            targetable.AddRange(Card.Player.State.Available.Where(c => c.Card.ConjuringCost <= 6));
            return targetable;
		}

		public override void Activate(IGameRules rules, IList<IGameCard> cards)
		{
			// The chosen cards are abjured first; base.Activate then marks the ability activated
			// and, if Abjure is set, also abjures this ability's own card.
			rules.AbjureCard(cards);
			base.Activate(rules, cards);
		}

		public override string GetDescription()
		{
            return "Abjure a card from your Hand, your Discard Pile, or the Available cards with cost 6 or less.";
		}
		public override string GetShortDescription()
		{
			return "Abjure a card";
		}
        
		public override Ability Clone()
		{
			AbjureCardAbility a = (AbjureCardAbility)base.Clone();

			return a;
		}
		protected override Ability GetInstance() { return new AbjureCardAbility(); }
	}
}
