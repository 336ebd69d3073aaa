/*
 * Drives the game's Unity front end from xUnit tests. Each test builds a menu screen or a small
 * object tree, works it through clicks, console lines and frame steps, and then checks the board
 * views, the game model and what was saved. The constructor points persistent data at a fresh
 * temporary folder and calls Restart. Restart hooks scene loading so that loading "battleboard"
 * builds the board into the scene field, a name registered in scenes runs its builder, and any
 * other name only activates a root of that name. Tests that resume a game or keep settings call
 * Restart again partway through, over the same folder. Errors and exceptions logged during a test
 * are collected and fail the test in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CthulhuRealmsCore;
using qualenia.cardsystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static BoardScene;

public class BoardTests : IDisposable
{
    /// <summary>
    /// Null until a "battleboard" scene has loaded since the last Restart. Ready polls for it, and
    /// the resume test checks that it stays null when only the menu is shown.
    /// </summary>
    BoardScene scene;
    /// <summary>
    /// Recreated by each Restart and handed to every screen built by Menu or by a scene hook, so
    /// the screens of one run share one navigator.
    /// </summary>
    UiNavManager nav;
    /// <summary>
    /// Builders for scene names other than the board, keyed by scene name. A loaded scene whose
    /// name is not registered here only has its same-named root activated.
    /// </summary>
    readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

    /// <summary>
    /// A folder per test instance under the system temp path. The Guid in "N" format is 32 hex
    /// digits with no dashes, so no two instances share saved games.
    /// </summary>
    readonly string data = Path.Combine(Path.GetTempPath(), "board-tests-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// xUnit creates a new instance for each test, so every test starts with its own data folder,
    /// an empty error list and a first Restart.
    /// </summary>
    public BoardTests()
    {
        Frame.Reset();
        Application.persistentDataPath = data;
        Restart();
    }

    /// <summary>
    /// Filled by the log handler that Restart adds, and checked only in Dispose. A logged error
    /// therefore fails the test after the test's own asserts have passed.
    /// </summary>
    readonly List<string> errors = new List<string>();

    /// <summary>
    /// The folder is deleted and the data path cleared before the error assertion, so a test that
    /// logged an error still removes its temporary files.
    /// </summary>
    public void Dispose()
    {
        Frame.Reset();
        Directory.Delete(data, true);
        Application.persistentDataPath = null;
        Assert.True(errors.Count == 0, string.Join("\n", errors));
    }

    // The program starts again (prefs written at quit), with the battleboard scene built whenever it loads.
    void Restart()
    {
        // Writes the previous run's PlayerPrefs out before the reset, so the settings and
        // pass-and-play tests can read their values back after a Restart.
        PlayerPrefs.Save();
        Frame.Reset();
        // Cleared so that Ready waits for the board of the new run and does not return the
        // previous one.
        scene = null;
        // The handlers below read this field when a scene loads, so they pass on whichever
        // navigator the latest Restart created.
        nav = Nav();
        // Only Error and Exception entries are recorded, each as the message followed by its stack
        // trace. Warnings and plain log lines are ignored.
        Application.logMessageReceived += (m, st, t) => { if (t == LogType.Error || t == LogType.Exception) errors.Add(m + " " + st); };
        // The board is matched first. A scene name with no registered builder only has its root
        // activated; a registered name runs its builder instead.
        SceneManager.sceneLoaded += (s, m) =>
        {
            if (s.name == "battleboard")
                scene = Build(nav);
            else if (!scenes.ContainsKey(s.name))
                Root(s.name).SetActive(true);
            else
                scenes[s.name]();
        };
    }

    /// <summary>
    /// Builds a screen of type T on a root named "menu" and lets the caller wire its fields through
    /// setup while the root is still inactive. Only then is the root activated, so the fields are
    /// already set when the screen becomes active. Two frames run before the screen is returned,
    /// which gives it time to start before the test touches it.
    /// </summary>
    T Menu<T>(Action<GameObject, T> setup = null) where T : UiScreen
    {
        var root = Root("menu");
        var screen = Screen<T>(root, nav);
        setup?.Invoke(root, screen);
        root.SetActive(true);
        Frame.Run(2);
        return screen;
    }

    /// <summary>
    /// Gives a screen a GameObjectActiver whose list holds one inactive "Resume" object. The tests
    /// read list[0].activeSelf to learn whether the screen offered to resume a saved game.
    /// </summary>
    static GameObjectActiver Activer(GameObject root)
    {
        var a = Child<GameObjectActiver>(root, "Activer");
        a.list = new[] { Go("Resume", a.gameObject) };
        a.list[0].SetActive(false);
        a.DeactivateOnWake = false;
        return a;
    }

    /// <summary>
    /// The AI selection menu, with its activer and timer toggle wired up. The timer argument sets
    /// the toggle before the root is activated.
    /// </summary>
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
        // Waits, bounded by 2000, until the board scene exists and has a controller. Settle must
        // then succeed before the controller is returned.
        Assert.True(Frame.RunUntil(() => scene != null && scene.Board.gameController != null, 2000));
        Assert.True(scene.Settle());
        return scene.Board.gameController;
    }

    /// <summary>
    /// Every card is played first, so the "cards still in hand" message box never stops the turn.
    /// If the yes/no dialog still shows after two frames, for example for unspent sanity loss, it
    /// is answered Yes. The final Settle lets the opponent's turn finish. Callers then expect the
    /// local player to act again unless the game has ended.
    /// </summary>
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

    /// <summary>
    /// Card names kept in collection order, so two hands compare equal only if they hold the same
    /// cards in the same order.
    /// </summary>
    static string[] Names(IEnumerable<IGameCard> cards)
    {
        return cards.Select(c => c.Card.Name).ToArray();
    }

    [Fact]
    public void PlaysAgainstTheComputerAndSavesEachTurn()
    {
        // The timer toggle is ticked before StartEasy, which is why the board's timer is expected
        // to be active and in "ai" mode.
        AiScreen(timer: true).StartEasy();
        var gc = Ready();

        Assert.Equal("ai", scene.Board.timer.mode);
        Assert.True(scene.Board.timer.active);
        Assert.Equal("AI", scene.Board.activer.condition);
        Assert.Equal(new[] { "Player", "EasyAI" }, gc.State.Players.Select(p => p.Name));
        Assert.Same(gc.State.LocalPlayer, gc.State.Players[0]);
        Assert.True(scene.IsMode("StandardInputMode"));
        var hand = scene.Cards.GetScroller("Local.Hand").elements;
        // The hand scroller must hold exactly one view per card in the model's hand, in the same
        // order.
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
        // Listing the view in the Played scroller is not enough: the view must also be reparented
        // under that scroller's transform.
        Assert.Equal(card.transform.parent, scene.Cards.GetScroller("Played").transform);

        // with enough power, a card of the centre row can be acquired: it goes to the discard pile
        var row = scene.Cards.GetScroller("CenterRow").elements;
        row[0].GetComponent<FlexEventTrigger>().FireLeftClick();
        // Before mana is raised, the acquire button shows exactly when the controller says the
        // card can be acquired, whatever the answer is.
        Assert.Equal(gc.CanAcquireCard(row[0].GetComponent<CardScript>().gameCard), scene.AcquireButton.btn.activeSelf);
        // The console sets mana to 20. Standard input is then re-entered and settled before the
        // same card is clicked again, and the acquire button must now show.
        scene.DevConsole.ConsoleInput("set mana 20");
        scene.Board.standardInput();
        Assert.True(scene.Settle());
        var bought = row[0];
        bought.GetComponent<FlexEventTrigger>().FireLeftClick();
        Assert.True(scene.AcquireButton.btn.activeSelf);
        scene.AcquireButton.AcquireTarget();
        Assert.True(scene.Settle());
        Assert.Contains(bought, scene.Cards.GetScroller("Local.Discard").elements);
        // The bought card is gone from the centre row, yet the row still holds five views.
        Assert.Equal(5, row.Count);

        var turns = gc.State.Turn;
        EndTurn();
        // At least two turns pass, the local player's and the AI's, unless the game ends along the
        // way.
        Assert.True(gc.State.Turn >= turns + 2 || gc.State.GameEnded);
        Assert.True(gc.State.CurrentPlayer.IsLocalPlayer);
        // The log panel is activated before its text is compared with the controller's log.
        scene.GameLog.gameObject.SetActive(true);
        Assert.Equal(gc.GetGameLog(), scene.GameLog.logText.text);
        Assert.Contains("Game started", scene.GameLog.logText.text);
        // A fresh repository loads the game saved under the opponent's name, "EasyAI", after the
        // turn. Its local hand matches the live one, card for card.
        var saved = new GameStateRepository(true).Load("EasyAI");
        Assert.Equal(Names(gc.State.LocalPlayer.Hand), Names(saved.LocalPlayer.Hand));
    }

    [Fact]
    public void ResumesTheGameSavedAgainstTheComputer()
    {
        // The main menu's vs-AI entry starts a game directly, and this test expects a HardAI
        // opponent from it.
        Menu<MainSceneUI>((root, s) => s.versionText = Text(root)).StartVsAi();
        var gc = Ready();
        Assert.Equal("HardAI", gc.State.RemotePlayer.Name);
        var hand = Names(gc.State.LocalPlayer.Hand);
        var sanity = gc.State.Players.Select(p => p.Sanity).ToArray();

        // The game is left unfinished, and the program starts again over the same data folder with
        // the save still in it.
        Restart();
        var screen = AiScreen();
        // With a save present, choosing Hard does not load a board. After five frames scene is
        // still null and the Resume object is shown instead.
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
        // The resumed opponent gets an AI again. The EndTurn that follows checks that play comes
        // back to the local player or the game ends.
        Assert.NotNull(gc.State.RemotePlayer.AI);
        EndTurn();
        Assert.True(gc.State.CurrentPlayer.IsLocalPlayer || gc.State.GameEnded);
    }

    [Fact]
    public void WithoutFastForwardTheComputerMovesWhenAsked()
    {
        // Captured from the setup lambda so the test can reach the NextTurnSettings built on the
        // menu root.
        NextTurnSettings next = null;
        var screen = Menu<SelectAiScreen>((root, s) =>
        {
            s.Activer = Activer(root);
            s.enableTimerCheckbox = Child<Toggle>(root, "Timer");
            next = Child<NextTurnSettings>(root, "NextTurn");
            next.fastForward = Child<Toggle>(root, "FastForward");
        });
        Assert.False(next.fastForward.isOn);
        // The setting is changed the way the player would change it: the toggle is set, then
        // ValueChanged is called, all before the game starts.
        next.fastForward.isOn = true;
        next.ValueChanged();
        screen.StartEasy();
        // Either side may move first. The wait accepts AI input or standard input, with no
        // animation running, bounded by 3000.
        Assert.True(Frame.RunUntil(() => scene?.Board.gameController != null && !scene.Anims.IsAnimating && scene.IsMode("AiInputMode", "StandardInputMode"), 3000));
        // If the AI holds the turn, it is fast-forwarded so that the test reaches the local
        // player's turn.
        if (scene.IsMode("AiInputMode"))
            scene.Ai.FastForward();
        var gc = Ready();
        scene.Board.PlayAll();
        Assert.True(scene.Settle());
        // ForceEndTurn hands the turn to the AI without the confirmation that EndTurn can raise.
        scene.Board.ForceEndTurn();
        Assert.True(Frame.RunUntil(() => scene.IsMode("AiInputMode") && !scene.Anims.IsAnimating, 2000));
        var log = gc.GetGameLog();
        // A hundred frames pass without any change to the log. This shows the AI waits instead of
        // moving on its own.
        Frame.Run(100);
        Assert.Equal(log, gc.GetGameLog());
        // A single step: the log must change, and afterwards the board is again in AI input or the
        // turn has already come back to the local player.
        scene.Ai.ExecuteNextMove();
        Assert.True(Frame.RunUntil(() => scene.IsMode("AiInputMode") && !scene.Anims.IsAnimating || gc.State.CurrentPlayer.IsLocalPlayer, 2000));
        Assert.NotEqual(log, gc.GetGameLog());
        // The rest of the AI's turn is skipped so that the test ends with the board settled.
        scene.Ai.FastForward();
        Assert.True(scene.Settle());
    }

    [Fact]
    public void PilesOpenForViewingAndClose()
    {
        AiScreen().StartEasy();
        var gc = Ready();
        var show = scene.Board.showCardsHelper;
        // The deck is shown as copies, one per card in the local deck, and not as the pile's own
        // views.
        scene.Board.ShowLocalDeck();
        Assert.True(show.baseShow.activeSelf);
        var copies = show.scroller.elements.ToList();
        Assert.Equal(gc.State.LocalPlayer.Deck.Count, copies.Count);
        Assert.All(copies, c => Assert.True(c.GetComponent<CardScript>().IsCardCopy));
        // nullInput leaves the viewing mode. Five frames later the panel is hidden and every copy
        // is destroyed; a destroyed Unity object compares as false.
        scene.Board.nullInput();
        Frame.Run(5);
        Assert.False(show.baseShow.activeSelf);
        Assert.All(copies, c => Assert.False(c));

        scene.Board.standardInput();
        // Twenty Goons go to the discard pile, so it holds enough views for index 3 to exist.
        scene.DevConsole.ConsoleInput("cd20 Goon");
        Assert.True(scene.Settle());
        var pile = scene.Cards.GetScroller("Local.Discard");
        scene.Board.ShowLocalDiscard();
        Frame.Run(10);
        // The discard pile is shown with its own views, not copies. The show scroller holds the
        // same objects, and after ten frames the fourth view sits on the scroller's slot 3.
        Assert.Equal(pile.elements, show.scroller.elements);
        Assert.InRange(Vector3.Distance(show.scroller.GetLoc(3).position, pile.elements[3].transform.position), 0, 0.01f);
        // ZoomOut empties the show scroller and puts each view back on its own slot in the pile.
        show.ZoomOut();
        Frame.Run(10);
        Assert.Empty(show.scroller.elements);
        Assert.InRange(Vector3.Distance(pile.GetLoc(3).position, pile.elements[3].transform.position), 0, 0.01f);
    }

    [Fact]
    public void ShufflingShakesTheDeckAndPutsItBack()
    {
        AiScreen().StartEasy();
        Ready();
        var deck = scene.Shuffle.target.transform;
        var home = deck.position;
        var heights = new HashSet<float>();
        // The deck's height is recorded every frame. More than two distinct heights means the deck
        // moved up and down, not through a single step.
        Frame.Updating += () => heights.Add(deck.position.y);
        EndTurn();
        EndTurn();
        Assert.True(heights.Count > 2);
        // After the shaking, the deck must be back exactly at its starting position.
        Assert.Equal(home, deck.position);
    }

    [Fact]
    public void HandWithoutScrollTimePlacesItsCardsAtOnce()
    {
        AiScreen().StartEasy();
        var gc = Ready();
        var hand = scene.Cards.GetScroller("Local.Hand");
        // With a scroll time of zero, every view must already sit on its slot right after Settle,
        // within 0.01 units.
        hand.scrollTime = 0;
        scene.Board.PlayCard(gc.State.LocalPlayer.Hand[0]);
        Assert.True(scene.Settle());
        for (var i = 0; i < hand.elements.Count; i++)
            Assert.InRange(Vector3.Distance(hand.GetLoc(i).position, hand.elements[i].transform.position), 0, 0.01f);
    }

    // A deferred animation added in debug mode, and a stack animation of a card that no scroller holds yet.
    [Fact]
    public void DeferredAnimationRunsInDebugModeAndAStackTakesACardWithoutParent()
    {
        var root = Root("Anims");
        var anims = Child<QualeniaAnimController>(root, "Controller");
        anims.debugAnim = true;
        var pile = Child<PileScroller>(root, "Pile");
        pile.startLoc = Go("Loc", pile.gameObject).transform;
        root.SetActive(true);
        var ran = false;
        // Defer wraps a factory, so the inner Action exists only once the deferred step runs. ran
        // becomes true only if that happened within two frames.
        anims.Add(qualenia.cardsystem.Animations.Defer(() => qualenia.cardsystem.Animations.Action(() => ran = true)));
        Frame.Run(2);
        Assert.True(ran);

        var card = Go("Card");
        // The card has no parent. The stack animation is built and given the card with null second
        // arguments, and starting it must still add the card as the pile's only element.
        var stack = new StackCardAnim(pile, null);
        stack.SetCard(card, null);
        stack.Start();
        Assert.Equal(new[] { card }, pile.elements);
    }

    /// <summary>
    /// Two name fields and the resume activer. It is called again after Restart to check that the
    /// names and the saved game were kept.
    /// </summary>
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
        // On a first run the first name defaults to "Player1", and no saved game is offered.
        Assert.Equal("Player1", screen.p1.text);
        Assert.False(screen.Activer.list[0].activeSelf);
        screen.p1.text = "Ann";
        screen.p2.text = "Bob";
        screen.StartBattleBoard();
        var gc = Ready();
        // With two human players, the board's activer condition is "Common", whereas a game
        // against the computer gets "AI".
        Assert.Equal("Common", scene.Board.activer.condition);
        Assert.Equal(new[] { "Ann", "Bob" }, gc.State.Players.Select(p => p.Name));
        var first = gc.State.CurrentPlayer;
        Assert.Equal(first.Name, scene.Board.localPlayerDisplay.playerText.text);

        // the first player makes the other discard a card before the other's turn
        scene.DevConsole.ConsoleInput("c The King in Yellow");
        EndTurn();
        Assert.NotSame(first, gc.State.CurrentPlayer);
        // In pass and play the local player follows the turn, so the bottom display shows the
        // other player's name.
        Assert.Same(gc.State.CurrentPlayer, gc.State.LocalPlayer);
        Assert.Equal(gc.State.LocalPlayer.Name, scene.Board.localPlayerDisplay.playerText.text);
        // The other player's turn opens with the forced discard and its "Discard 1 Cards" prompt.
        Assert.True(scene.IsMode("SelectCardInputMode"));
        Assert.Equal("Discard 1 Cards", scene.Board.selectCardInputMode.textDesc.text);
        var card = gc.State.LocalPlayer.Hand[0];
        View(card).GetComponent<FlexEventTrigger>().FireLeftClick();
        scene.Board.selectCardInputMode.Select();
        Assert.True(scene.Settle());
        Assert.True(scene.IsMode("StandardInputMode"));
        Assert.Equal(CardLocation.DiscardPile, card.Location);
        var hand = Names(gc.State.LocalPlayer.Hand);

        // After Restart the second name comes back, the Resume object shows, and resuming brings
        // back the hand left after the discard.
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
        AiScreen(timer: true).StartEasy();
        var gc = Ready();
        var me = gc.State.CurrentPlayer;
        var sanity = me.Sanity;
        var hand = me.Hand.Count;

        // Lines separated by semicolons run in order. The asserts show the effect: one Goon and
        // two Followers join the hand, so it grows by three with the Goon first; sanity rises by
        // three; attack becomes 4; the discard pile ends with twenty Goons. The views and the
        // sanity text must follow the model.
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

        // The forced discard of one card offers no cancel button, and the chosen card's view moves
        // into the discard scroller.
        scene.DevConsole.ConsoleInput("discard");
        Frame.Run(2);
        var select = scene.Board.selectCardInputMode;
        Assert.True(scene.IsMode("SelectCardInputMode"));
        Assert.Equal("Discard 1 Cards", select.textDesc.text);
        Assert.False(select.cancelButton.gameObject.activeSelf);
        var card = me.Hand[0];
        View(card).GetComponent<FlexEventTrigger>().FireLeftClick();
        select.Select();
        Assert.True(scene.Settle());
        Assert.Equal(CardLocation.DiscardPile, card.Location);
        Assert.Contains(View(card), scene.Cards.GetScroller("Local.Discard").elements);

        scene.DevConsole.ConsoleInput("timer; add_time; playevent RemoteAttack; test_status");
        Assert.True(scene.Settle());
        Frame.Run(60);
        // After the timer and add_time lines and 60 frames, between 20 and 25 seconds of the turn
        // timer must remain.
        Assert.InRange((scene.Board.timer.endTime - DateTime.UtcNow).TotalSeconds, 20, 25);
        Assert.Contains("RemoteAttack", scene.Played);
        // test_status puts "Hello" into the AI status text.
        Assert.Equal("Hello", scene.Ai.statusText.text.text);

        scene.DevConsole.ConsoleInput("test_nullinput");
        Frame.Run(2);
        Assert.True(scene.IsMode("NullInputMode"));
    }

    [Fact]
    public void GalleryShowsEveryCardWithItsWriteup()
    {
        // The gallery is built by hand, without a menu. The camera is tagged "MainCamera", and the
        // art prefab is registered under "prefabs/CardArt" so that a load by that path finds it.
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
        // Five slots spread between x 0 and x 10.
        scroller.endLoc.position = new Vector3(10, 0, 0);
        scroller.numLocs = 5;
        gallery.scroller = scroller;
        gallery.text = Text(root);
        gallery.writeup = Child<CardWriteup>(root, "Writeup");
        gallery.writeup.writeup = Child<TMPro.TextMeshProUGUI>(gallery.writeup.gameObject, "Text");
        root.SetActive(true);
        Frame.Run(3);

        var defs = new CardRepository().Load();
        // The gallery holds exactly one view per card definition.
        Assert.Equal(defs.Count, scroller.elements.Count);
        var first = gallery.writeup.writeup.text;
        // The first writeup belongs to the first card by colour, then by conjuring cost, and
        // starts with its name.
        Assert.StartsWith(defs.OrderBy(d => d.Color).ThenBy(d => d.ConjuringCost).First().Name, first);
        Assert.Same(scroller.elements[0], zoom.target);
        gallery.ScrollRight();
        Assert.Same(scroller.elements[1], zoom.target);
        Assert.NotEqual(first, gallery.writeup.writeup.text);
        gallery.ScrollLeft();
        // Two steps left from index 1 stop at index 0 instead of wrapping around to the end.
        gallery.ScrollLeft();
        Assert.Same(scroller.elements[0], zoom.target);
        var writeups = new HashSet<string>();
        // One right step per definition collects every writeup, and all of them must differ. The
        // last steps leave the last view as the zoom target, so scrolling right also stops at the
        // end.
        for (var i = 0; i < defs.Count; i++, gallery.ScrollRight())
            writeups.Add(gallery.writeup.writeup.text);
        Assert.Equal(defs.Count, writeups.Count);
        Assert.Same(scroller.elements.Last(), zoom.target);
        Assert.Contains("Nexus: Blocks other locations from attack", string.Join("", writeups));
    }

    [Fact]
    public void GalleryButtonsCountTheCards()
    {
        var buttons = new Dictionary<string, Button>();
        Text text = null;
        Menu<CardGalleryUI>((root, s) =>
        {
            // The gallery's fields are private, so they are set through reflection. Each string
            // must match a declared field name exactly, or GetField returns null.
            void Set(string field, object value) => typeof(CardGalleryUI).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(s, value);
            foreach (var f in new[] { "m_coreSetButton", "m_allButton", "m_nextButton", "m_previusButton" })
                Set(f, buttons[f] = Button(root, f));
            Set("m_cardText", text = Text(root));
        });
        buttons["m_nextButton"].onClick.Invoke();
        // One "next" moves to card 2 of 50. Next then previous goes to 3 and back to 2.
        Assert.Equal("2/50", text.text);
        buttons["m_nextButton"].onClick.Invoke();
        buttons["m_previusButton"].onClick.Invoke();
        Assert.Equal("2/50", text.text);
        // From 2, two steps back stop at 1, so the counter never goes below the first card. One
        // "next" then gives 2 again.
        buttons["m_previusButton"].onClick.Invoke();
        buttons["m_previusButton"].onClick.Invoke();
        Assert.Equal("1/50", text.text);
        buttons["m_nextButton"].onClick.Invoke();
        Assert.Equal("2/50", text.text);
    }

    [Fact]
    public void ConsoleTogglesDownsamplingAndFreesItsTexture()
    {
        DownsampleCamera down = null;
        var menu = Menu<MainSceneUI>((root, s) =>
        {
            s.versionText = Text(root);
            down = Child<DownsampleCamera>(root, "Downsample");
            down.cam = Child<Camera>(root, "Camera");
            down.destObject = Go("Dest", root);
            down.quad = Go("Quad", root);
            Add<MeshRenderer>(down.quad);
        });
        // The texture held before any toggle. After two toggles and one frame, the old texture
        // must be destroyed and a new, live one in its place.
        var texture = down.texture;
        menu.Console_Downsample();
        menu.Console_Downsample();
        Frame.Run(1);
        Assert.False(texture);
        Assert.True(down.texture);
    }

    [Fact]
    public void CreditsScrollAndGoBack()
    {
        CreditsScreen credits = null;
        // Registered so that loading "credits" builds the screen. credits stays null until that
        // scene loads.
        scenes["credits"] = () =>
        {
            var root = Root("credits");
            credits = Screen<CreditsScreen>(root, nav);
            credits.text = Child<ScrollRect>(root, "Text");
            credits.speed = 0.1f;
            root.SetActive(true);
        };
        var menu = Menu<MainSceneUI>((root, s) => s.versionText = Text(root));
        Assert.Equal(QualeniaVersionNumber.Instance.ToString(), menu.versionText.text);
        // The current version must compare as earlier than 1.0.1.
        Assert.True(QualeniaVersionNumber.Instance.IsBefore(new QualeniaVersionNumber("1.0.1")));
        nav.PushScreen("credits");
        // Waits until the credits have begun to scroll, that is, the vertical position has dropped
        // below 1.
        Assert.True(Frame.RunUntil(() => credits != null && credits.text.verticalNormalizedPosition < 1, 1000));
        Assert.Equal("credits", SceneManager.GetActiveScene().name);
        // The credits end on their own, and the active scene becomes the unnamed one. The credits
        // screen is destroyed by then, and at least ten seconds of game time have passed.
        Assert.True(Frame.RunUntil(() => SceneManager.GetActiveScene().name == "", 2000));
        Assert.False(credits);
        Assert.True(Time.time >= 10);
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

    /// <summary>
    /// Wires the settings menu together with a music manager on the same root. It is called again
    /// after Restart to check what was kept.
    /// </summary>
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
            // The item prefab sits under its own "Prefabs" object, outside the menu root.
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
        // The quality list holds one item per Unity quality level. Choosing item 1 and applying
        // must set quality level 1.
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
        // Turning notifications off hides the panel of notification options.
        Assert.False(s.Notifications.notificationsPanel.activeSelf);
        s.Notifications.Apply();

        Restart();
        s = SettingsScreens();
        // After Restart: music is off while sound effects are still on, and 0.25 shows on both the
        // listener and the slider. Notifications and vibration stay off, and sound stays on.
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

    // Two one-second pieces of music take turns, also after a pause longer than a piece.
    [Fact]
    public void MusicGoesOnAfterAPause()
    {
        var root = Root("Globals");
        var music = Child<com.belvaro.MusicManager>(root, "Music");
        music.source = Add<AudioSource>(music.gameObject);
        music.mixer = new UnityEngine.Audio.AudioMixer();
        // Two clips named "A" and "B", each one second long.
        music.musicClips = new[] { "A", "B" }.Select(n => new com.belvaro.MusicInfo { clip = new AudioClip { name = n, length = 1 } }).ToArray();
        var heard = new List<string>();
        // Records every change of the playing clip's name, so heard lists the pieces in the order
        // they started.
        Frame.Updating += () => { if (heard.LastOrDefault() != music.source.clip?.name) heard.Add(music.source.clip?.name); };
        root.SetActive(true);
        // After ninety frames, two pieces have started.
        Frame.Run(90);
        Assert.Equal(2, heard.Count);

        music.Pause();
        Frame.Run(120);
        // During a pause of 120 frames, no new piece starts.
        Assert.Equal(2, heard.Count);
        music.UnPause();
        Frame.Run(60);
        // After the pause a third piece starts, and it is the first piece again, so the two keep
        // alternating.
        Assert.Equal(3, heard.Count);
        Assert.Equal(heard[0], heard[2]);
    }

    /// <summary>
    /// The board view of a model card. The cast requires that its ViewObject is a CardScript.
    /// </summary>
    GameObject View(IGameCard card)
    {
        return (card.ViewObject as CardScript).gameObject;
    }

    [Fact]
    public void EndingTheTurnAsksFirstWhenCardsOrCombatAreLeft()
    {
        AiScreen().StartEasy();
        var gc = Ready();
        var me = gc.State.LocalPlayer;

        // With cards in hand, ending the turn raises the message box. PopInputMode closes it, and
        // the turn goes on.
        scene.Board.EndTurn();
        Frame.Run(2);
        Assert.True(scene.IsMode("MsgBox"));
        Assert.Equal("You still have cards in hand. Do you really want to continue?", scene.MsgBox.text.text);
        scene.MsgBox.PopInputMode();
        Assert.True(scene.Settle());

        scene.Board.PlayAll();
        Assert.True(scene.Settle());
        Assert.Empty(scene.Cards.GetScroller("Local.Hand").elements);
        // With the hand empty but attack 3 unspent, the yes/no dialog asks instead. Answering No
        // keeps the turn with the local player.
        scene.DevConsole.ConsoleInput("att 3");
        scene.Board.EndTurn();
        Frame.Run(2);
        Assert.True(scene.YesNo.gameObject.activeSelf);
        Assert.Equal("You have unspent sanity loss. Do you want to end your turn?", scene.YesNo.text.text);
        scene.YesNo.NoButton.onClick.Invoke();
        Assert.True(scene.Settle());
        Assert.False(scene.YesNo.gameObject.activeSelf);
        var turn = me.TurnNumber;
        Assert.Same(me, gc.State.CurrentPlayer);

        scene.Board.EndTurn();
        Frame.Run(2);
        // Answering Yes ends the turn. Once the opponent has played, the local turn number is one
        // higher and the combat text reads "-".
        scene.YesNo.YesButton.onClick.Invoke();
        Assert.True(scene.Settle());
        Assert.Equal(turn + 1, me.TurnNumber);
        Assert.Equal("-", scene.Board.localPlayerDisplay.combatText.text);
    }

    [Fact]
    public void AttacksNeedTheRightTargetAndEnoughSanityLoss()
    {
        AiScreen().StartEasy();
        var gc = Ready();
        var them = gc.State.RemotePlayer;
        // Gives the opponent two locations. The views below are looked up by name in
        // them.Locations, so each name must occur exactly once.
        scene.DevConsole.ConsoleInput("col Arkham City; col Ruins");
        Assert.True(scene.Settle());
        var city = View(them.Locations.Single(c => c.Card.Name == "Arkham City"));
        var ruins = View(them.Locations.Single(c => c.Card.Name == "Ruins"));
        Assert.Contains(city, scene.Cards.GetScroller("Remote.Locations").elements);

        // With no attack, the player attack button stays hidden. With attack 4 it is still hidden,
        // because a sanctuary must fall first.
        scene.AttackPlayerButton.Activate();
        Assert.False(scene.AttackPlayerButton.attackBtn.activeSelf);
        scene.DevConsole.ConsoleInput("att 4");
        scene.AttackPlayerButton.Activate();
        Assert.False(scene.AttackPlayerButton.attackBtn.activeSelf);
        Assert.Equal("Must attack sanctuary first", scene.AttackPlayerButton.invalidText.text);
        // Ruins is rejected until the nexus falls. The city is rejected because 4 is not enough
        // sanity loss.
        scene.AttackButton.SetTarget(ruins);
        Assert.Equal("Must attack nexus first", scene.AttackButton.invalidText.text);
        scene.AttackButton.SetTarget(city);
        Assert.Equal("Need more sanity loss", scene.AttackButton.invalidText.text);
        Assert.False(scene.AttackButton.btn.activeSelf);

        scene.DevConsole.ConsoleInput("att 1");
        // After the next console line, re-entering standard input and clicking the city shows the
        // attack button with empty error text. The attack sends the city to the opponent's
        // discard.
        scene.Board.standardInput();
        Assert.True(scene.Settle());
        city.GetComponent<FlexEventTrigger>().FireLeftClick();
        Assert.True(scene.AttackButton.btn.activeSelf);
        Assert.Equal("", scene.AttackButton.invalidText.text);
        scene.AttackButton.AttackTarget();
        Assert.True(scene.Settle());
        Assert.Contains(city, scene.Cards.GetScroller("Remote.Discard").elements);

        // dragging: onto the sanctuary, then onto the opponent
        scene.DevConsole.ConsoleInput("att 6");
        // With the city gone, the only drop zone is the Ruins view, and dropping there discards
        // it.
        scene.Drag.SetupDropzones();
        Assert.Equal(new[] { ruins }, scene.Drag.handler.dropZones);
        scene.Drag.handler.activeDropZone = ruins;
        scene.Drag.HandleDrop();
        Assert.True(scene.Settle());
        Assert.Contains(ruins, scene.Cards.GetScroller("Remote.Discard").elements);
        var sanity = them.Sanity;
        var attack = gc.State.LocalPlayer.Attack;
        scene.Played.Clear();
        // With no location left, the only drop zone is the opponent's avatar. Dropping lowers
        // their sanity by exactly the current attack, for example 30 minus 6 gives 24. The display
        // follows, and "LocalAttack" is recorded once.
        scene.Drag.SetupDropzones();
        Assert.Equal(new[] { scene.Drag.remoteAvatar }, scene.Drag.handler.dropZones);
        scene.Drag.handler.activeDropZone = scene.Drag.remoteAvatar;
        scene.Drag.HandleDrop();
        Assert.True(scene.Settle());
        Assert.Equal(sanity - attack, them.Sanity);
        Assert.Equal(them.Sanity.ToString(), scene.Board.remotePlayerDisplay.sanityText.text);
        Assert.Equal(new[] { "LocalAttack" }, scene.Played);
    }

    // A card dragged through its trigger onto a drop zone and off it; then a drag that ends while the trigger's events are off.
    [Fact]
    public void DragOffADropZoneDropsNothingAndADragEndedWhileEventsAreOffLetsTheNextBegin()
    {
        var root = Root("drag");
        Child<Camera>(root, "Camera");
        var zone = Go("Zone", root);
        // Five units in front of the camera, so the pointer at the screen centre is over the zone
        // and the pointer at the corner is not.
        zone.transform.position = new Vector3(0, 0, 5);
        Add<MeshRenderer>(zone);
        Add<Collider>(zone);
        var drops = new List<string>();
        Serialized(Add<DropZone>(zone)).OnDrop.AddListener(o => drops.Add("zone"));
        var handler = Serialized(Child<DragHandler>(root, "Handler"));
        handler.dropZones = new[] { zone };
        var started = 0;
        handler.OnDragStarted.AddListener(o => started++);
        var card = Go("Card", root);
        Serialized(Add<DragTarget>(card)).onDrop.AddListener(() => drops.Add("card"));
        var trigger = Add<FlexEventTrigger>(card);
        // The trigger passes drag events on to the handler.
        trigger.triggers = new MonoBehaviour[] { handler };
        root.SetActive(true);

        var e = new UnityEngine.EventSystems.PointerEventData(null) { pointerDrag = card, position = new Vector2(UnityEngine.Screen.width / 2, UnityEngine.Screen.height / 2) };
        trigger.OnBeginDrag(e);
        trigger.OnDrag(e);
        Assert.Same(zone, handler.activeDropZone);
        // Moving to the screen corner leaves the zone: no zone is active, and neither the zone nor
        // the card reports a drop.
        e.position = Vector2.zero;
        trigger.OnDrag(e);
        Assert.Null(handler.activeDropZone);
        Assert.Empty(drops);

        // The first drag ends while the trigger's events are off. The next begin must still start
        // a drag, so the handler counts two starts.
        trigger.eventsEnabled = false;
        trigger.OnEndDrag(e);
        trigger.eventsEnabled = true;
        trigger.OnBeginDrag(e);
        trigger.OnEndDrag(e);
        Assert.Equal(2, started);
    }

    [Fact]
    public void SwipedTargetFollowsThePointer()
    {
        var swipe = Add<UiElementSwipeCatcher>(Go("Swipe"));
        swipe.targetObjectForMoving = Go("Target").transform;
        var e = new UnityEngine.EventSystems.PointerEventData(null);
        // The target follows the pointer's latest position and does not add up the moves: after
        // moves to x 10 and x 20, its local position is (20, 0, 0), not (30, 0, 0).
        swipe.OnPointerDown(e);
        e.position = new Vector2(10, 0);
        swipe.OnDrag(e);
        e.position = new Vector2(20, 0);
        swipe.OnDrag(e);
        Assert.Equal(new Vector3(20, 0, 0), swipe.targetObjectForMoving.localPosition);
    }

    [Fact]
    public void ReparenterWithoutTargetSwitchesItsOwnObject()
    {
        var a = Go("A");
        var b = Go("B");
        // Condition "a" maps to object A and "b" to object B. Both reparenters start as children
        // of A and share the same items.
        var items = new[] { "a", "b" }.Select(c => new ConditionalReparenter.ConditionalReparenterItem { condition = c, transform = (c == "a" ? a : b).transform }).ToArray();
        var first = Add<ConditionalReparenter>(Go("First", a));
        var second = Add<ConditionalReparenter>(Go("Second", a));
        first.items = second.items = items;
        // Switch with no target moves the reparenter's own object under B. The other reparenter
        // still reports condition "a".
        first.Switch();
        Assert.Same(b.transform, first.transform.parent);
        Assert.Equal("a", second.CurrentCondition);
    }

    [Fact]
    public void ArtTwiceAsWideAsItsFrameShowsItsMiddleHalf()
    {
        var art = Add<ImageAspectFill>(Go("Art"));
        art.texture = new Texture2D(200, 100);
        art.rectTransform.sizeDelta = new Vector2(100, 100);
        // A 200 by 100 texture in a 100 by 100 frame. The visible width is 100/200 = 0.5 of the
        // texture, centred so it starts at (1 − 0.5)/2 = 0.25, and the full height is shown.
        Assert.Equal(new Rect(0.25f, 0, 0.5f, 1), art.uvRect);
    }

    [Fact]
    public void AbilitiesAskForTheirTargetOrChoice()
    {
        AiScreen().StartEasy();
        var gc = Ready();
        var me = gc.State.LocalPlayer;
        scene.DevConsole.ConsoleInput("c Ghoul; c Initiate");
        Assert.True(scene.Settle());
        // Takes the second-to-last card in the hand, since Initiate was added after the Ghoul.
        // Single throws if that card is not a Ghoul.
        var ghoul = me.Hand.Single(c => c.Card.Name == "Ghoul" && c == me.Hand[me.Hand.Count - 2]);
        var initiate = me.Hand.Last();
        scene.Board.PlayCard(ghoul);
        Assert.True(scene.Settle());
        scene.Board.PlayCard(initiate);
        Assert.True(scene.Settle());

        // a targeted ability: the player picks the card, or cancels
        View(ghoul).GetComponent<FlexEventTrigger>().FireLeftClick();
        // The ability's index in AvailableAbilities is also the index of its button.
        var abjure = ghoul.AvailableAbilities.FindIndex(a => a is AbjureCardAbility);
        Assert.True(scene.AbilityButtons.abilityButtons[abjure].gameObject.activeSelf);
        scene.AbilityButtons.ActivateAbility(abjure);
        Frame.Run(2);
        Assert.True(scene.IsMode("SelectCardInputMode"));
        var select = scene.Board.selectCardInputMode;
        // While selecting, the select panel hangs under the top anchor. Cancel returns the board
        // to standard input without using the ability.
        Assert.Same(select.anchorTop.transform, select.selectCardPanel.transform.parent);
        select.Cancel();
        Assert.True(scene.Settle());
        Assert.True(scene.IsMode("StandardInputMode"));

        scene.AbilityButtons.ActivateAbility(abjure);
        Frame.Run(2);
        // The target is any valid card other than the Ghoul and the Initiate.
        var target = select.ValidTargets.First(c => c != ghoul && c != initiate);
        // Select stays disabled until a valid card is clicked. After that it is enabled and its
        // label names the card.
        Assert.False(select.selectButton.interactable);
        View(target).GetComponent<FlexEventTrigger>().FireLeftClick();
        Frame.Run(2);
        Assert.True(select.selectButton.interactable);
        Assert.Equal("Select " + target.Card.Name, select.selectButton.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        select.Select();
        Assert.True(scene.Settle());
        Assert.Equal(CardLocation.Abjured, target.Location);
        Assert.Contains(View(target), scene.Cards.GetScroller("Abjured").elements);

        // a choice: the player picks one of the two
        var mana = me.ConjuringPower;
        View(initiate).GetComponent<FlexEventTrigger>().FireLeftClick();
        scene.AbilityButtons.ActivateAbility(initiate.AvailableAbilities.FindIndex(a => a is ChoiceAbility));
        Frame.Run(2);
        Assert.True(scene.IsMode("SelectChoiceInputMode"));
        var choice = scene.AbilityInput.selectChoiceInputMode;
        Assert.Equal(2, choice.AbChoices.Length);
        choice.SelectChoice(0);
        Assert.True(scene.Settle());
        // Choice 0 raises conjuring power by two, and the mana text shows the new value.
        Assert.Equal(mana + 2, me.ConjuringPower);
        Assert.Equal(me.ConjuringPower.ToString(), scene.Board.localPlayerDisplay.manaText.text);
    }

    // A refresh ends what the top input mode started before starting it again; a sequence of modes enters, activates,
    // deactivates and exits each of them; replacing the top mode (on an empty stack too) exits it and enters the new one.
    [Fact]
    public void InputModesStartAndEndWhatTheyDoOnce()
    {
        var log = new List<string>();
        var v1 = new InputModeManager();
        // Push takes a factory that returns a disposable. Refresh disposes the current disposable
        // and then calls the factory again.
        v1.Push(() => { log.Add("on"); return UniRx.Disposable.Create(() => log.Add("off")); }, "mode");
        v1.Refresh();
        Assert.Equal(new[] { "on", "off", "on" }, log);

        log.Clear();
        // As the expected trace shows, the four actions are logged as "+" on activate, "-" on
        // deactivate, ">" on enter and "<" on exit.
        Func<string, IQualeniaInputMode> mode = n => InputModes.Create(n,
            Animations.Action(() => log.Add(n + "+")), Animations.Action(() => log.Add(n + "-")),
            Animations.Action(() => log.Add(n + ">")), Animations.Action(() => log.Add(n + "<")));
        var modes = Add<InputModeBehaviour>(Go("Modes"));
        modes.AnimController = Add<QualeniaAnimController>(modes.gameObject);
        modes.ReplaceTop(mode("x"));
        modes.Push(InputModes.Sequence(mode("a"), mode("b")));
        modes.ReplaceTop(mode("c"));
        Assert.True(Frame.RunUntil(() => !modes.AnimController.IsAnimating, 100));
        // Trace: x enters and activates. Pushing the sequence deactivates x, then enters a and b
        // and activates them in that order. Replacing the sequence deactivates and exits b before
        // a, in reverse order. Then c enters and activates. x, still below, is not activated
        // again.
        Assert.Equal("x> x+ x- a> b> a+ b+ b- a- b< a< c> c+", string.Join(" ", log));
    }

    [Fact]
    public void AWholeGamePlaysOutOnTheBoard()
    {
        AiScreen().StartEasy();
        var gc = Ready();
        // A separate HardAI picks the local player's moves, which go straight to the controller.
        // The loop runs for at most 200 turns and stops when the game ends.
        var brain = new ScriptableAI("HardAI");
        for (var turn = 0; turn < 200 && !gc.State.GameEnded; turn++)
        {
            var moves = brain.BeginTurn(gc);
            while (moves.MoveNext() && !gc.State.GameEnded)
            {
                // Null moves are skipped. After an EndTurnMove the loop breaks, and the next turn
                // asks the AI for new moves.
                if (moves.Current == null)
                    continue;
                gc.ExecuteMove(moves.Current);
                Assert.True(scene.Settle());
                if (moves.Current is EndTurnMove)
                    break;
            }
        }
        Assert.True(gc.State.GameEnded);
        Assert.True(scene.IsMode("WinInputMode"));
        // Views are compared by object name after sorting, so the order inside a pile doesn't
        // matter. Every model card must have its view in the matching scroller, and no other view
        // may be there.
        void Same(string scroller, IEnumerable<IGameCard> cards) =>
            Assert.Equal(cards.Select(View).OrderBy(o => o.name), scene.Cards.GetScroller(scroller).elements.OrderBy(o => o.name));
        foreach (var p in gc.State.Players)
        {
            var side = p.IsLocalPlayer ? "Local." : "Remote.";
            Same(side + "Hand", p.Hand);
            Same(side + "Deck", p.Deck);
            Same(side + "Discard", p.Discard);
            Same(side + "Locations", p.Locations);
        }
        Same("CenterRow", gc.State.Available);
        Same("Abjured", gc.State.Abjured);
    }

    /// <summary>
    /// Runs once for each value: conceding must end in a loss, and an 80-point attack on the player
    /// must end in a win.
    /// </summary>
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheGameEndsOnTheWinOrLossScreen(bool concede)
    {
        AiScreen(timer: true).StartEasy();
        var gc = Ready();
        if (concede)
        {
            scene.Board.Concede();
            scene.YesNo.YesButton.onClick.Invoke();
        }
        else
        {
            scene.DevConsole.ConsoleInput("att 80");
            scene.Board.AttackPlayer();
        }
        Assert.True(scene.Settle());
        Assert.True(gc.State.GameEnded);
        Assert.True(scene.IsMode("WinInputMode"));
        var win = (WinInputMode)scene.Board.inputModes["WinInputMode"];
        Assert.Equal(concede ? "You have lost..." : "You have won!", win.winTextCommon.text);
        Assert.Equal("Common", win.activer.condition);
        // A finished game leaves no save under the opponent's name.
        Assert.Null(new GameStateRepository(true).Load("EasyAI"));
        Frame.Run(2);
        // Within two frames of the end, the turn timer is destroyed.
        Assert.False(scene.Board.timer);
        scene.Board.LeaveBattleboard();
        // Leaving the board returns to the unnamed scene, and the board object is destroyed.
        Assert.True(Frame.RunUntil(() => SceneManager.GetActiveScene().name == "", 1000));
        Assert.False(scene.Board);
    }

    [Fact]
    public void EventsOnTheBoardShowTheirTextOverTheTarget()
    {
        AiScreen().StartEasy();
        var gc = Ready();
        var them = gc.State.RemotePlayer;
        var avatar = scene.Board.remotePlayerDisplay.avatar.gameObject;
        // A discard counter of 2 shows a floating "-2" over the remote avatar. That text is gone
        // within 60 frames after settling, while the discard info stays visible with the same
        // value.
        them.SetPlayerVar(PlayerVariable.DiscardCounter, 2, null);
        Frame.Run(1);
        var text = avatar.GetComponentInChildren<TextAnim>();
        Assert.Equal("-2", text.text.text);
        Assert.True(scene.Settle());
        Frame.Run(60);
        Assert.False(text);
        Assert.True(scene.Board.remotePlayerDisplay.discardInfoCanvas.enabled);
        Assert.Equal("-2", scene.Board.remotePlayerDisplay.discardInfoValue.text);

        scene.Played.Clear();
        // Sanity set to -12, together with the player display test, records three names in Played,
        // in the listed order.
        them.SetPlayerVar(PlayerVariable.Sanity, -12, null);
        scene.BoardConsole.TestPlayerDisplay();
        Assert.True(scene.Settle());
        Assert.Equal(new[] { "LocalAttackBig", "RemoteAttack", "RemoteAttackBig" }, scene.Played);
    }
}
