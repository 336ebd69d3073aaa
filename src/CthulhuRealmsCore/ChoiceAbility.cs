/*
 * Offers several sub-abilities, of which the player takes one. The XML list names each allowed
 * subtype, and ChosenAbility reports the first choice whose Activated flag is set. Both
 * descriptions join the choices' texts with OR between them, and Clone deep-copies the choices so
 * the copy keeps no link to the original's sub-abilities.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Schema;

namespace CthulhuRealmsCore
{
	[Serializable]
	[XmlRoot("ChoiceAbility")]
	public class ChoiceAbility : Ability
	{
		public ChoiceAbility() { }

		[XmlArray]
		[XmlArrayItem(typeof(AbjureCardAbility), ElementName = "AbjureCardAbility")]
		[XmlArrayItem(typeof(AcquireAbjuredCardAbility), ElementName = "AcquireAbjuredCardAbility")]
		[XmlArrayItem(typeof(DestroyLocationAbility), ElementName = "DestroyLocationAbility")]
		[XmlArrayItem(typeof(DrawCardAbility), ElementName = "DrawCardAbility")]
		[XmlArrayItem(typeof(DiscardCardAbility), ElementName = "DiscardCardAbility")]
		[XmlArrayItem(typeof(DrawDiscardCardAbility), ElementName = "DrawDiscardCardAbility")]
		[XmlArrayItem(typeof(GainConjuringPowerAbility), ElementName = "GainConjuringPowerAbility")]
		[XmlArrayItem(typeof(GainSanityAbility), ElementName = "GainSanityAbility")]
		[XmlArrayItem(typeof(GainCombatAbility), ElementName = "GainCombatAbility")]
		public List<Ability> Choices { get; set; }

		public Ability ChosenAbility
		{
			get 
			{
				// Returns null until one of the choices has been activated.
				return Choices.FirstOrDefault(a => a.Activated);
			}
		}

		public override string GetDescription()
		{
			var b = new StringBuilder();

			for (int i = 0; i < Choices.Count; i++)
			{
				var c = Choices[i];
				b.AppendLine(c.GetDescription());
				// OR goes only between entries, so two choices give the lines A, OR, B with no
				// trailing OR.
				if (i != Choices.Count - 1)
					b.AppendLine("OR");
			} 
			return b.ToString();
		}
		public override string GetShortDescription()
		{
			var b = new StringBuilder();

			for (int i = 0; i < Choices.Count; i++)
			{
				var c = Choices[i];
				b.Append(c.GetShortDescription());
				if (i != Choices.Count - 1)
				{
					// Short texts are appended without a newline, so one is added before OR to
					// keep it on its own line.
					b.AppendLine();
					b.AppendLine("OR");
				}
			}
			return b.ToString();
		}

		public override Ability Clone()
		{
			var a = (ChoiceAbility)base.Clone();
			a.Choices = Choices.Select(c => c.Clone()).ToList();
			return a;
		}
		protected override Ability GetInstance() { return new ChoiceAbility(); }
	}
}
