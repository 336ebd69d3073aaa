/*
 * Ability that runs the base activation and then hands Power and its own card to rules.GainSanity,
 * so the rules decide how the sanity is applied. It fires automatically unless Abjure is set;
 * Clone casts the base copy to this type and copies Power onto it, and GetInstance returns a new
 * instance of this class.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    [Serializable]
    [XmlRoot("GainSanityAbility")]
    public class GainSanityAbility : Ability
    {
        [XmlAttribute("Power")]
        public Int32 Power { get; set; }

        [XmlIgnore]
        public override bool Auto => !Abjure;

        public GainSanityAbility() { }

        public override void Activate(IGameRules rules, IList<IGameCard> cards)
        {
            base.Activate(rules, cards);

            rules.GainSanity(Power, Card);
        }

        public override String GetDescription()
        {
            return $"Add {Power} to your Sanity level";
        }

        public override String GetShortDescription()
        {
            return $"Gain {Power} Sanity";
        }

        public override Ability Clone()
        {
            GainSanityAbility a = (GainSanityAbility)base.Clone();
            a.Power = Power;
            return a;
        }

        protected override Ability GetInstance()
        {
            return new GainSanityAbility();
        }
    }
}
