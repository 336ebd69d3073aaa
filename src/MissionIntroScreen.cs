/// <summary>
/// Intro screen for a campaign mission. On start it loads the mission named by the screen arguments
/// and fills in its name, summary and rules. It then plays any narration and shows any artwork from
/// asset bundles, and shows the achievements already earned. Starting the mission replaces this
/// screen with the battle board, passing the same chapter and mission.
/// </summary>
public class MissionIntroScreen : UiScreen
{
    public UnityEngine.UI.Text nameText;
    public UnityEngine.UI.Text summaryText;
    public TMPro.TextMeshProUGUI rulesText;
    public UnityEngine.AudioSource narrator;
    public UnityEngine.UI.RawImage graphic;
    public UnityEngine.GameObject achievements;

    private readonly IMissionDataRepository missionDataRepository = new MissionDataRepository(new CampaignProgressRepository());

    public CthulhuRealmsCore.MissionData missionData;

    /// <summary>
    /// Falls back to the first easy mission when the screen was opened without a "mission"
    /// argument.
    /// </summary>
    public string MissionArg => GetStringArg("mission", "Chapter1Mission1Easy");

    public int ChapterArg
    {
        get
        {
            // Only the first run of digits is used, so "chapter1easy" gives 1 and "chapter12hard"
            // gives 12; a value with no digits leaves an empty match for int.Parse.
            string chapter = GetStringArg("chapter", "chapter1easy");
            return int.Parse(System.Text.RegularExpressions.Regex.Match(chapter, @"\d+").Value);
        }
    }

    public void Start()
    {
        // load data
        missionData = missionDataRepository.LoadMissionData(ChapterArg, MissionArg);
        nameText.text = missionData.Name;
        summaryText.text = missionData.Summary.Trim();
        rulesText.text = missionData.RulesSummary.Trim();
        
        // load and play narration
        string narration = missionData.Narration;
        if (!string.IsNullOrEmpty(narration))
        {
	        com.belvaro.MusicManager musicManager = com.belvaro.MusicManager.Instance;
	        // Narration only plays while sound effects are on, and only if the clip is found in
	        // the "narrations" bundle.
	        if (musicManager.SfxOn) {
		        var audioClip = BundleManager.Instance.LoadAsset<UnityEngine.AudioClip>("narrations", narration);
		        if (audioClip != null)
		        {
			        narrator.clip = audioClip;
			        narrator.Play();
		        }	        
	        }
        }
        
        // load graphic
        string graphicResource = missionData.Graphic;
        if (!string.IsNullOrEmpty(graphicResource))
        {
	        graphic.texture = BundleManager.Instance.LoadAsset<UnityEngine.Texture2D>("art", graphicResource);
        }
        
        // load achievements
        var data = missionData.Achievements;
        // With no achievements the indicator images keep whatever state the scene gave them.
        if(data.Count == 0) return;
        // Passing true also returns inactive images, so hidden indicators can be switched on.
        var images = achievements.GetComponentsInChildren<UnityEngine.UI.Image>(true);
        for (int i = 0; i < images.Length; i++)
        {
            // Images are matched to achievements by index; extra images beyond the list are
            // hidden, and so is any achievement not yet earned.
            images[i].gameObject.SetActive(i < data.Count && data[i].EarnedSaved);
        }
    }

    public void StartMission()
    {
	    // PopAndPushScreen below replaces this intro screen, so going back from the battle board
	    // skips it.
	    var start = new StartCampaignGame(ChapterArg, MissionArg){playerInfo = new CthulhuRealmsCore.GamePlayerInfo("Player", "Follower", 50)};
        navManager.PopAndPushScreen(
            "battleboard",
            new System.Collections.Hashtable
            {
                {"start", start}
            });
    }
}
