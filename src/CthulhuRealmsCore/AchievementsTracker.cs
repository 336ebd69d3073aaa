/*
 * Runs achievement actions at named game stages for the mission held by a campaign rules object.
 * Track executes, in mission and action order, every action whose stage matches exactly and passes
 * it the stage's payload. EvaluateAchievements re-runs the EndGame and EndTurn actions with no
 * payload.
 */
using System.Linq;

namespace CthulhuRealmsCore
{
    public class AchievementsTracker
    {
        private readonly MissionData missionData;
        private readonly CampaignGameRulesBase rules;

        public AchievementsTracker(CampaignGameRulesBase rules)
        {
            this.rules = rules;
        }

        public void Track(string actionStage, object o)
        {
            var actions = rules.MissionData.Achievements.SelectMany(achievement => achievement.Actions.Where(a => a.ActionStage == actionStage));
            foreach (var action in actions)
            {
                action.Execute(rules, o);
            }
        }

        public void EvaluateAchievements()
        {
            var actions = rules.MissionData.Achievements.SelectMany(achievement => achievement.Actions.Where(a => new[] {"EndGame", "EndTurn"}.Contains(a.ActionStage)));
            foreach (var action in actions)
            {
                action.Execute(rules, null);
            }
        }

    }
}
