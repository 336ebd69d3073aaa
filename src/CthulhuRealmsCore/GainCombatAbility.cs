/*
 * Gives attack points to the current player: activation sets the Attack player variable to the
 * absolute value of Power, passing this ability's card along.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Collections.Generic;

namespace CthulhuRealmsCore
{
	[Serializable]
	[XmlRoot("GainCombatAbility")]
	public class GainCombatAbility : Ability
	{
		public GainCombatAbility() { }

		[XmlAttribute("Power")]
		public int Power { get; set; }

		[XmlIgnore]
		public override bool Auto { get { return !Abjure; } }

		public override void Activate(IGameRules rules, IList<IGameCard> cards)
		{
			// Unlike the other abilities, the base step, including any abjuring of the card, runs
			// before the attack value is set.
			base.Activate(rules, cards);
			rules.State.CurrentPlayer.SetPlayerVar(PlayerVariable.Attack, Math.Abs(Power), Card);
		}

		public override string GetDescription()
		{
			// Math.Abs makes a Power of -3 read as 3 attack points.
			return string.Format("Get {0} attack points", Math.Abs(Power));
		}
		public override string GetShortDescription()
		{
			return string.Format("{0} Sanity", Power);
		}

		public override Ability Clone()
		{
			var a = (GainCombatAbility)base.Clone();
			a.Power = Power;
			return a;
		}
		protected override Ability GetInstance() { return new GainCombatAbility(); }
	}
}
