/*
 * Campaign mission rules where the starting player opens with 5 cards, the other player with 7,
 * and every later hand draws 7.
 */
namespace CthulhuRealmsCore
{
    public class C1M3EasyRules : CampaignGameRulesBase
    {
        public C1M3EasyRules(MissionData data)
            : base(data)
        {
        }


        public override void DealFirstHand()
        {
            Dealer.Draw(5, this.State.CurrentPlayer);
            Dealer.Draw(7, this.State.NextPlayer);
        }
        public override void DrawHand(IGamePlayer player, IDealer dealer)
        {
            dealer.Draw(7, player);
        }
    }
}
