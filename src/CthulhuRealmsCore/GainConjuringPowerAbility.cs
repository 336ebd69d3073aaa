/*
 * Ability that applies its Power to the current player's conjuring power through SetPlayerVar,
 * naming its own card as the source, and only then runs the base activation. It fires
 * automatically unless Abjure is set. Clone casts the base copy to this type and copies Power,
 * which is declared only here.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    [Serializable]
    [XmlRoot("GainConjuringPowerAbility")]
    public class GainConjuringPowerAbility : Ability
    {
        [XmlAttribute("Power")]
        public Int32 Power { get; set; }

        [XmlIgnore]
        public override Boolean Auto => !Abjure;

        public GainConjuringPowerAbility() { }

        public override void Activate(IGameRules rules, IList<IGameCard> cards)
        {
            rules.State.CurrentPlayer.SetPlayerVar(PlayerVariable.ConjuringPower, Power, Card);
            base.Activate(rules, cards);
        }

        public override String GetDescription()
        {
            return $"Gain {Power} Conjuring Power";
        }

        public override Ability Clone()
        {
            GainConjuringPowerAbility a = (GainConjuringPowerAbility)base.Clone();
            a.Power = Power;
            return a;
        }

        protected override Ability GetInstance()
        {
            return new GainConjuringPowerAbility();
        }
    }
}
