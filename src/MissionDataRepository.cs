/*
 * Mission data is built from XML text assets. A chapter list asset names its missions by "id"
 * attributes, and each mission is then deserialized from its own asset. The shared Load step
 * stamps the mission id and its completion state from the progress repository, and links every
 * achievement and action back to its owner.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using CthulhuRealmsCore;
using UnityEngine;

public class MissionDataRepository : IMissionDataRepository
{
    private readonly ICampaignProgressRepository campaignProgressRepository;

    public MissionDataRepository(ICampaignProgressRepository campaignProgressRepository)
    {
        this.campaignProgressRepository = campaignProgressRepository;
    }

    public List<MissionData> LoadMissions(int chapter, string difficulty)
    {
        // The list path is lowercase "chapter" with the difficulty appended, while mission files
        // sit under "Chapter{n}". For example, chapter 2 with difficulty "X" reads
        // "Campaign/chapter2X". A mission element without an id attribute throws.
        var list = XElement.Parse(Resources.Load<TextAsset>(string.Format("Campaign/chapter{0}{1}", chapter, difficulty)).text);
        return list.Elements("mission").Select(e => LoadMissionData(chapter, e.Attribute("id").Value)).ToList();
    }

    public MissionData LoadMissionData(int chapter, string missionDataFile)
    {
        return Load(string.Format("Campaign/Chapter{0}/{1}", chapter, missionDataFile), missionDataFile);
    }

    public MissionData LoadMissionData(int part)
    {
        // For example, part 3 reads "Tutorial/Part3" and gets the mission id "Tutorial3".
        return Load("Tutorial/Part" + part, "Tutorial" + part);
    }

    private MissionData Load(string resource, string missionId)
    {
        var serializer = new XmlSerializer(typeof(MissionData));
        MissionData missionData;
        using (var reader = new StringReader(Resources.Load<TextAsset>(resource).text))
        {
            missionData = (MissionData)serializer.Deserialize(reader);
        }
        // Set after deserializing, so these values replace anything the XML held.
        missionData.MissionId = missionId;
        missionData.Completed = campaignProgressRepository.IsMissionCompleted(missionId);
        // Achievements, and each achievement's Actions, must be present in the XML: a null list
        // would make the foreach throw.
        foreach (var achievement in missionData.Achievements)
        {
            achievement.MissionId = missionId;
            foreach (var action in achievement.Actions)
            {
                action.Achievement = achievement;
            }
        }
        return missionData;
    }
}
