/*
 * Each time the object is enabled, fills a text box with the trimmed rules summary of the current
 * campaign mission, and leaves it untouched under any other kind of game rules.
 */
using UnityEngine;

using DG.Tweening;
using CthulhuRealmsCore;
using TMPro;

public class RulesText : MonoBehaviour
{
    public BattleBoard board;
    private CampaignGameRulesBase rules;
    public TextMeshProUGUI rulesText;

    private void OnEnable()
    {
        if (!(this.board.gameController.GameRules is CampaignGameRulesBase))
        {
            return;
        }
        
        rules = (CampaignGameRulesBase) this.board.gameController.GameRules;
        if (rules == null)
        {

            return;
        }
        
        // The text is set only on enable, so a later change of mission needs a disable and enable
        // to show.
        rulesText.text = rules.MissionData.RulesSummary.Trim();
    }
}
