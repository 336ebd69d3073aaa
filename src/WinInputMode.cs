/*
 * Picks the campaign or common win layout through the activer condition before base activation,
 * then writes WinText to the matching text if both text fields are assigned.
 */
using CthulhuRealmsCore;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class WinInputMode : QualeniaInputMode
{
    public BattleBoard board;
    private bool IsCampaign;
    public TextMeshProUGUI winTextCommon;
    public Text winTextCampaign;
    public string WinText;

    public override void Activate()
    {
        // Tutorial rules are excluded, so the tutorial uses the common layout.
        IsCampaign = board.gameController.GameRules is CampaignGameRulesBase 
            && !(board.gameController.GameRules is TutorialGameRules);

        activer.condition = IsCampaign ? "Campaign" : "Common";
        
        base.Activate();

        if (winTextCampaign == null || winTextCommon == null)
            return;

        if (IsCampaign)
        {
            winTextCampaign.text = WinText;
        }
        else
        {
            winTextCommon.text = WinText;
        }
    }
}
