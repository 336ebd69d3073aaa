/*
 * Targets the next player's locations and passes the chosen ones to the rules' DestroyLocation
 * when activated. It has no short text of its own, so the base returns the long one.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace CthulhuRealmsCore
{
	[Serializable]
	[XmlRoot("DestroyLocationAbility")]
	public class DestroyLocationAbility : SelectCardAbility
	{
		public DestroyLocationAbility() { }

		public override IEnumerable<IGameCard> GetTargetableCards()
		{
			var targetable = new List<IGameCard>();
			// The locations are copied into a new list, so callers get their own list rather than
			// the opponent's collection.
			targetable.AddRange(Card.Player.State.NextPlayer.Locations);
			return targetable;
		}

		public override void Activate(IGameRules rules, IList<IGameCard> cards)
		{
			rules.DestroyLocation(cards);
			base.Activate(rules, cards);
		}

		public override string GetDescription()
		{
			return "Destroy target location";
		}

		public override Ability Clone()
		{
			var a = (DestroyLocationAbility)base.Clone();

			return a;
		}
		protected override Ability GetInstance() { return new DestroyLocationAbility(); }
	}
}
