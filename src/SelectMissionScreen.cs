/*
 * Builds the mission list for one chapter from an XML resource, decides which missions are
 * unlocked from campaign progress, and gives the list to a scroll list. Public callbacks take a
 * mission and a row object and fill in the row's art, lock overlay and achievement icons. Starting
 * a mission opens the mission intro, or toggles Activer when a saved game exists for it.
 * ResumeGame then pushes the battleboard with that saved state. Start must run first because it
 * creates the repositories and the missions list that every other method reads.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using CthulhuRealmsCore;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using com.belvaro;

public class SelectMissionScreen : UiScreen
{
	List<MissionInfo> missions;
    public GuiScrollList scrollList;
    public Text headerText;

    IGameStateRepository repository = new GameStateRepository(true);

    IGameState savedGame;

    public GameObjectActiver Activer;
    public string ChapterArg
    {
        get
        {
            // Defaults to "chapter1easy" when no chapter arg is given; elsewhere the chapter
            // number is taken from the first run of digits, so "chapter1easy" gives 1.
            return this.GetStringArg("chapter", "chapter1easy");
        }
    }

    ICampaignProgressRepository campaignProgressRepo;

	IMissionDataRepository missionDataRepository;

    string MissionArg { get; set; }

    public void SetArt(System.Object inf, GameObject o)
    {
        MissionInfo info = inf as MissionInfo;
        o.GetComponent<RawImage>().texture = info.graphic;
    }

    public void SetLock(System.Object inf, GameObject o)
    {
        MissionInfo info = inf as MissionInfo;
        // The lock object is visible only while the mission is still locked.
        o.SetActive(!info.unlocked);
    }

	public void SetAchievements(System.Object inf, GameObject o)
	{
		MissionInfo info = inf as MissionInfo;
		if (info == null)
		{
			return;
		}
		MissionData missionData = missionDataRepository.LoadMissionData(info.chapter, info.id);
		// A mission with no achievements leaves the icons exactly as they were.
		if (missionData.Achievements.Count == 0)
		{
			return;
		}
		// Inactive children are included so that icons hidden before can be shown again. For
		// example, with 3 achievements and 5 images, images 0 to 2 show only if earned and images
		// 3 and 4 stay hidden.
		Image[] images = o.GetComponentsInChildren<Image>(true);
		for (int i = 0; i < images.Length; i++)
		{
			images[i].gameObject.SetActive(i < missionData.Achievements.Count && missionData.Achievements[i].EarnedSaved);
		}
	}

    public void StartMission(int idx)
    {
        // Clicks on locked missions are ignored.
        if (!missions[idx].unlocked)
        {
            return;
        }
        this.MissionArg = missions[idx].id;

        // Saved games are looked up by mission id; StartMission stores that id in MissionArg,
        // which ResumeGame and StartGame then read.
        savedGame = repository.Load(this.MissionArg);
		if (savedGame == null)
		{
            StartGame();
        }
		else
		{
			this.Activer.Toggle();
		}
                
    }

    public void ResumeGame()
    {
		// "chapter2hard" gives chapter 2 here; this needs the chapter arg to contain at least one
		// digit.
		StartCampaignGame startMessage = new StartCampaignGame(Int32.Parse(Regex.Match(this.ChapterArg, "\\d+").Value), this.MissionArg)
		{
			playerInfo = new GamePlayerInfo("Player", "Follower", 50),
			GameState = this.savedGame
		};
        this.navManager.PushScreen("battleboard", new Hashtable
		{
			{
                "start",
                startMessage
			}
		});
    }

    public void StartGame()
    {
        navManager.PushScreen("MissionIntro", new Hashtable {
				{"mission", MissionArg},
				{"chapter", ChapterArg}
			});
    }

    public void Start()
    {
        campaignProgressRepo = new CampaignProgressRepository();
        missionDataRepository = new MissionDataRepository(campaignProgressRepo);

        string dataFile = ChapterArg;

        // Expects a TextAsset at Campaign/<chapter arg>.
        string data = (Resources.Load("Campaign/" + dataFile) as TextAsset).text;

        XElement root = XElement.Parse(data);
        missions = 
            (from e in root.Elements("mission")
             select new MissionInfo() 
             { 
                 // Every mission element must carry name, graphic and id attributes, because
                 // .Value is read on each one.
                 name = e.Attribute("name").Value, 
                 graphic = BundleManager.Instance.LoadAsset<Texture2D>("art", e.Attribute("graphic").Value),
                 id = e.Attribute("id").Value,
                 chapter = Int32.Parse(Regex.Match(ChapterArg, @"\d+").Value),
             }).ToList();

        // A mission is unlocked if it is first, already completed, or follows a completed mission.
        // With A, B and C where only A is done, A and B are unlocked and C stays locked.
        for (int i = 0; i < missions.Count; i++)
        {
            if (i == 0)
            {
                missions[i].unlocked = true;
                continue;
            }
            if (campaignProgressRepo.IsMissionCompleted(missions[i].id))
            {
                missions[i].unlocked = true;
                continue;
            }
            if (campaignProgressRepo.IsMissionCompleted(missions[i - 1].id))
            {
                missions[i].unlocked = true;
            }
        }

        // The list gets an array snapshot, so it has to be set again after any unlock changes.
        scrollList.SetUnderlying(missions.ToArray());
    }

    public void ConsoleInput(string arg)
    {
        // The console command "unlockall" records every mission as completed in the progress
        // repository and unlocks it on screen.
        if (arg == "unlockall")
        {
            for (int i = 0; i < missions.Count; i++)
            {
                this.campaignProgressRepo.SetMissionCompleted(missions[i].id);
                missions[i].unlocked = true;
                scrollList.SetUnderlying(missions.ToArray());
            }
        }
    }
}
