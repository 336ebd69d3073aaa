/// <summary>
/// Tracks mission completion by reading and setting a UserPrefBool built from the mission id.
/// </summary>
public class CampaignProgressRepository : ICampaignProgressRepository
{
    public bool IsMissionCompleted(string missionId)
    {
        return new UserPrefBool(missionId, true).Value;
    }

    public void SetMissionCompleted(string missionId)
    {
        new UserPrefBool(missionId, true).Value = true;
    }
}
