/*
 * Campaign mission rules that keep every base behaviour and add only a constructor.
 */
namespace CthulhuRealmsCore
{
    public class C1M2EasyRules : CampaignGameRulesBase
    {
        public C1M2EasyRules(MissionData data)
            : base(data)
        {
        }
    }
}
