/*
 * Base type for card abilities read from XML card data. It holds the Abjure flag and a list of
 * prerequisites, and subclasses override Activate, the descriptions and GetInstance. Clone calls
 * GetInstance to build the right subtype and copies the shared fields, and each subclass then
 * copies its own fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
namespace CthulhuRealmsCore
{
	[Serializable]
	public class Ability
	{
		public Ability() { }

		[XmlIgnore]
		public virtual bool Auto { get { return false; } }

		public int AbilityId { get; set; }

		[XmlAttribute("Abjure")]
		public bool Abjure { get; set; }

		[XmlIgnore]
		public bool Activated { get; set; }

		[XmlIgnore]
		public bool Available { get; set; }

		[XmlArray]
		[XmlArrayItem(typeof(CardTypePrerequisite), ElementName = "CardTypePrerequisite")]
		[XmlArrayItem(typeof(CardColorPrerequisite), ElementName = "CardColorPrerequisite")]
		[XmlArrayItem(typeof(AbjuredPrerequisite), ElementName = "AbjuredPrerequisite")]
		[XmlArrayItem(typeof(DiscardedPrerequisite), ElementName = "DiscardedPrerequisite")]
		public List<Prerequisite> Prerequisites { get; set; }

		[XmlIgnore]
		public IGameCard Card { get; set; }

		/// <summary>
		/// Marks the ability as used, then, if Abjure is set, asks the rules to abjure the card
		/// this ability belongs to, so Card must be set before activation.
		/// </summary>
		public virtual void Activate(IGameRules rules, IList<IGameCard> cards)
		{
			Activated = true;

			if (Abjure)
				rules.AbjureCard(new List<IGameCard> { Card });
		}

		public bool PrerequisitesMet(IGameState state, IGameCard card)
		{
			// All returns true for an empty list, so an ability with no prerequisites is always
			// met; a null list throws here.
			return Prerequisites.All( prerequisite => prerequisite.Met(state, card));
		}

		public virtual string GetDescription() {return string.Empty;}
		public virtual string GetShortDescription() { return GetDescription(); }

		public virtual Ability Clone() {
			var a = GetInstance();
			a.Abjure = Abjure;
			a.Prerequisites = Prerequisites.Select(p => p.Clone() as Prerequisite).ToList();

			return a;
		}
		protected virtual Ability GetInstance() { return new Ability(); }

		/// <summary>
		/// Builds a key from the runtime type, the Abjure flag and each prerequisite's type and
		/// description, so two abilities with equal settings give the same string.
		/// </summary>
		public string GetHash()
		{
            var str = new StringBuilder();
            foreach (var p in Prerequisites)
                str.Append(p.GetType()).Append(p.GetDescription());
			return GetType() + (Abjure ? "Abjure" : "!Abjure") + str;
        }

    }
}
