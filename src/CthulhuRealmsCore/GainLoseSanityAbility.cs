/*
 * Ability whose Power sign picks its effect: a negative Power becomes that many attack points for
 * the current player, while zero or positive goes to Sanity, each through SetPlayerVar after the
 * base activation. For example Power -3 sets Attack with 3 and is described as "Get 3 attack
 * points", short form "-3 Sanity". It fires automatically unless Abjure is set, and Clone copies
 * Power onto the base copy.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    [Serializable]
    [XmlRoot("GainLoseSanityAbility")]
    public class GainLoseSanityAbility : Ability
    {
        [XmlAttribute("Power")]
        public Int32 Power { get; set; }

        [XmlIgnore]
        public override bool Auto => !Abjure;

        public GainLoseSanityAbility() { }

        public override void Activate(IGameRules rules, IList<IGameCard> cards)
        {
            base.Activate(rules, cards);

            if (Power < 0)
            {
                rules.State.CurrentPlayer.SetPlayerVar(PlayerVariable.Attack, Math.Abs(Power), Card);
            }
            else
            {
                rules.State.CurrentPlayer.SetPlayerVar(PlayerVariable.Sanity, Power, Card);
            }
        }

        public override String GetDescription()
        {
            return Power < 0 ? $"Get {Math.Abs(Power)} attack points" : $"Add {Power} to your Sanity level";
        }

        public override String GetShortDescription()
        {
            return Power > 0 ? $"Gain {Power} Sanity" : $"{Power} Sanity";
        }

        public override Ability Clone()
        {
            GainLoseSanityAbility a = (GainLoseSanityAbility)base.Clone();
            a.Power = Power;
            return a;
        }

        protected override Ability GetInstance()
        {
            return new GainLoseSanityAbility();
        }
    }
}
