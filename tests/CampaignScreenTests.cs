/*
 * Runs the campaign and the tutorial end to end through their Unity screens and the battle board.
 * The constructor subscribes to scene loads, so Missions, Intro or Board builds each screen's
 * objects when its scene arrives and stores them in fields. The tests poll those fields to know a
 * screen is ready, and clear some of them to wait for a rebuild. Navigation goes through Menu and
 * ShowMissions, Ready waits for a settled game controller, and Back returns to the mission list.
 * Play on the board uses the board console and AttackPlayer, and one test runs the board against a
 * server host.
 */
using System;
using System.IO;
using System.Linq;
using CthulhuRealmsCore;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static BoardScene;

// The campaign and the tutorial through their screens and the battle board, each screen built when its scene loads.
public class CampaignScreenTests : IDisposable
{
    /// <summary>
    /// Navigation manager passed to every screen that gets built; the server test replaces it with
    /// the host's before the board scene loads.
    /// </summary>
    UiNavManager nav;
    /// <summary>
    /// Stays null except in the server test, which sets it before pushing the board; Board hands it
    /// to the board's progress sync.
    /// </summary>
    ServerWwwCall syncCall;
    /// <summary>
    /// Set by Board on each battleboard load; tests wait for it to be non-null, and the resume test
    /// clears it so Ready waits for the new board.
    /// </summary>
    BoardScene scene;
    /// <summary>
    /// Set by Missions on each SelectMission load; Back clears it so ShowMissions waits for the
    /// rebuilt list rather than the old one.
    /// </summary>
    SelectMissionScreen missions;
    MissionIntroScreen intro;
    /// <summary>
    /// Eight lock objects and eight achievement-mark objects, parallel to the mission list's slots.
    /// </summary>
    GameObject[] locks, marks;
    Text[] names;
    GameObject rulesPanel, achievementsPanel;
    RulesText rules;
    AchievementsDisplayScript achievements;
    TutorialInputMode tutorial;
    TutorialIndicators indicators;

    public CampaignScreenTests()
    {
        Frame.Reset();
        // Each test instance gets its own empty data directory, so saved games and progress
        // written by one test are not found by another.
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "campaign-tests-" + Guid.NewGuid().ToString("N"));
        nav = Nav();
        var globals = Go("Globals");
        // The globals object survives scene loads, so LoginInfo and the music manager stay
        // available while screens change.
        UnityEngine.Object.DontDestroyOnLoad(globals);
        Add<LoginInfo>(globals);
        var music = Add<com.belvaro.MusicManager>(globals);
        music.source = Add<AudioSource>(globals);
        music.mixer = new UnityEngine.Audio.AudioMixer();
        music.intro = null;
        music.SfxOn = true;
        // The handler picks the builder by scene name; scenes with other names get no objects from
        // here.
        SceneManager.sceneLoaded += (s, m) =>
        {
            if (s.name == "SelectMission") Missions();
            if (s.name == "MissionIntro") Intro();
            if (s.name == "battleboard") Board();
        };
    }

    public void Dispose()
    {
        Frame.Reset();
    }

    static GameObject[] Slots(GameObject parent, string name, Action<GameObject> fill)
    {
        // Always eight slots, named name plus 0 to 7, matching the eight missions a chapter list
        // holds.
        return Enumerable.Range(0, 8).Select(i =>
        {
            var go = Go(name + i, parent);
            fill(go);
            return go;
        }).ToArray();
    }

    static GuiScrollList_CustomView View(GameObject[] slots, UnityEngine.Events.UnityAction<object, GameObject> set)
    {
        // The listener set is added to the view's setEvent, for example SetLock or SetAchievements
        // of the mission screen.
        var view = Serialized(new GuiScrollList_CustomView());
        view.viewObjects = slots;
        view.setEvent.AddListener(set);
        return view;
    }

    void Missions()
    {
        var root = Root("SelectMission");
        missions = Screen<SelectMissionScreen>(root, nav);
        missions.headerText = Text(root, "Header");
        missions.Activer = Child<GameObjectActiver>(root, "ResumeDialog");
        missions.Activer.list = new[] { Go("Resume", missions.Activer.gameObject) };
        var list = missions.scrollList = Child<GuiScrollList>(root, "Missions");
        // Art slots carry RawImage components for the mission screen's SetArt to fill.
        list.mainView = View(Slots(list.gameObject, "Art", go => Add<RawImage>(go)), missions.SetArt);
        locks = Slots(list.gameObject, "Lock", go => { });
        // one achievement image more than a mission's three achievements, here and in the intro
        marks = Slots(list.gameObject, "Achievements", go => { for (var i = 0; i < 4; i++) Child<Image>(go, "A" + i); });
        list.customViews = new[] { View(locks, missions.SetLock), View(marks, missions.SetAchievements) };
        // The Text components are kept so the tests can read mission names by slot index; the text
        // view binds them to the MissionName property.
        names = Slots(list.gameObject, "Name", go => Add<Text>(go)).Select(go => go.GetComponent<Text>()).ToArray();
        list.textViews = new[] { new GuiScrollList_TextView { viewObjects = names, textProperty = "MissionName" } };
        // Activation comes last, after every reference is assigned, so the screen's startup code
        // finds its fields set.
        root.SetActive(true);
    }

    void Intro()
    {
        var root = Root("MissionIntro");
        intro = Screen<MissionIntroScreen>(root, nav);
        intro.nameText = Text(root, "Name");
        intro.summaryText = Text(root, "Summary");
        intro.rulesText = Child<TextMeshProUGUI>(root, "Rules");
        intro.narrator = Child<AudioSource>(root, "Narrator");
        intro.graphic = Child<RawImage>(root, "Graphic");
        intro.achievements = Go("Achievements", root);
        // Four achievement images, the same count as each mission-list mark slot.
        for (var i = 0; i < 4; i++) Child<Image>(intro.achievements, "A" + i);
        root.SetActive(true);
    }

    // The battleboard scene with its campaign and tutorial parts: the rules and achievements panels that the
    // campaign's buttons open, the tutorial input mode among the board's modes, and the tutorial indicators.
    void Board()
    {
        scene = Build(nav);
        var board = scene.Board;
        var root = board.transform.parent.gameObject;
        // The board root stays inactive while the campaign and tutorial parts are wired, and is
        // switched on at the end of this method.
        root.SetActive(false);
        var ui = board.localPlayerDisplay.transform.parent.gameObject;
        var cam = Child<Camera>(ui, "Camera");
        // Tagging as MainCamera makes Camera.main find this camera.
        cam.gameObject.tag = "MainCamera";

        var campaign = Go("CampaignButtons", ui);
        campaign.SetActive(false);
        // The campaign buttons are shown only while the board activer's condition is "Campaign",
        // which the first test checks.
        board.activer.conditionalItems = new[] { new GameObjectActiver.ConditionalActiverItem { condition = "Campaign", objects = new[] { campaign }, isTrue = true } };
        rulesPanel = Go("RulesPanel", ui);
        rulesPanel.SetActive(false);
        rules = Child<RulesText>(rulesPanel, "Rules");
        rules.board = board;
        rules.rulesText = Child<TextMeshProUGUI>(rules.gameObject, "Text");
        achievementsPanel = Go("AchievementsPanel", ui);
        achievementsPanel.SetActive(false);
        achievements = Child<AchievementsDisplayScript>(achievementsPanel, "Achievements");
        achievements.board = board;
        // Three images and three descriptions, one pair per mission achievement; each image gets a
        // Button because the tests read interactable to see which achievement was earned.
        achievements.achievementImages = Enumerable.Range(0, 3).Select(i => Child<Image>(achievements.gameObject, "Image" + i)).ToArray();
        foreach (var image in achievements.achievementImages) Add<Button>(image.gameObject);
        achievements.achievementDescriptions = Enumerable.Range(0, 3).Select(i => Child<TextMeshProUGUI>(achievements.gameObject, "Text" + i)).ToArray();
        board.progressSync = Child<SyncProgressOnline>(ui, "ProgressSync");
        board.progressSync.syncProgressCall = syncCall;

        tutorial = Child<TutorialInputMode>(board.gameObject, "TutorialInputMode");
        tutorial.activer = Add<GameObjectActiver>(tutorial.gameObject);
        tutorial.activer.DeactivateOnWake = false;
        tutorial.board = board;
        tutorial.msgText = Child<TextMeshProUGUI>(tutorial.gameObject, "Message");
        tutorial.messageBox = tutorial.msgText.gameObject;
        // Two message anchors, Right and UpperLeft, each taking the RectTransform of an Image
        // child named after its location.
        tutorial.anchors = new[] { TutorialMessageLocation.Right, TutorialMessageLocation.UpperLeft }
            .Select(l => new TutorialMessageAnchors { location = l, transform = (RectTransform)Child<Image>(tutorial.gameObject, l.ToString()).transform }).ToArray();
        tutorial.zoomCam = Child<ZoomCameraHandler>(ui, "Zoom");
        tutorial.abilityButton = Go("Ability", tutorial.gameObject);
        tutorial.icons = Child<AbilityIconScript>(tutorial.gameObject, "Icons");
        tutorial.icons.imageIcon = Go("Icon", tutorial.icons.gameObject);
        Add<Image>(tutorial.icons.imageIcon);
        tutorial.icons.imageIcon.SetActive(false);
        tutorial.attackButton = scene.AttackButton;
        tutorial.selectCardInputMode = board.selectCardInputMode;
        // Single throws unless exactly one SelectChoiceInputMode exists under the board, inactive
        // ones included.
        tutorial.selectChoiceInputMode = board.GetComponentsInChildren<SelectChoiceInputMode>(true).Single();
        indicators = Child<TutorialIndicators>(ui, "Indicators");
        // One indicator object per value of the Indicator enum, named after the value.
        indicators.items = Enum.GetValues(typeof(Indicator)).Cast<Indicator>().Select(i => new TutorialIndicatorItem { indicator = i, obj = Go(i.ToString(), indicators.gameObject) }).ToArray();
        root.SetActive(true);
    }

    T Menu<T>() where T : UiScreen
    {
        var root = Root("menu");
        // The screen is built under a "menu" root and given two frames after activation before it
        // is returned.
        var screen = Screen<T>(root, nav);
        root.SetActive(true);
        Frame.Run(2);
        return screen;
    }

    IGameController Ready()
    {
        // Fails the test if the board or its game controller does not appear within the 2000
        // limit; Settle must also succeed before the controller is returned.
        Assert.True(Frame.RunUntil(() => scene != null && scene.Board.gameController != null, 2000));
        Assert.True(scene.Settle());
        return scene.Board.gameController;
    }

    // Back from the board to the mission list.
    void Back()
    {
        // Popping waits until the navigation manager is no longer locked.
        Assert.True(Frame.RunUntil(() => !nav.IsLocked(), 2000));
        missions = null;
        nav.PopScreen();
        ShowMissions(null);
    }

    void ShowMissions(string chapter)
    {
        // A null chapter skips the chapter screen and only waits for a list that is already
        // loading.
        if (chapter != null) Menu<SelectChapterScreen>().StartChapter(chapter);
        // Waits until the list has items, not only until the screen exists.
        Assert.True(Frame.RunUntil(() => missions != null && missions.scrollList.underlyingList.Length > 0, 2000));
    }

    [Fact]
    public void MissionChosenFromItsChapterIsPlayedOnTheBoardAndItsWinUnlocksTheNext()
    {
        ShowMissions("chapter2easy");
        Assert.Equal("Dark Patrons", names[0].text);
        // In a fresh chapter only the first mission is unlocked, so seven of the eight locks show.
        Assert.Equal(new[] { false, true, true, true, true, true, true, true }, locks.Select(l => l.activeSelf));
        Assert.All(marks[0].GetComponentsInChildren<Image>(true), i => Assert.False(i.gameObject.activeSelf));
        missions.StartMission(1);
        // Starting the locked second mission must not open the intro, even after 60 frames.
        Frame.Run(60);
        Assert.Null(intro);

        missions.StartMission(0);
        // Polls until the intro's name text has been filled.
        Assert.True(Frame.RunUntil(() => intro != null && intro.nameText.text != "", 2000));
        Assert.Equal("Dark Patrons", intro.nameText.text);
        Assert.Equal("Rich patrons fund the cult.", intro.summaryText.text);
        Assert.Equal("Purple cards cost you 1 less.", intro.rulesText.text);
        Assert.NotNull(intro.graphic.texture);
        Assert.Equal("c2m1", intro.narrator.clip.name);
        Assert.All(intro.achievements.GetComponentsInChildren<Image>(true), i => Assert.False(i.gameObject.activeSelf));

        intro.StartMission();
        var gc = Ready();
        Assert.IsType<C2M1EasyRules>(gc.GameRules);
        Assert.Equal("Campaign", scene.Board.activer.condition);
        Assert.True(GameObject.Find("CampaignButtons").activeSelf);
        Assert.Equal(new[] { "The Patron", "Player" }, gc.State.Players.Select(p => p.Name));
        Assert.Equal(40, gc.State.RemotePlayer.Sanity);
        // The rules panel is opened the way a campaign button would open it, and it shows the same
        // rules text as the intro.
        rulesPanel.SetActive(true);
        Assert.Equal("Purple cards cost you 1 less.", rules.rulesText.text);

        // the developer console brings the opponent near its end; the local player attacks and wins
        scene.BoardConsole.HandleText("unset san 38");
        scene.BoardConsole.HandleText("att 5");
        scene.Board.AttackPlayer();
        Assert.True(scene.Settle());
        Assert.Equal(gc.State.LocalPlayer, gc.State.GameWinner);
        Assert.True(scene.IsMode("WinInputMode"));
        achievementsPanel.SetActive(true);
        Assert.Equal(new[] { "Win with 30 Sanity or more within 15 turns", "Abjure 3 cards", "Acquire 3 Locations" }, achievements.achievementDescriptions.Select(t => t.text));
        // Only the first achievement's button is interactable, so only that achievement counts as
        // earned for this win.
        Assert.Equal(new[] { true, false, false }, achievements.achievementImages.Select(i => i.GetComponent<Button>().interactable));

        Back();
        // After the win the first two missions are unlocked and the third is still locked, and the
        // first mission's mark shows one achievement.
        Assert.Equal(new[] { false, false, true }, locks.Take(3).Select(l => l.activeSelf));
        Assert.Equal(new[] { true, false, false, false }, marks[0].GetComponentsInChildren<Image>(true).Select(i => i.gameObject.activeSelf));
    }

    [Fact]
    public void SavedMissionIsResumedFromTheMissionList()
    {
        ShowMissions("chapter1hard");
        missions.StartMission(0);
        Assert.True(Frame.RunUntil(() => intro != null && intro.nameText.text != "", 2000));
        intro.StartMission();
        var gc = Ready();
        var hand = gc.State.LocalPlayer.Hand.Select(c => c.Card.Name).ToList();

        Back();
        // Cleared so Ready waits for the resumed board instead of returning the finished one.
        scene = null;
        missions.StartMission(0);
        // Starting a mission that has a saved game shows the resume dialog instead of the intro.
        Assert.True(missions.Activer.list[0].activeSelf);
        missions.ResumeGame();
        gc = Ready();
        Assert.IsType<C1M1HardRules>(gc.GameRules);
        Assert.True(gc.State.Resumed);
        Assert.Equal(hand, gc.State.LocalPlayer.Hand.Select(c => c.Card.Name));
        scene.BoardConsole.HandleText("unset san 48");
        scene.BoardConsole.HandleText("att 5");
        scene.Board.AttackPlayer();
        Assert.True(scene.Settle());
        // Winning the resumed game leaves no saved state under the mission id.
        Assert.Null(new GameStateRepository(true).Load("Chapter1Mission1Hard"));
    }

    [Theory]
    [InlineData(1, "Ghasts")]
    [InlineData(2, "Initiate")]
    public void TutorialRunsOnTheBoardToItsEnd(int part, string discarded)
    {
        Menu<HowToPlayUI>().StartTutorial(part);
        Assert.True(Frame.RunUntil(() => scene != null && scene.Board.gameController != null, 2000));
        var gc = (ITutorialController)scene.Board.gameController;
        var select = scene.Board.selectCardInputMode;
        var shown = new System.Collections.Generic.List<string>();
        // At most twenty steps are collected, which keeps a stuck tutorial from looping forever.
        while (shown.Count < 20)
        {
            // Waits up to 20000 for the local player's turn, with no animation running and one of
            // the three modes active.
            Assert.True(Frame.RunUntil(() => !scene.Anims.IsAnimating && gc.State.CurrentPlayer.IsLocalPlayer
                && scene.IsMode("TutorialInputMode", "SelectCardInputMode", "WinInputMode"), 20000));
            // A win ends the loop early, which is how the tutorial reaches its end.
            if (scene.IsMode("WinInputMode")) break;
            if (scene.IsMode("TutorialInputMode"))
            {
                shown.Add(tutorial.msgText.text);
                // A message step is recorded and then advanced.
                scene.Board.NextTutorialStep();
                continue;
            }
            // a card to choose: the one the step names, in the hand
            shown.Add(select.textDesc.text);
            select.SelectCard(((CardScript)gc.State.LocalPlayer.Hand.Single(c => c.Card.Name == discarded).ViewObject).gameObject);
            select.Select();
        }
        var file = System.Xml.Linq.XDocument.Load(AppContext.BaseDirectory + "Resources/Tutorial/Part" + part + ".xml");
        // The collected texts must equal every Msg element of the part's XML file, in order.
        Assert.Equal(file.Descendants("Msg").Select(m => m.Value), shown);
        Assert.Equal("The End!", ((WinInputMode)scene.Board.inputModes["WinInputMode"]).WinText);
        Assert.Contains(gc.State.LocalPlayer.Discard, c => c.Card.Name == discarded);
    }

    [Fact]
    public void WonMissionOfALoggedInPlayerReachesTheServer()
    {
        using (var host = new Net())
        {
            // The host provides the main scene and the navigation manager; registering Board under
            // "battleboard" makes the pushed board get built here.
            host.MainScene();
            nav = host.Nav;
            host.Scenes["battleboard"] = Board;
            syncCall = host.Make<ServerWwwCall>(c => c.endpoint = "progress/sync");
            // The sync call is kept across scene loads so the board's progress sync still has it
            // after the board loads.
            UnityEngine.Object.DontDestroyOnLoad(syncCall.gameObject);
            var token = host.Login("player1");
            // The board opens directly on a chapter 1 campaign game, without going through the
            // mission list.
            nav.PushScreen("battleboard", new System.Collections.Hashtable { { "start", new StartCampaignGame(1, "Chapter1Mission3Easy") { playerInfo = new GamePlayerInfo("Player", "Follower", 50) } } });
            Ready();
            scene.BoardConsole.HandleText("unset san 38");
            scene.BoardConsole.HandleText("att 5");
            scene.Board.AttackPlayer();
            // Waits until the progress sync has finished and the board shows the win.
            Net.Run(() => scene.Board.progressSync.Syncing == false && scene.IsMode("WinInputMode"));
            var progress = Net.Post("progress/sync", new { }, token);
            Assert.Equal(new[] { "Chapter1Mission3Easy" }, progress["Progress"].Select(m => (string)m));
            // The server holds the earned achievement as its id joined by a bar to the lower-cased
            // mission id.
            Assert.Equal(new[] { "swift|chapter1mission3easy" }, progress["Achievements"].Select(a => (string)a));
        }
    }
}
