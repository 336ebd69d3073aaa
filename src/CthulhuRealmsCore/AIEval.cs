/*
 * Scoring node of an XML-scripted rule that turns a game object (a card, an ability or a player)
 * into a float for the scripted AI. Evaluate first runs the optional if gate over the ifeval
 * children, then reads the named property from the object, then either tests it with equals,
 * lessthan or greaterthan or uses it directly. Matches and plain values go through final_value, so
 * mul and constant shape the result, while a failed test gives 0. Some properties recurse into the
 * child eval list through EvaluateList and add up the children's scores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    [XmlRoot("eval")]
    public class AIEval
    {
        [XmlAttribute("if")]
        public string IfType;
        [XmlElement(ElementName = "ifeval")]
        public List<AIEval> ifevals;

        [XmlAttribute("constant")]
        public int Constant;

        /// <summary>
        /// Defaults to 1, so a node with no mul attribute leaves the value unscaled.
        /// </summary>
        [XmlAttribute("mul")]
        public float Multiplier = 1.0f;

        [XmlAttribute("property")]
        public string Property;

        [XmlAttribute("arg")]
        public string Arg;

        [XmlAttribute("equals")]
        public string PropertyEquals;
        [XmlAttribute("lessthan")]
        public string PropertyLessThan;
        [XmlAttribute("greaterthan")]
         public string PropertyGreaterThan;

        [XmlElement(ElementName = "eval")]          //use for comparisons (e.g. cost)
        public List<AIEval> evals;

        public AIEval()
        {
        }

        private float final_value(float f)
        {
            // Example: mul 2 and constant 3 turn a raw value of 4 into 11; a comparison match
            // passes 1, giving 5.
            return f * Multiplier + Constant;
        }

        private IGameCard get_card(System.Object o)
        {
            // Abilities are scored through the card that carries them; any other type makes the
            // properties that call get_card throw.
            if (o is IGameCard)
            {
                return o as IGameCard;
            }
            else if (o is Ability)
            {
                return (o as Ability).Card;
            }
            else
            {
				throw new Exception("Invalid type " + o.GetType());
            }
        }

        private System.Object get_property(ScriptableAI ai, object o)
        {
			// Property is matched by exact, case-sensitive string; most branches return a boxed
			// float, but some return an int, a bool or a string, which Evaluate converts or
			// compares as text.
			if(Property == "one")
			{
				return 1.0f;
			}
			else if(Property == "IsPlayer")
			{
				return o is IGamePlayer ? 1.0f : 0.0f;
			}
			else if(Property == "IsLocation")
			{
				var card = o as IGameCard;
			    return card != null && card.Card.Type == CardType.Location ? 1.0f : 0.0f;
			}
            else if (Property == "IsNexus")
            {
                var card = o as IGameCard;

                if (card == null)
                {
                    return 0.0f;
                }

                // Only cards whose definition is a Location can be a nexus; every other card
                // scores 0.
                var currentLocation = (card.Card as Location);
                if (currentLocation == null)
                {
                    return 0.0f;
                }
                return currentLocation.IsNexus ? 1.0f : 0.0f;
            }
            else if (Property == "IsSanctuary")
            {
                var card = o as IGameCard;

                if(card == null)
                {
                    return 0.0f;
                }

                var currentLocation = (card.Card as Location);
                if (currentLocation == null)
                {
                    return 0.0f;
                }
                return currentLocation.IsSanctuary ? 1.0f : 0.0f;
            }
			else if (Property == "HasAbility")
			{
                var card = o as IGameCard;

                if (card == null)
                {
                    return 0.0f;
                }

                // Arg names a type in this namespace; matching uses the exact runtime type, so
                // subclasses do not count, and an unknown name matches nothing and scores 0.
                String clsName = "CthulhuRealmsCore." + Arg;
				Type ty = Type.GetType(clsName);
                return card.Card.Abilities.Any(x => x.GetType() == ty) ? 1.0f : 0.0f;
            }
            else if (Property == "HasAvailableAbility")
            {
                var card = o as IGameCard;

                if (card == null)
                {
                    return 0.0f;
                }

                String clsName = "CthulhuRealmsCore." + Arg;
                Type ty = Type.GetType(clsName);
                // Unlike HasAbility this checks the game card's AvailableAbilities, not every
                // ability on its definition.
                return card.AvailableAbilities.Any(x => x.GetType() == ty) ? 1.0f : 0.0f;
            }
            else if (Property == "HasUnmetPrerequisite")
            {
                // Expects an Ability; scores 1 when one of its prerequisites of type Arg is not
                // met in the current state for the ability's card.
                var ability = o as Ability;
                var gameCard = ability.Card;
                var state = ai.state;

                String clsName = "CthulhuRealmsCore." + Arg;
                Type ty = Type.GetType(clsName);
                return ability.Prerequisites.Any(x => x.GetType() == ty && !x.Met(state, gameCard)) ? 1.0f : 0.0f;
            }
			else if(Property == "SharedColor")
			{
                var card = o as IGameCard;

                if (card == null)
                {
                    return 0.0f;
                }

                CardColor myCardColor = card.Card.Color;

				// Counts the opponent's cards in deck, hand, discard and locations sharing this
				// card's color; three such cards give 3, scaled later by mul and constant.
				var allCards = ai.state.NextPlayer.Deck
					.Concat(ai.state.NextPlayer.Hand)
					.Concat(ai.state.NextPlayer.Discard)
					.Concat(ai.state.NextPlayer.Locations);

				return allCards.Count(c => c.Card.Color == myCardColor);
			}
			else if(Property == "ConjuringCost")
			{
				var card = o as IGameCard;
				return card != null ? card.Card.ConjuringCost : 0.0f;
			}
			else if(Property == "Score")
			{
				var card = o as IGameCard;
				return card != null ? ai.CardScoreRepository.getScore(card.Card.Name, ai.state) : 0.0f;
			}
            else if (Property == "SanityLevel")
            {
                var card = o as IGameCard;
				return card != null && card.Card is Location ? (card.Card as Location).SanityLevel : 0.0f;
            }
			else if (Property == "Type")
			{
				// Returns the runtime class name, which equals can test against.
				var v = o.GetType().Name;
				int i = v.LastIndexOf('.');
				return i >= 0 ? v.Substring(i + 1) : v;
			}
			else if (Property == "CardName")
			{
			    return get_card(o).Card.Name;
			}
			else if (Property == "PlayerSanity")
			{
			    return get_card(o).Player.Sanity;
			}
            else if (Property == "CardLocation")
            {
                IGameCard card = get_card(o);
                if (card == null)
                {
                    throw new Exception("Unable to get location as not a card");
                }
                // Returned as text so equals can compare it with the name Evaluate derives from
                // the attribute.
                return card.Location.ToString();
            }
			else if(Property == "GainCombatPower")
			{
				return o is GainCombatAbility ? (o as GainCombatAbility).Power : 0f;
			}
            else if (Property == "GainConjuringPower")
            {
                return o is GainConjuringPowerAbility ? (o as GainConjuringPowerAbility).Power : 0f;
            }
			else if(Property == "AllAbilities")
			{
				var card = get_card(o);
				// Scores each ability on the card with the child evals and adds the results.
				return card.Abilities.Sum(x => EvaluateList(ai, evals, x));
			}
            else if (Property == "AllUnactivatedAbilities")
            {
                var card = get_card(o);
                return card.Abilities.Where(x => !x.Activated).Sum(x => EvaluateList(ai, evals, x));
			}
			else if(Property == "MyCards")
			{
				var card = get_card(o);
				var allCards = card.Player.Hand
					.Concat(card.Player.Locations)
					.Concat(card.Player.Discard)
					.Concat(card.Player.Deck);

				// The state's whole Played list is added to the owner's hand, locations, discard
				// and deck.
				allCards = allCards.Concat(card.Player.State.Played);

				return allCards.Sum(x => EvaluateList(ai, evals, x));
			}
			else if(Property == "WorthAbjuring")
			{
                GainConjuringPowerAbility ab = (o as GainConjuringPowerAbility);
                if (ab == null)
                {
                    return 0f;
                }

                // best is the top-scored card that can be acquired right now.
                var allAvailableCards = ai.state.Available.Where(c => ai.controller.CanAcquireCard(c)).ToList();
			    IGameCard best = ai.CardScoreRepository.FindHighestCard(allAvailableCards, ai.controller);
                
				//get those I can afford and find out what is the best card I could buy with that abilitly
				allAvailableCards = ai.state.Available.Where(c => c.Card.ConjuringCost <= ai.me.ConjuringPower + ab.Power).ToList();
                // This second list filters Available by cost against current conjuring power plus
                // this ability's Power only, without CanAcquireCard.
                if (!allAvailableCards.Any())
                {
                    //couldn't afford anything
                    return 0f;
                }

                IGameCard bestOther = ai.CardScoreRepository.FindHighestCard(allAvailableCards, ai.controller);

                //check if this card is better than what I could otherwise afford
                var us = new List<IGameCard>();
                us.Add(bestOther);
                us.Add(ab.Card);

                IGameCard bestOfUs = ai.CardScoreRepository.FindHighestCard(us, ai.controller);
                // worthAbjuring holds when the best card the extra power would afford outranks the
                // card carrying this ability.
                bool worthAbjuring = bestOfUs.CardId == bestOther.CardId;

                if (best == null)
                {
                    // With nothing acquirable now, the comparison with the ability's own card
                    // decides alone.
                    return worthAbjuring ? 1f : 0f;
				}

				best = ai.CardScoreRepository.FindHighestCard(new List<IGameCard>(){best, bestOther}, ai.controller);
                // Otherwise it scores 1 only if the newly affordable card also beats the best card
                // already acquirable; bestOther beating both ab.Card and best gives 1, losing to
                // either gives 0.
                if (best.CardId == bestOther.CardId && worthAbjuring)
                {
                    return 1f;
                }
			    return 0f;
			}
			else if(Property == "IsCombatUseful")
			{
				//if there are valid attacks, then I do want to use this card
				bool canAttackPlayer;
			    var validAttacks = ai.controller.GetValidAttacks(out canAttackPlayer).ToList();

				IGameCard best = ai.CardScoreRepository.FindHighestCard(validAttacks, ai.controller);

				// The second search asks for valid attacks with one extra attack point per played
				// Initiate.
				int initiateCount = ai.state.Played.Count(x => x.Card.CardName == CardName.Initiate);

                validAttacks = ai.controller.GetValidAttacks(ai.state.CurrentPlayer.Attack + initiateCount, out canAttackPlayer).ToList();
                IGameCard bestOther = ai.CardScoreRepository.FindHighestCard(validAttacks, ai.controller);

                if(best == null)
				{
				    // With no attack possible now this returns a bool, which Evaluate converts to
				    // 1 or 0.
				    return bestOther != null;
				}

				best = ai.CardScoreRepository.FindHighestCard(new List<IGameCard>(){best, bestOther}, ai.controller);

				// Scores 1 when the higher of the two best targets is the one found with the extra
				// points.
				return best.CardId == bestOther.CardId ? 1f : 0f;
			}
            else if (Property == "canWin")
            {
                GainCombatAbility ab = (o as GainCombatAbility);
                if (ab == null)
                {
                    return 0.0f;
                }

                // Any sanctuary among the opponent's locations makes this 0 before the sanity
                // check.
                if (ai.opponent.Locations.Any(c=>
                {
                    Location l = c.Card as Location;
                    return l != null && l.IsSanctuary;
                }))
                {
                    return 0f;
                }
                
                // Power is taken as an absolute value; opponent sanity 5, my attack 3 and Power -2
                // give 3 + 2 = 5, so it scores 1.
                bool doesThisMakeIt = ai.opponent.Sanity <= ai.me.Attack + Math.Abs(ab.Power);

                return doesThisMakeIt ? 1f : 0f;
			}
            else if (Property == "canDestroyNexusOrSanctuary")
            {
                GainCombatAbility ab = (o as GainCombatAbility);
                if (ab == null)
                {
                    return 0.0f;
                }

                return ai.opponent.Locations.Any(c =>
                {
                    Location l = c.Card as Location;
                    // A sanctuary or nexus counts when its SanityLevel does not exceed my attack
                    // plus the absolute Power.
                    return l != null && (l.IsSanctuary || l.IsNexus) && 
                           !(l.SanityLevel > ai.me.Attack + Math.Abs(ab.Power));
                }) ? 1f : 0f;
            }
			else if(Property == "AnyOfMyCards")
			{
				var card = get_card(o);
				var allCards = card.Player.Hand
					.Concat(card.Player.Locations)
					.Concat(card.Player.Discard)
					.Concat(card.Player.Deck);

				allCards = allCards.Concat(card.Player.State.Played);

				// Scores 1 if any of those cards gets a child-eval total above 0.5, and 0
				// otherwise.
				return allCards.Any(x => EvaluateList(ai, evals, x) > 0.5f) ? 1 : 0;
			}
			else
			{
				// An unknown or missing Property name throws rather than scoring 0.
				throw new Exception("Unable to get property " + Property);
			}
        }

        private System.Object get_value(ScriptableAI ai, System.Object o)
        {
            if (IfType == "and")
            {
                // An and gate needs every ifeval to reach 0.5 and an or gate needs at least one;
                // any other IfType means no gate.
                var notByIf = ifevals.Any(e => e.Evaluate(ai, o) < 0.5f);
                if (notByIf)
                {
                    // A failed gate returns 0 as the found value, and Evaluate still applies the
                    // comparisons to it, so lessthan 1 would still score a match.
                    return 0f;
                }
            }
            else if (IfType == "or")
            {
                var anyIf = ifevals.Any(e => e.Evaluate(ai, o) >= 0.5f);
                if(!anyIf)
                {
                    return 0f;
                }
            }
            
            return get_property(ai, o);
        }

        public float Evaluate(ScriptableAI ai, System.Object o)
        {
            var found_value = get_value(ai, o);

            if (PropertyEquals != null)
            {
                String thisPropValueStr = PropertyEquals;
                // Convert to string if types are of enums before comparison
                if (Property == "CardLocation")
                {
                    // The equals text is parsed as a CardLocation and turned back into its name,
                    // so a number or an exact name both work, and anything else makes Enum.Parse
                    // throw.
                    thisPropValueStr = Enum.Parse(typeof(CardLocation), PropertyEquals).ToString();
                }
				return found_value.ToString() == thisPropValueStr ? final_value(1f) : 0f;
            }
            if (PropertyLessThan != null)
            {
                // Both comparisons are strict; the threshold is parsed with the invariant culture,
                // so decimals use a dot.
                float actualValue = Convert.ToSingle(found_value);
                var shouldBeGreaterThan = Convert.ToSingle(PropertyLessThan, System.Globalization.CultureInfo.InvariantCulture);
                return actualValue < shouldBeGreaterThan ? final_value(1f) : 0f;
            }

            if (PropertyGreaterThan != null)
            {
                float actualValue = Convert.ToSingle(found_value);
                var shouldBeLessThan = Convert.ToSingle(PropertyGreaterThan, System.Globalization.CultureInfo.InvariantCulture);
                return actualValue > shouldBeLessThan ? final_value(1f) : 0f;
            }
            // With no comparison the found value itself is scaled; bool and int results convert to
            // float, and text that is not numeric throws.
            return final_value(Convert.ToSingle(found_value));
        }

        public static float EvaluateList(ScriptableAI ai, IEnumerable<AIEval> evals, System.Object o)
        {
            // An empty list sums to 0.
            return evals.Sum(x => x.Evaluate(ai, o));
        }
    }
}
