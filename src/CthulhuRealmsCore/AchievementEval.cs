/*
 * Evaluates one node of an achievement condition tree against the game state and an optional event
 * payload, returning a float. A node may first gate on its if-evals. It then reads one named
 * property, such as player sanity, a card trait, a counter or the payload itself. Finally it
 * either compares that value with one configured operand, giving 1 or 0, or returns it as a
 * number. Aggregate properties sum nested evals over a set of cards, so a tree can count or total
 * the cards that meet conditions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    public class AchievementEval
    {
        [XmlAttribute("if")]
        public string IfType;
        [XmlElement(ElementName = "ifeval")]
        public List<AchievementEval> ifevals;

        [XmlAttribute("property")]
        public string Property;
        [XmlAttribute("arg")]
        public string Arg;

        [XmlAttribute("equals")]
        public string PropertyEquals;

        [XmlAttribute("notequals")]
        public string PropertyNotEquals;

        [XmlAttribute("lessthan")]
        public string PropertyLessThan;
        [XmlAttribute("greaterthan")]
        public string PropertyGreaterThan;

        [XmlElement(ElementName = "eval")]
        public List<AchievementEval> evals;

        /// <summary>
        /// Only the first non-null operand among equals, notequals, lessthan and greaterthan is
        /// applied. With none set, the raw value is converted to float. For example, PlayerSanity
        /// 12 with no operand returns 12.
        /// </summary>
        public float Evaluate(IGameRules rules, object o)
        {
            object value = get_value(rules, o);
            if (PropertyEquals != null)
            {
                // Compares string forms, so an enum value such as a CardType or Color is matched
                // by its name.
                return value.ToString() == PropertyEquals ? 1 : 0;
            }
            if (PropertyNotEquals != null)
            {
                return value.ToString() != PropertyNotEquals ? 1 : 0;
            }
            if (PropertyLessThan != null)
            {
                var convert = Convert.ToSingle(value);
                // The operand is first looked up as a counter name, and only otherwise parsed as
                // an invariant-culture number. For example, value 3 with lessthan "5" and no
                // counter named "5" returns 1.
                if (rules.State.AchievementCounters.ContainsKey(PropertyLessThan))
                {
                    return ((convert < rules.State.AchievementCounters[PropertyLessThan]) ? 1 : 0);
                }
                return (convert < Convert.ToSingle(PropertyLessThan, System.Globalization.CultureInfo.InvariantCulture)) ? 1 : 0;
            }
            if (PropertyGreaterThan != null)
            {
                var convert = Convert.ToSingle(value);
                if (rules.State.AchievementCounters.ContainsKey(PropertyGreaterThan))
                {
                    return ((convert > rules.State.AchievementCounters[PropertyGreaterThan]) ? 1 : 0);
                }
                return (convert > Convert.ToSingle(PropertyGreaterThan, System.Globalization.CultureInfo.InvariantCulture)) ? 1 : 0;
            }
            return Convert.ToSingle(value);
        }

        /// <summary>
        /// "and" returns 0 as soon as one if-eval is below 0.5. "or" reads the property only if
        /// some if-eval is at least 0.5. Any other IfType, including none, reads the property
        /// directly. A gated 0 still goes through the operand comparison in Evaluate.
        /// </summary>
        private object get_value(IGameRules rules, object o)
        {
            if (IfType == "and" && ifevals.Any(e => e.Evaluate(rules, o) < 0.5f))
            {
                return 0f;
            }
            if (IfType == "or")
                return ifevals.Any(e => e.Evaluate(rules, o) >= 0.5f) ? get_property(rules, o) : 0f;
            return get_property(rules, o);
        }



        /// <summary>
        /// Dispatches on the exact, case-sensitive property name and throws for an unknown name.
        /// Card properties take their card from the payload o.
        /// </summary>
        private object get_property(IGameRules rules, object o)
        {
            if (Property == "PlayerSanity")
            {
                return rules.State.CurrentPlayer.Sanity;
            }
            if (Property == "MyCards")
            {
                // Current player's hand, locations, discard and deck plus the shared Played pile.
                // Each card is scored by the nested evals and the scores are summed.
                var cards = rules.State.CurrentPlayer.Hand
                    .Concat(rules.State.CurrentPlayer.Locations)
                    .Concat(rules.State.CurrentPlayer.Discard)
                    .Concat(rules.State.CurrentPlayer.Deck)
                    .Concat(rules.State.Played)
                    .ToList();
                return cards.Sum(x => EvaluateList(rules, evals, x));
            }
            if (Property == "OpponentCards")
            {
                // The next player's four piles only; the Played pile is not included here.
                var cards = rules.State.NextPlayer.Hand
                    .Concat(rules.State.NextPlayer.Locations)
                    .Concat(rules.State.NextPlayer.Discard)
                    .Concat(rules.State.NextPlayer.Deck)
                    .ToList();
                return cards.Sum(x => EvaluateList(rules, evals, x));
            }
            if (Property == "MyLocations")
            {
                return rules.State.CurrentPlayer.Locations.Sum(x => EvaluateList(rules, evals, x));
            }
            if (Property == "IsLocation")
            {
                // get_card throws for a payload that is not a card, so this returns 0 only for a
                // card that is not a location.
                IGameCard card = get_card(o);
                return ((card != null) && (card.Card.Type == CardType.Location)) ? 1f : 0f;
            }
            if (Property == "IsSanctuary")
            {
                IGameCard card = get_card(o);
                if (card == null)
                {
                    return 0f;
                }
                Location location = card.Card as Location;
                if (location == null)
                {
                    return 0f;
                }
                return location.IsSanctuary ? 1f : 0f;
            }
            if (Property == "CardLocation")
            {
                IGameCard card = get_card(o);
                if (card == null)
                {
                    throw new Exception("Unable to get location as not a card");
                }
                return card.Location.ToString();
            }
            if (Property == "Color")
            {
                IGameCard card = get_card(o);
                return card.Card.Color;
            }
            if (Property == "CardType")
            {
                IGameCard card = get_card(o);
                return card.Card.Type;
            }
            if (Property == "SanityLevel")
            {
                IGameCard gameCard = o as IGameCard;
                // Uses a soft cast, so any non-card or non-location payload gives 0.
                return ((gameCard != null) && ((gameCard.Card as Location) != null)) ? (gameCard.Card as Location).SanityLevel : 0f;
            }
            if (Property == "AbilityType")
            {
                Ability ability = o as Ability;
                // Last segment of the ability's full type name; for example "A.B.Foo" gives "Foo".
                // Throws if o is not an Ability.
                return ability.GetType().ToString().Split('.').Last();
            }
            if (Property == "one")
            {
                // Constant 1. Nested under an aggregate property with if-evals, it counts how many
                // cards pass those tests.
                return 1f;
            }
            if (Property == "cardsSet")
            {
                // Expects the payload to be a card list, such as the one passed for the
                // DestroyLocation stage.
                IList<IGameCard> list = (List<IGameCard>)o;
                return list.Sum(x => EvaluateList(rules, evals, x));
            }
            if (Property == "CardName")
            {
                return get_card(o).Card.Name;
            }
            if (Property == "counter")
            {
                // A missing counter reads as 0.
                return rules.State.AchievementCounters.ContainsKey(Arg) ? rules.State.AchievementCounters[Arg] : 0;
            }
            if (Property == "value")
            {
                // Parses the payload's string form. For example, a damage payload of 3 gives 3f.
                return float.Parse(o.ToString());
            }
            throw new Exception("Unable to get property " + Property);
        }


        /// <summary>
        /// Never returns null: a non-card throws, and a null o throws when GetType is called on it.
        /// </summary>
        private IGameCard get_card(object o)
        {
            IGameCard card = o as IGameCard;
            if (card != null)
            {
                return card;
            }
            throw new Exception("Invalid type " + o.GetType());
        }

        #region eval list helpers


        /// <summary>
        /// Sums every eval against the same object; an empty sequence gives 0.
        /// </summary>
        public static float EvaluateList(IGameRules rules, IEnumerable<AchievementEval> evals, object o)
        {
            return evals.Sum(x => x.Evaluate(rules, o));
        }
        #endregion
    }


}
