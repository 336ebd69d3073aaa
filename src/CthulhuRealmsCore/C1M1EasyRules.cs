/*
 * Easy mission rules where the AI may acquire only Initiate cards while its TurnNumber is below 4;
 * otherwise the base rule decides.
 */
using com.belvaro;

namespace CthulhuRealmsCore
{
    public class C1M1EasyRules : CampaignGameRulesBase
    {
        public C1M1EasyRules(MissionData data) : base(data)
        {
        }


        public override bool CanAcquireCard(IGameCard card)
        {
            QualeniaLogger.Log("TurnNumber={0}",State.CurrentPlayer.TurnNumber);
            if (State.CurrentPlayer.AI != null && State.CurrentPlayer.TurnNumber < 4 && card.Card.CardName != CardName.Initiate) return false;
            return base.CanAcquireCard(card);
        }
    }
}
