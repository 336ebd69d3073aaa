/*
 * Loads mission data: a chapter's missions for a difficulty, or a single mission by chapter and
 * file or by part number.
 */
using System.Collections.Generic;
using CthulhuRealmsCore;

public interface IMissionDataRepository
{
    List<MissionData> LoadMissions(int chapter, string difficulty);
    MissionData LoadMissionData(int chapter, string missionDataFile);
    MissionData LoadMissionData(int part);
}
