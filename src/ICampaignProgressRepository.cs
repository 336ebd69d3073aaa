/// <summary>
/// Records and queries which campaign missions, keyed by id string, are completed.
/// </summary>
public interface ICampaignProgressRepository
{
    bool IsMissionCompleted(string missionId);
    void SetMissionCompleted(string missionId);
}
