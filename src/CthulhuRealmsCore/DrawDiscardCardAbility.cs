/*
 * Asks the rules to draw Draw cards, then sets the current player's own discard counter to Discard
 * and sets that player's Discarded flag, so the same player draws and then discards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

namespace CthulhuRealmsCore
{
	[Serializable]
	[XmlRoot("DrawDiscardCardAbility")]
	public class DrawDiscardCardAbility : Ability
	{
		public DrawDiscardCardAbility() { }

		[XmlAttribute("Draw")]
		public int Draw { get; set; }

		[XmlAttribute("Discard")]
		public int Discard { get; set; }

		public override void Activate(IGameRules rules, IList<IGameCard> cards)
		{
			// Unlike DrawCardAbility, this makes the draw call even when Draw is 0.
			rules.DrawCard(Draw);
			rules.State.CurrentPlayer.SetPlayerVar(PlayerVariable.DiscardCounter, Discard, Card);
			rules.State.CurrentPlayer.Discarded = true;
			base.Activate(rules, cards);
		}

		public override string GetDescription()
		{
			var b = new StringBuilder();
			if (Draw == 1)
				b.Append("Draw a card");
			if (Draw > 1)
				b.AppendFormat("Draw {0} cards", Draw);
			// The word then is always added, so Draw 2 with Discard 1 gives "Draw 2 cards then
			// discard a card", and a zero count leaves its side empty.
			b.Append(" then ");
			if(Discard == 1)
				b.Append("discard a card");
			if (Discard > 1)
				b.AppendFormat("discard {0} cards", Discard);
			return b.ToString();
		}

		public override Ability Clone()
		{
			var a = (DrawDiscardCardAbility)base.Clone();
			a.Draw = Draw;
			a.Discard = Discard;
			return a;
		}
		protected override Ability GetInstance() { return new DrawDiscardCardAbility(); }

	}
}
