/*
 * Runs one achievement step when its stage fires. A counter action either resets, adds to or
 * creates a named float in the shared game state's AchievementCounters. Any other action sets its
 * achievement's Earned flag from the sum of its evals.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace CthulhuRealmsCore
{
    public class AchievementAction
    {
        [XmlAttribute("stage")]
        public string ActionStage;
        [XmlAttribute("counter")]
        public bool counter;
        [XmlAttribute("counterName")]
        public string counterName;
        [XmlAttribute("reset")]
        public bool reset;

        [XmlElement(ElementName = "eval")]
        public List<AchievementEval> Evals;
        [XmlAttribute("OpponentTurn")] 
        public bool OpponentTurn;

        /// <summary>
        /// Owning achievement. Execute dereferences it, so it must be assigned before Execute runs.
        /// </summary>
        public Achievement Achievement;

        public void Execute(IGameRules rules, object o)
        {
            // An action flagged OpponentTurn runs only while the current player is not local, and
            // any other action runs only on the local player's turn. A permanent achievement that
            // is already earned is left untouched, so a later false result cannot clear it.
            if (this.OpponentTurn == rules.State.CurrentPlayer.IsLocalPlayer || (this.Achievement.Earned && this.Achievement.Permanent))
            {
                return;
            }
            if (this.counter)
            {
                if (this.reset)
                {
                    rules.State.AchievementCounters[this.counterName] = 0f;
                }
                else if (rules.State.AchievementCounters.ContainsKey(this.counterName))
                {
                    // Adds to the existing total. For example, a counter at 2 and evals summing to
                    // 3 become 5.
                    rules.State.AchievementCounters[this.counterName] += this.Evaluate(rules, o);
                }
                else
                {
                    rules.State.AchievementCounters[this.counterName] = this.Evaluate(rules, o);
                }
            }
            else
            {
                // The sum must exceed 0.5, so one passing eval (1) earns it. Because this assigns
                // rather than ORs, a later zero sum sets Earned back to false for a non-permanent
                // achievement.
                bool value = this.Evaluate(rules, o) > 0.5f;
                this.Achievement.Earned = value;
            }
        }

        public float Evaluate(IGameRules rules, object o)
        {
            // An empty eval list sums to 0.
            return this.Evals.Sum(e => e.Evaluate(rules, o));
        }
    }
}
