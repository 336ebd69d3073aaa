/*
 * Holds one scripted AI step read from an action XML element. Perform dispatches on ActionType: it
 * plays all cards, repeats nested steps, plays cards from hand by score, or finds and activates
 * every matching ability of a named ability type. Candidates are scored through a cached
 * AIEvalStep built from the eval elements, and the if and ifeval elements gate each matched
 * ability. ScriptableAI.LoopActions consumes Perform, counts non-null moves as progress and drops
 * the null markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{    
    [XmlRoot("action")]
    public class AIStep
    {
        [XmlAttribute("type")]
        public string ActionType = "ability";

        [XmlAttribute("abjure")]
        public bool abjure;

        [XmlElement(ElementName = "eval")]
        public List<AIEval> evals;

        [XmlElement(ElementName = "action")]
        public List<AIStep> childActions;

        public bool optional;

        [XmlAttribute("if")]
        public string IfType;
        [XmlElement(ElementName = "ifeval")]
        public List<AIEval> ifevals;

        private AIEvalStep mEvalstep;
        /// <summary>
        /// Built on first use from whatever evals holds at that moment and reused afterwards, so a
        /// later replacement of the evals list never reaches the cached step.
        /// </summary>
        private AIEvalStep evalstep
        {
            get
            {
                if (mEvalstep == null)
                {
                    mEvalstep = new AIEvalStep { evals = this.evals };
                }
                return mEvalstep;
            }
        }

        /// <summary>
        /// Choice abilities always take the highest-scoring choice. Select-card abilities return
        /// null when there are no targets, or when optional is set and the best target scores 0 or
        /// less.
        /// </summary>
        private GameMove HandleAbility(ScriptableAI ai, Ability ab)
        {
            if (ab is ChoiceAbility)
            {
                var choiceAbility = ab as ChoiceAbility;
                var choice = choiceAbility.Choices.SelectHighestScore(x => evalstep.Evaluate(ai, x));
                return ai.ActivateAbility(choice);
            }
            if(ab is SelectCardAbility)
            {
                var selectAbility = ab as SelectCardAbility;
                var target = selectAbility.GetTargetableCards()
                    .ToList().SelectHighestScore(x => evalstep.Evaluate(ai, x), optional);                
                if (target == null) return null;
                else return ai.ActivateAbility(ab, target);
            }
            return ai.ActivateAbility(ab);
        }

        /// <summary>
        /// With "and", every ifeval must score at least 0.5; with "or", at least one must. For
        /// example, scores 0.7 and 0.4 pass "or" and fail "and". An empty list or any other IfType
        /// passes.
        /// </summary>
        private bool evaluate_ifs(ScriptableAI ai, object o)
        {
            if (IfType == "and")
            {
                foreach (var i in ifevals)
                    if (i.Evaluate(ai, o) < 0.5f)
                        return false;                
            }
            if ((IfType == "or")&&(ifevals.Count > 0))
            {
                return ifevals.Any(x => x.Evaluate(ai, o) >= 0.5f);
            }
            return true;
        }

        public IEnumerable<GameMove> Perform(ScriptableAI ai)
        {
            if (ActionType == "playall")
            {
                yield return ai.PlayAll();
                yield return null;
            }
            else if (ActionType == "loop")
            {
                foreach (var m in ai.LoopActions(childActions))
                {
                    yield return m;
                }
            }
            else if (ActionType == "play")
            {
                while (ai.me.Hand.Count > 0)
                {
                    // Passing true as optional makes the loop stop once the best card in hand
                    // scores 0 or less, even if cards remain.
                    var target = ai.me.Hand.SelectHighestScore(x => evalstep.Evaluate(ai, x), true);
                    if (target == null)
                        break;
                    yield return ai.PlayCard(target);
                }
            }
            else
            {
                var abname = "CthulhuRealmsCore." + ActionType;
                Type abtype = Type.GetType(abname);
                if (abtype == null)
                    throw new Exception("Unable to find type " + abname);
                // Only the exact type matches, not subclasses, and the abjure flag must agree.
                // ToList fixes the set before any move is yielded.
                var abilities = ai.AllAbilities.Where(x => (x.GetType() == abtype)&&(abjure == x.Abjure)).ToList();
                foreach (var ab in abilities)
                {
                    // The first ability whose conditions fail ends the whole pass, so later
                    // matches are not tried.
                    if (!this.evaluate_ifs(ai, ab)) break;
                    yield return HandleAbility(ai, ab);
                    yield return ai.HandleDiscard();
                }
                yield return null;
            }
        }
    }
}
