/*
 * Makes the opponent discard cards. Activation sets the next player's discard counter to Discard,
 * passing this ability's card along, and sets the current player's Discarded flag.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

namespace CthulhuRealmsCore
{
	[Serializable]
	[XmlRoot("DiscardCardAbility")]
	public class DiscardCardAbility : Ability
	{
		public DiscardCardAbility() { }

		[XmlAttribute("Discard")]
		public int Discard { get; set; }

		[XmlIgnore]
		public override bool Auto { get { return !Abjure; } }

		public override void Activate(IGameRules rules, IList<IGameCard> cards)
		{
			rules.State.NextPlayer.SetPlayerVar(PlayerVariable.DiscardCounter, Discard, Card);
			rules.State.CurrentPlayer.Discarded = true;
			base.Activate(rules, cards);
		}

		public override string GetDescription()
		{
			// A count of 1 gives the singular text; any other count, including 0, uses the plural
			// form.
			return Discard == 1 ? "Opponent discards a card" : string.Format("Opponent discards {0} cards", Discard);
		}

		public override Ability Clone()
		{
			var a = (DiscardCardAbility)base.Clone();
			a.Discard = Discard;
			return a;
		}
		protected override Ability GetInstance() { return new DiscardCardAbility(); }
	}
}
