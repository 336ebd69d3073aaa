/*
 * Asks the rules to draw Draw cards when activated and describes itself by that count.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;

namespace CthulhuRealmsCore
{
	[Serializable]
	[XmlRoot("DrawCardAbility")]
	public class DrawCardAbility : Ability
	{
		public DrawCardAbility() { }

		[XmlAttribute("Draw")]
		public int Draw { get; set; }

		public override void Activate(IGameRules rules, IList<IGameCard> cards)
		{
			// A count of zero or less skips the draw call, but the ability is still marked
			// activated.
			if (Draw > 0)
				rules.DrawCard(Draw);
			base.Activate(rules, cards);
		}

		public override string GetDescription()
		{
			return Draw == 1 ? "Draw a card" : string.Format("Draw {0} cards", Draw);
		}

		public override Ability Clone()
		{
			var a = (DrawCardAbility)base.Clone();
			a.Draw = Draw;
			return a;
		}
		protected override Ability GetInstance() { return new DrawCardAbility(); }

	}
}
