/*
 * Each time it is enabled, this evaluates the campaign achievements for the board's current game
 * and fills the labels and button states from the mission data. If the game's rules are not
 * campaign rules, the display is left as it was.
 */
using UnityEngine;
using CthulhuRealmsCore;
using UnityEngine.UI;

public class AchievementsDisplayScript : MonoBehaviour
{
    public BattleBoard board;

    private CampaignGameRulesBase rules;

    public Image[] achievementImages;

    public TMPro.TextMeshProUGUI[] achievementDescriptions;

    

    void OnEnable() {
        this.rules = board.gameController.GameRules as CampaignGameRulesBase;

        if (this.rules == null) return;

        AchievementsTracker tracker = new CthulhuRealmsCore.AchievementsTracker(this.rules);
        tracker.EvaluateAchievements();

        // Both arrays must hold at least as many entries as the mission has achievements. An
        // earned achievement makes its image's button interactable.
        for (int i = 0; i < rules.MissionData.Achievements.Count; ++i)
        {
            this.achievementDescriptions[i].text = rules.MissionData.Achievements[i].Name;
            achievementImages[i].GetComponent<Button>().interactable = rules.MissionData.Achievements[i].Earned;
        }
    }

   
}
