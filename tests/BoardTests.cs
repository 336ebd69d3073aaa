using System;
using System.IO;
using System.Linq;
using CthulhuRealmsCore;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static BoardScene;

public class BoardTests : IDisposable
{
    BoardScene scene;
    UiNavManager nav;

    public BoardTests()
    {
        Frame.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "board-tests-" + Guid.NewGuid().ToString("N"));
        Restart();
    }

    public void Dispose()
    {
        Frame.Reset();
    }

    // The program starts again (prefs written at quit), with the battleboard scene built whenever it loads.
    void Restart()
    {
        PlayerPrefs.Save();
        Frame.Reset();
        scene = null;
        nav = Nav();
        SceneManager.sceneLoaded += (s, m) =>
        {
            if (s.name == "battleboard")
                scene = Build(nav);
        };
    }

    T Menu<T>(Action<GameObject, T> setup = null) where T : UiScreen
    {
        var root = Root("menu");
        var screen = Screen<T>(root, nav);
        setup?.Invoke(root, screen);
        root.SetActive(true);
        Frame.Run(2);
        return screen;
    }

    static GameObjectActiver Activer(GameObject root)
    {
        var a = Child<GameObjectActiver>(root, "Activer");
        a.list = new[] { Go("Resume", a.gameObject) };
        a.list[0].SetActive(false);
        a.DeactivateOnWake = false;
        return a;
    }

    SelectAiScreen AiScreen(bool timer = false)
    {
        return Menu<SelectAiScreen>((root, s) =>
        {
            s.Activer = Activer(root);
            s.enableTimerCheckbox = Child<Toggle>(root, "Timer");
            s.enableTimerCheckbox.isOn = timer;
        });
    }

    // The board is up and waits for the local player.
    IGameController Ready()
    {
        Assert.True(Frame.RunUntil(() => scene != null && scene.Board.gameController != null, 2000));
        Assert.True(scene.Settle());
        return scene.Board.gameController;
    }

    void EndTurn()
    {
        scene.Board.PlayAll();
        Assert.True(scene.Settle());
        scene.Board.EndTurn();
        Frame.Run(2);
        if (scene.YesNo.gameObject.activeSelf)
            scene.YesNo.YesButton.onClick.Invoke();
        Frame.Run(2);
        Assert.True(scene.Settle());
    }

    static string[] Names(System.Collections.Generic.IEnumerable<IGameCard> cards)
    {
        return cards.Select(c => c.Card.Name).ToArray();
    }

    [Fact]
    public void PlaysAgainstTheComputerAndSavesEachTurn()
    {
        AiScreen(timer: true).StartEasy();
        var gc = Ready();

        Assert.Equal("ai", scene.Board.timer.mode);
        Assert.Equal("AI", scene.Board.activer.condition);
        Assert.Equal(new[] { "Player", "EasyAI" }, gc.State.Players.Select(p => p.Name));
        Assert.Same(gc.State.LocalPlayer, gc.State.Players[0]);
        Assert.True(scene.IsMode("StandardInputMode"));
        var hand = scene.Cards.GetScroller("Local.Hand").elements;
        Assert.Equal(Names(gc.State.LocalPlayer.Hand), hand.Select(o => o.GetComponent<CardScript>().gameCard.Card.Name));
        Assert.Equal(gc.State.LocalPlayer.Sanity.ToString(), scene.Board.localPlayerDisplay.sanityText.text);
        Assert.Equal("EasyAI", scene.Board.remotePlayerDisplay.playerText.text);

        // a click on a card in the hand offers to play it; the card moves to the played row
        var card = hand[0];
        card.GetComponent<FlexEventTrigger>().FireLeftClick();
        Assert.True(scene.PlayButton.btn.activeSelf);
        scene.PlayButton.PlayTarget();
        Assert.True(scene.Settle());
        Assert.Contains(card, scene.Cards.GetScroller("Played").elements);
        Assert.Equal(CardLocation.Played, card.GetComponent<CardScript>().gameCard.Location);
        Assert.Equal(card.transform.parent, scene.Cards.GetScroller("Played").transform);

        var turns = gc.State.Turn;
        EndTurn();
        Assert.True(gc.State.Turn >= turns + 2 || gc.State.GameEnded);
        Assert.True(gc.State.CurrentPlayer.IsLocalPlayer);
        var saved = new GameStateRepository(true).Load("EasyAI");
        Assert.Equal(Names(gc.State.LocalPlayer.Hand), Names(saved.LocalPlayer.Hand));
    }

    [Fact]
    public void ResumesTheGameSavedAgainstTheComputer()
    {
        Menu<MainSceneUI>((root, s) => s.versionText = Text(root)).StartVsAi();
        var gc = Ready();
        Assert.Equal("HardAI", gc.State.RemotePlayer.Name);
        var hand = Names(gc.State.LocalPlayer.Hand);
        var sanity = gc.State.Players.Select(p => p.Sanity).ToArray();

        Restart();
        var screen = AiScreen();
        screen.StartHard();
        Frame.Run(5);
        Assert.Null(scene);
        Assert.True(screen.Activer.list[0].activeSelf);
        screen.ResumeGame();
        gc = Ready();
        Assert.True(gc.State.Resumed);
        Assert.Equal(hand, Names(gc.State.LocalPlayer.Hand));
        Assert.Equal(sanity, gc.State.Players.Select(p => p.Sanity));
        Assert.Equal(hand, scene.Cards.GetScroller("Local.Hand").elements.Select(o => o.GetComponent<CardScript>().gameCard.Card.Name));
        Assert.NotNull(gc.State.RemotePlayer.AI);
        EndTurn();
        Assert.True(gc.State.CurrentPlayer.IsLocalPlayer || gc.State.GameEnded);
    }

    PassAndPlay PassAndPlayScreen()
    {
        return Menu<PassAndPlay>((root, s) =>
        {
            s.p1 = Child<InputField>(root, "P1");
            s.p2 = Child<InputField>(root, "P2");
            s.Activer = Activer(root);
        });
    }

    [Fact]
    public void PassAndPlayHandsTheBoardToEachPlayerInTurn()
    {
        var screen = PassAndPlayScreen();
        Assert.Equal("Player1", screen.p1.text);
        Assert.False(screen.Activer.list[0].activeSelf);
        screen.p1.text = "Ann";
        screen.p2.text = "Bob";
        screen.StartBattleBoard();
        var gc = Ready();
        Assert.Equal("Common", scene.Board.activer.condition);
        Assert.Equal(new[] { "Ann", "Bob" }, gc.State.Players.Select(p => p.Name));
        var first = gc.State.CurrentPlayer;
        Assert.Equal(first.Name, scene.Board.localPlayerDisplay.playerText.text);

        EndTurn();
        Assert.NotSame(first, gc.State.CurrentPlayer);
        Assert.Same(gc.State.CurrentPlayer, gc.State.LocalPlayer);
        Assert.Equal(gc.State.LocalPlayer.Name, scene.Board.localPlayerDisplay.playerText.text);
        var hand = Names(gc.State.LocalPlayer.Hand);

        Restart();
        screen = PassAndPlayScreen();
        Assert.Equal("Bob", screen.p2.text);
        Assert.True(screen.Activer.list[0].activeSelf);
        screen.ResumeGame();
        gc = Ready();
        Assert.Equal(hand, Names(gc.State.CurrentPlayer.Hand));
    }

    [Fact]
    public void ConsoleLinesChangeTheGame()
    {
        AiScreen().StartEasy();
        var gc = Ready();
        var me = gc.State.CurrentPlayer;
        var sanity = me.Sanity;
        var hand = me.Hand.Count;

        scene.DevConsole.ConsoleInput("c Goon; c2 Follower; set san 3; att 4; cd20 Goon");
        Assert.True(scene.Settle());
        Assert.Equal(hand + 3, me.Hand.Count);
        Assert.Equal("Goon", me.Hand[hand].Card.Name);
        Assert.Equal(sanity + 3, me.Sanity);
        Assert.Equal(4, me.Attack);
        Assert.Equal(20, me.Discard.Count(c => c.Card.Name == "Goon"));
        Assert.Equal(me.Discard.Count, scene.Cards.GetScroller("Local.Discard").elements.Count);
        Assert.Equal(hand + 3, scene.Cards.GetScroller("Local.Hand").elements.Count);
        Assert.Equal((sanity + 3).ToString(), scene.Board.localPlayerDisplay.sanityText.text);

        scene.DevConsole.ConsoleInput("test_nullinput");
        Frame.Run(2);
        Assert.True(scene.IsMode("NullInputMode"));
    }

    [Fact]
    public void GalleryShowsEveryCardWithItsWriteup()
    {
        var root = Root("gallery");
        var cam = Child<Camera>(root, "Camera");
        cam.gameObject.tag = "MainCamera";
        var gallery = Child<CardGallery>(root, "Gallery");
        var zoom = Add<ZoomCameraHandler>(gallery.gameObject);
        gallery.cardPrefab = Go("CardArt", null);
        Add<MeshRenderer>(gallery.cardPrefab);
        Resources.Register("prefabs/CardArt", gallery.cardPrefab);
        var scroller = Child<StackScroller>(root, "Scroller");
        scroller.startLoc = Go("Start", scroller.gameObject).transform;
        scroller.endLoc = Go("End", scroller.gameObject).transform;
        scroller.endLoc.position = new Vector3(10, 0, 0);
        scroller.numLocs = 5;
        gallery.scroller = scroller;
        gallery.text = Text(root);
        gallery.writeup = Child<CardWriteup>(root, "Writeup");
        gallery.writeup.writeup = Child<TMPro.TextMeshProUGUI>(gallery.writeup.gameObject, "Text");
        root.SetActive(true);
        Frame.Run(3);

        var defs = new CardRepository().Load();
        Assert.Equal(defs.Count, scroller.elements.Count);
        var first = gallery.writeup.writeup.text;
        Assert.StartsWith(defs.OrderBy(d => d.Color).ThenBy(d => d.ConjuringCost).First().Name, first);
        Assert.Same(scroller.elements[0], zoom.target);
        gallery.ScrollRight();
        Assert.Same(scroller.elements[1], zoom.target);
        Assert.NotEqual(first, gallery.writeup.writeup.text);
        gallery.ScrollLeft();
        gallery.ScrollLeft();
        Assert.Same(scroller.elements[0], zoom.target);
    }

    // The settings screens, as the menu scene holds them with the music manager among its globals.
    sealed class Settings
    {
        public com.belvaro.MusicManager Music;
        public SettingUI Ui;
        public VolumeScript Volume;
        public NotificationSettingsUI Notifications;
        public GraphicsSettingsScript Graphics;
    }

    Settings SettingsScreens()
    {
        var s = new Settings();
        Menu<SettingUI>((root, ui) =>
        {
            s.Ui = ui;
            s.Music = Child<com.belvaro.MusicManager>(root, "Music");
            s.Music.source = Add<AudioSource>(s.Music.gameObject);
            s.Music.mixer = new UnityEngine.Audio.AudioMixer();
            ui.generalPanel = Go("General", root);
            ui.graphicsPanel = Go("Graphics", root);
            ui.notificationsPanel = Go("Notifications", root);
            ui.music = Child<Toggle>(root, "MusicToggle");
            ui.sfx = Child<Toggle>(root, "SfxToggle");
            s.Volume = Child<VolumeScript>(ui.generalPanel, "Volume");
            s.Volume.volumeSlider = Child<Slider>(ui.generalPanel, "Slider");
            s.Graphics = Child<GraphicsSettingsScript>(ui.graphicsPanel, "Graphics");
            s.Graphics.fullScreenToggle = Child<Toggle>(ui.graphicsPanel, "FullScreen");
            var box = s.Graphics.qualityScroller = Child<SelectScrollBox>(ui.graphicsPanel, "Quality");
            box.scrollRect = Child<ScrollRect>(box.gameObject, "Scroll");
            box.scrollRect.content = (RectTransform)Child<Image>(box.scrollRect.gameObject, "Content").transform;
            box.itemPrefab = Child<SelectScrollBoxItem>(Go("Prefabs", null), "Item");
            box.itemPrefab.text = Text(box.itemPrefab.gameObject);
            box.itemPrefab.toggle = Child<Toggle>(box.itemPrefab.gameObject, "Toggle");
            s.Notifications = Screen<NotificationSettingsUI>(ui.notificationsPanel, nav);
            s.Notifications.notifications = Child<Toggle>(ui.notificationsPanel, "On");
            s.Notifications.sound = Child<Toggle>(ui.notificationsPanel, "Sound");
            s.Notifications.vibration = Child<Toggle>(ui.notificationsPanel, "Vibration");
            s.Notifications.lights = Child<Toggle>(ui.notificationsPanel, "Lights");
            s.Notifications.notificationsPanel = Go("Options", ui.notificationsPanel);
        });
        return s;
    }

    [Fact]
    public void SettingsAreKeptAcrossRuns()
    {
        var s = SettingsScreens();
        Assert.True(s.Ui.generalPanel.activeSelf);
        Assert.True(s.Music.MusicOn);
        Assert.True(s.Ui.music.isOn);
        Assert.Equal(1f, s.Volume.volumeSlider.value);
        s.Ui.ShowGraphics();
        Frame.Run(1);
        Assert.Equal(QualitySettings.names.Length, s.Graphics.qualityScroller.scrollRect.content.childCount);
        s.Graphics.qualityScroller.SelectItem(1, true);
        s.Graphics.Apply();
        Assert.Equal(1, QualitySettings.GetQualityLevel());

        s.Ui.music.isOn = false;
        s.Ui.MusicChanged();
        s.Volume.OnVolumeSliderChange(0.25f);
        s.Ui.ShowNotifications();
        Assert.False(s.Ui.generalPanel.activeSelf);
        Assert.True(s.Notifications.notifications.isOn);
        s.Notifications.notifications.isOn = false;
        s.Notifications.vibration.isOn = false;
        s.Notifications.NotificatonsChanged();
        Assert.False(s.Notifications.notificationsPanel.activeSelf);
        s.Notifications.Apply();

        Restart();
        s = SettingsScreens();
        Assert.False(s.Music.MusicOn);
        Assert.False(s.Ui.music.isOn);
        Assert.True(s.Ui.sfx.isOn);
        Assert.Equal(0.25f, AudioListener.volume);
        Assert.Equal(0.25f, s.Volume.volumeSlider.value);
        s.Ui.ShowNotifications();
        Assert.False(s.Notifications.notifications.isOn);
        Assert.False(s.Notifications.vibration.isOn);
        Assert.True(s.Notifications.sound.isOn);
    }
}
