/*
 * Syncs campaign progress with the server in both directions. StartSync does nothing when logged
 * out; if a sync is already running, it only sets IsCancelled. The coroutine waits one frame and
 * collects missions for chapters 1 and 2 on easy and hard. It sends the ids of completed missions
 * and earned achievements, then marks each mission id the server returns as completed and sets
 * EarnedSaved on matching local achievements. Start must have run to create the repositories.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CthulhuRealmsCore;
using Newtonsoft.Json;
using UnityEngine;

public class SyncProgressOnline : MonoBehaviour
{
    public bool IsCancelled { get; set; }

    public bool Syncing { get; set; }

    public class SyncCampaignProgressResponse
    {
        public string Result;
        public List<string> Progress;
        public List<string> Achievements;
    }

    ICampaignProgressRepository campaignProgressRepo;

    IMissionDataRepository missionDataRepository;

    public ServerWwwCall syncProgressCall;

    void Start()
    {
        campaignProgressRepo = new CampaignProgressRepository();
        missionDataRepository = new MissionDataRepository(campaignProgressRepo);
    }

    public void StartSync()
    {
        if (!(LoginInfo.Instance.IsLoggedIn))
        {
            return;
        }
        if (Syncing)
        {
            IsCancelled = true;
            return;
        }

        StartCoroutine(SynchronizeProgress());
    }

    public IEnumerator SynchronizeProgress()
    {
        IsCancelled = false;
        Syncing = true;
        // The board starts the sync as the game ends, before the won mission is recorded as completed.
        yield return null;

        var missions = GetMissions();

        var request = new Dictionary<string, object>();
        request["missions"] = missions.Where(m => m.Completed).Select(m => m.MissionId);
        request["achievements"] = missions.SelectMany(m => m.Achievements)
                                        .Where(a => a.EarnedSaved)
                                        .Select(a => a.AchievementId);

        var call = syncProgressCall.CreateWWW(request);
        yield return call;
        // On error, Syncing is cleared so a later StartSync can run again, and local progress is
        // left untouched.
        if (!string.IsNullOrEmpty(call.error))
        {
            Debug.LogFormat("Error syncing progress online: {0}", call.error);

            Syncing = false;
            yield break;
        }

        var response = JsonConvert.DeserializeObject<SyncCampaignProgressResponse>(call.text);
        // Server results are only added: nothing local is ever marked incomplete here.
        foreach (var missionId in response.Progress)
        {
            campaignProgressRepo.SetMissionCompleted(missionId);
        }

        foreach (var achievement in response.Achievements)
        {
            // Ids are searched across all loaded missions. Unknown ids are ignored, and when an id
            // repeats, only the first match is set.
            var achievementItem = missions.SelectMany(m => m.Achievements)
                                           .FirstOrDefault(ac => ac.AchievementId == achievement);
            if (achievementItem != null)
            {
                achievementItem.EarnedSaved = true;
            }
        }

        Syncing = false;
    }

    private List<MissionData> GetMissions()
    {
        List<MissionData> missions = new List<MissionData>();

        List<string> difficulties = new List<string> { "easy", "hard" };

        // i takes the values 1 and 2, so with two difficulties this makes four LoadMissions calls.
        for (var i = 1; i < 3; i++)
        {
            foreach (var difficulty in difficulties)
            {
                missions.AddRange(missionDataRepository.LoadMissions(i, difficulty));
            }
        }
        return missions;
    }
}
