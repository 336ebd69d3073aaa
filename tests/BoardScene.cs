// Test helper: makes the objects of the battle board scene (and of the screens before it) the way the scene
// holds them, on the engine stand-in; the editor's serialised values are filled in as the engine fills them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.CthulhuRealms.UI.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Build returns one instance whose fields hold the scene's main parts; Settle, IsMode and CardIn
/// then read the board's state through them. Played collects, in order, the names of the attack
/// event animations that have performed.
/// </summary>
public sealed class BoardScene
{
    /// <summary>
    /// The card system's piles, each made as a PileScroller under CardSystem in this order; the
    /// index becomes the x of its start point, so "Played" starts at 0 and "Box.Abjured" at 13.
    /// Build and CardIn find piles by these names.
    /// </summary>
    public static readonly string[] Scrollers =
    {
        "Played", "Local.Deck", "Local.Hand", "Local.Discard", "Local.Locations", "Remote.Deck", "Remote.Hand",
        "Remote.Discard", "Remote.Locations", "CenterRow", "Initiates", "Abjured", "Box", "Box.Abjured"
    };

    public BattleBoard Board;
    public BattleBoardScreen BoardScreen;
    public QualeniaCardSystem Cards;
    public QualeniaAnimController Anims;
    public BattleBoardAi Ai;
    public BattleBoardConsole BoardConsole;
    public qualenia.cardsystem.Console DevConsole;
    public CardEventAnimator Events;
    public YesNoDialog YesNo;
    public MsgBoxScript MsgBox;
    public PlayCardButton PlayButton;
    public AcquireCardButton AcquireButton;
    public AttackCardButton AttackButton;
    public AttackPlayerButtonScript AttackPlayerButton;
    public AbilityButtons AbilityButtons;
    public AbilityInput AbilityInput;
    public DragToAttackScript Drag;
    public GameLogUI GameLog;
    public QualeniaShuffleAnim Shuffle;
    public List<string> Played = new List<string>();

    // The editor's serialised defaults: arrays and lists empty, events and [Serializable] classes made, strings "".
    public static T Serialized<T>(T o) where T : class
    {
        // Walks from the object's own type up through its base types and stops at the first one
        // from the engine's assembly, so only the game's declared fields get the defaults.
        for (var t = o.GetType(); t != null && t.Assembly != typeof(UnityEngine.Object).Assembly; t = t.BaseType)
        {
            foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                // Skipped: [NonSerialized] or readonly fields, fields already holding a value (so
                // initialisers and earlier assignments are kept), and private fields without
                // [SerializeField].
                if (f.IsNotSerialized || f.IsInitOnly || f.GetValue(o) != null || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))
                    continue;
                var ft = f.FieldType;
                // Strings become "", arrays become empty arrays of their element type, and List<>
                // fields become empty lists. A non-abstract [Serializable] class that is not an
                // engine object and has a parameterless constructor becomes a new instance filled
                // the same way. Other types, value types and engine objects among them, are left
                // as they are.
                if (ft == typeof(string))
                    f.SetValue(o, "");
                else if (ft.IsArray)
                    f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(o, Activator.CreateInstance(ft));
                else if (ft.IsClass && !ft.IsAbstract && ft.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(o, Serialized(Activator.CreateInstance(ft)));
            }
        }
        return o;
    }

    public static GameObject Go(string name, GameObject parent = null)
    {
        var go = new GameObject(name);
        // With worldPositionStays false the new object's local position, zero here, is kept, so it
        // sits at the parent's position.
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        return go;
    }

    public static T Add<T>(GameObject go) where T : Component
    {
        return go.AddComponent<T>();
    }

    public static T Child<T>(GameObject parent, string name) where T : Component
    {
        return Add<T>(Go(name, parent));
    }

    // An inactive root: its scripts wake when Activate is called, after their fields are set, as in a loaded scene.
    public static GameObject Root(string name)
    {
        var root = Go(name);
        root.SetActive(false);
        Add<EventSystem>(Go("EventSystem", root));
        return root;
    }

    public static UiNavManager Nav()
    {
        var nav = Serialized(new UiNavManager());
        nav.fadeInTime = nav.fadeOutTime = 0.05f;
        return nav;
    }

    public static T Screen<T>(GameObject root, UiNavManager nav) where T : UiScreen
    {
        // The screen's GameObject is named after its type, for example "BattleBoardScreen", and
        // gets the shared nav manager.
        var s = Child<T>(root, typeof(T).Name);
        s.navManager = nav;
        return s;
    }

    public static Text Text(GameObject parent, string name = "Text")
    {
        return Child<Text>(parent, name);
    }

    public static Button Button(GameObject parent, string name)
    {
        var b = Child<Button>(parent, name);
        // Each button gets a TextMeshProUGUI child named "Label".
        Child<TextMeshProUGUI>(b.gameObject, "Label");
        return b;
    }

    static QualeniaInputMode Mode(GameObject board, string name)
    {
        return Mode<QualeniaInputMode>(board, name);
    }

    static T Mode<T>(GameObject board, string name) where T : QualeniaInputMode
    {
        var m = Child<T>(board, name);
        // Each mode has its own GameObjectActiver with DeactivateOnWake off, the same setting
        // Build gives the board's activer.
        m.activer = Add<GameObjectActiver>(m.gameObject);
        m.activer.DeactivateOnWake = false;
        return m;
    }

    static PlayerDisplay Display(GameObject parent, string name)
    {
        // A player's panel: five Texts named after what they show, the avatar renderer, and a
        // discard canvas with its own Value text.
        var d = Child<PlayerDisplay>(parent, name);
        d.combatText = Text(d.gameObject, "Combat");
        d.manaText = Text(d.gameObject, "Mana");
        d.sanityText = Text(d.gameObject, "Sanity");
        d.playerText = Text(d.gameObject, "Name");
        d.playerLvl = Text(d.gameObject, "Level");
        d.avatar = Child<MeshRenderer>(d.gameObject, "Avatar");
        d.discardInfoCanvas = Child<Canvas>(d.gameObject, "DiscardInfo");
        d.discardInfoValue = Text(d.discardInfoCanvas.gameObject, "Value");
        return d;
    }

    static QualeniaBaseScroller Scroller(GameObject parent, string name, int i)
    {
        // The start point sits at x = i, one unit apart per pile, and cards are offset by 0.1 on
        // z; the scroll time is 0.05.
        var s = Child<PileScroller>(parent, name);
        s.startLoc = Go("Loc", s.gameObject).transform;
        s.startLoc.position = new Vector3(i, 0, 0);
        s.offset = new Vector3(0, 0, 0.1f);
        s.scrollTime = 0.05f;
        return s;
    }

    // A prefab as the editor keeps it: out of the scene, copied by Instantiate.
    static GameObject Prefab(string path, Action<GameObject> build)
    {
        // Named after the last path part, so "prefabs/Card" gives "Card". It is built while
        // inactive, registered with Resources under the full path, then activated. It is not under
        // the scene root, so the root's activation does not touch it.
        var go = Go(path.Split('/').Last());
        go.SetActive(false);
        build(go);
        Resources.Register(path, go);
        go.SetActive(true);
        return go;
    }

    static GameObject TextPrefab(string path)
    {
        return Prefab(path, go =>
        {
            // A fading text: a CanvasGroup for alpha and a Text child, with the fade-in, hold and
            // fade-out times all at 0.05.
            var anim = Add<TextAnim>(go);
            anim.alphaGroup = Add<CanvasGroup>(go);
            anim.text = Text(go);
            anim.fadeInTime = anim.holdTime = anim.fadeOutTime = 0.05f;
        });
    }

    static QualeniaSeqAnim Anim(GameObject parent, string name)
    {
        return Child<QualeniaSeqAnim>(parent, name);
    }

    // The battleboard scene, built when the engine loads it.
    public static BoardScene Build(UiNavManager nav)
    {
        // The card prefab is made first because the board and the card list helper both take it.
        var s = new BoardScene();
        var root = Root("battleboard");

        var card = Prefab("prefabs/Card", go =>
        {
            Add<MeshRenderer>(go);
            var cs = Add<CardScript>(go);
            cs.glow = Add<PrefabManager>(go);
            cs.particles = Go("Particles", go);
            Add<FlexEventTrigger>(go);
        });

        s.Anims = Child<QualeniaAnimController>(root, "AnimController");
        s.Anims.IsPrimary = true;

        var boardGo = Go("BattleBoard", root);
        s.Board = Add<BattleBoard>(boardGo);
        s.Board.cardPrefab = card;
        s.Board.narratorAudioSource = Add<AudioSource>(boardGo);
        s.Board.activer = Add<GameObjectActiver>(boardGo);
        s.Board.activer.DeactivateOnWake = false;

        s.BoardScreen = Screen<BattleBoardScreen>(root, nav);

        s.Cards = Child<QualeniaCardSystem>(root, "CardSystem");
        for (var i = 0; i < Scrollers.Length; i++)
            Scroller(s.Cards.gameObject, Scrollers[i], i);
        s.Board.cardSystem = s.Cards;
        s.Shuffle = Child<QualeniaShuffleAnim>(root, "DeckShuffle");
        // The shuffle aims at the Local.Deck pile, found by name. The true argument includes
        // inactive objects, which every pile is while the root is inactive. Its Base child is then
        // placed at that pile's position.
        s.Shuffle.target = s.Cards.GetComponentsInChildren<QualeniaBaseScroller>(true).First(x => x.name == "Local.Deck").gameObject;
        Go("Base", s.Shuffle.gameObject).transform.position = s.Shuffle.target.transform.position;
        s.Shuffle.shuffleMaxDelta = new Vector3(0, 0.5f, 0);
        s.Shuffle.duration = 0.05f;
        // Only a Shuffled move has an animation here.
        s.Board.moveAnims = new[] { new MoveAnims { reason = CthulhuRealmsCore.MoveReason.Shuffled, anim = s.Shuffle } };

        var ui = Go("UI", root);
        s.Board.localPlayerDisplay = Display(ui, "LocalPlayer");
        s.Board.remotePlayerDisplay = Display(ui, "RemotePlayer");

        var show = Child<ShowCardListScript>(ui, "ShowCards");
        show.prefab = card;
        show.baseShow = Go("Base", show.gameObject);
        // The show list's pile uses index 20, so its start is at x = 20, past the 14 board piles
        // at 0 to 13.
        show.scroller = Scroller(show.gameObject, "ShowList", 20);
        s.Board.showCardsHelper = show;

        s.YesNo = Child<YesNoDialog>(ui, "YesNo");
        s.YesNo.YesButton = Button(s.YesNo.gameObject, "Yes");
        s.YesNo.NoButton = Button(s.YesNo.gameObject, "No");
        s.YesNo.text = Child<TextMeshProUGUI>(s.YesNo.gameObject, "Text");
        s.Board.yesNoDialog = s.YesNo;
        s.YesNo.gameObject.SetActive(false);

        var timer = Child<TurnTimer>(ui, "Timer");
        Add<CanvasGroup>(timer.gameObject);
        timer.board = s.Board;
        timer.timerText = Text(timer.gameObject);
        timer.timerHolder = Child<Image>(timer.gameObject, "Holder");
        timer.timerActiveCircle = Child<Image>(timer.gameObject, "Circle");
        // The add-time effect is its own prefab, built like the card one and taken by the timer.
        timer.addTimePrefab = Prefab("prefabs/AddTime", go =>
        {
            var add = Add<AddTimeManager>(go);
            add.value = Add<Text>(go);
            add.rt = (RectTransform)go.transform;
        });
        s.Board.timer = timer;

        // input modes: children of the board, found by name
        Mode(boardGo, "NullInputMode");
        Mode(boardGo, "RemoteWaitForInputMode");
        var aiMode = Mode(boardGo, "AiInputMode");

        var std = Mode<StandardInputMode>(boardGo, "StandardInputMode");
        std.playAllBtn = Go("PlayAll", std.gameObject);
        std.endTurnBtn = Go("EndTurn", std.gameObject);
        std.remotePlayerGlow = Go("RemoteGlow", std.gameObject);
        // The hand pile is looked up by name in the same way as the deck, inactive objects
        // included.
        std.localHandScroller = s.Cards.GetComponentsInChildren<QualeniaBaseScroller>(true).First(x => x.name == "Local.Hand");

        s.PlayButton = Child<PlayCardButton>(ui, "PlayCard");
        s.PlayButton.btn = Go("Button", s.PlayButton.gameObject);
        // Each card action button has its own Button child, hidden at first.
        s.PlayButton.btn.SetActive(false);
        s.AcquireButton = Child<AcquireCardButton>(ui, "AcquireCard");
        s.AcquireButton.btn = Go("Button", s.AcquireButton.gameObject);
        s.AcquireButton.btn.SetActive(false);
        s.AttackButton = Child<AttackCardButton>(ui, "AttackCard");
        s.AttackButton.btn = Go("Button", s.AttackButton.gameObject);
        s.AttackButton.btn.SetActive(false);
        s.AttackButton.invalidText = Text(s.AttackButton.gameObject);
        s.AttackPlayerButton = Child<AttackPlayerButtonScript>(ui, "AttackPlayer");
        s.AttackPlayerButton.board = s.Board;
        s.AttackPlayerButton.attackBtn = Go("Button", s.AttackPlayerButton.gameObject);
        s.AttackPlayerButton.attackText = Text(s.AttackPlayerButton.gameObject, "AttackText");
        s.AttackPlayerButton.invalidText = Text(s.AttackPlayerButton.gameObject, "InvalidText");
        // Activating the standard mode also calls the attack-player button's Activate.
        std.OnActivated.AddListener(s.AttackPlayerButton.Activate);

        var icons = Child<AbilityIconScript>(ui, "Icons");
        // Five icon fields share one icon prefab; only the choice icon has its own, with children
        // A and B.
        icons.imageIcon = icons.abjureIcon = icons.acquireAbjuredIcon = icons.destroyLocationIcon = icons.abjureEffect =
            Prefab("prefabs/Icon", go => Add<Image>(go));
        icons.choiceIcon = Prefab("prefabs/ChoiceIcon", go =>
        {
            Add<Image>(go);
            Child<Image>(go, "A");
            Child<Image>(go, "B");
        });

        var select = Mode<SelectCardInputMode>(boardGo, "SelectCardInputMode");
        select.cardSystem = s.Cards;
        select.textDesc = Child<TextMeshProUGUI>(select.gameObject, "Desc");
        select.selectButton = Button(select.gameObject, "Select");
        select.cancelButton = Button(select.gameObject, "Cancel");
        select.selectCardPanel = Go("Panel", select.gameObject);
        select.anchorTop = Go("Top", select.gameObject);
        select.anchorBottom = Go("Bottom", select.gameObject);
        s.Board.selectCardInputMode = select;

        var choice = Mode<SelectChoiceInputMode>(boardGo, "SelectChoiceInputMode");
        choice.buttons = new[] { Button(choice.gameObject, "Choice0"), Button(choice.gameObject, "Choice1") };
        choice.fadeGroup = Add<CanvasGroup>(choice.gameObject);
        choice.cardImage = Child<RawImage>(choice.gameObject, "Card");
        choice.text = Text(choice.gameObject);
        choice.fadeTime = 0.05f;

        s.AbilityInput = Child<AbilityInput>(ui, "AbilityInput");
        s.AbilityInput.board = s.Board;
        s.AbilityInput.selectCardInputMode = select;
        s.AbilityInput.selectChoiceInputMode = choice;
        s.AbilityButtons = Child<AbilityButtons>(ui, "AbilityButtons");
        s.AbilityButtons.abilityInput = s.AbilityInput;
        s.AbilityButtons.icons = icons;
        s.AbilityButtons.abilityButtons = new[] { Button(s.AbilityButtons.gameObject, "Ab0"), Button(s.AbilityButtons.gameObject, "Ab1") };

        // what a click on a card does in each input state
        void Assign(QualeniaInputMode mode, string state, Action<GameObject> onClick)
        {
            // The assignment is a child of the mode named after the input state, such as
            // "CenterRow.Acquire". A left click reported by its ClickHandler passes the clicked
            // object to onClick, and that handler is the assignment's only flex event.
            var a = Child<QualeniaInputAssignment>(mode.gameObject, state);
            var click = Add<ClickHandler>(a.gameObject);
            click.LeftClick.AddListener(o => onClick(o));
            a.flexEvents = new MonoBehaviour[] { click };
        }
        Assign(std, "Local.Hand", s.PlayButton.SetTarget);
        Assign(std, "CenterRow.Acquire", s.AcquireButton.SetTarget);
        Assign(std, "Initiates.Acquire", s.AcquireButton.SetTarget);
        Assign(std, "Remote.Locations.Attackable", s.AttackButton.SetTarget);
        Assign(std, "Played.Activatable", s.AbilityButtons.SetTarget);
        // Both Selectable and Selected cards call the same SelectCard handler.
        Assign(select, "Selectable", select.SelectCard);
        Assign(select, "Selected", select.SelectCard);

        var win = Mode<WinInputMode>(boardGo, "WinInputMode");
        win.board = s.Board;
        win.winTextCommon = Child<TextMeshProUGUI>(win.gameObject, "Common");
        win.winTextCampaign = Text(win.gameObject, "Campaign");

        s.Drag = Child<DragToAttackScript>(ui, "DragToAttack");
        s.Drag.board = s.Board;
        s.Drag.handler = Add<DragHandler>(s.Drag.gameObject);
        s.Drag.remoteAvatar = s.Board.remotePlayerDisplay.avatar.gameObject;

        // The message box is made as an input mode with its own activer, but under UI rather than
        // the board.
        s.MsgBox = Mode<MsgBoxScript>(ui, "MsgBox");
        s.MsgBox.text = Text(s.MsgBox.gameObject);

        s.Events = Child<CardEventAnimator>(root, "CardEventAnimator");
        // Each attack animation gets an Event child whose perform adds the animation's name to
        // Played. The foreach variable is fresh on each iteration, so each listener adds its own
        // name.
        foreach (var n in new[] { "LocalAttack", "RemoteAttack", "LocalAttackBig", "RemoteAttackBig" })
            Child<QualeniaEventAnim>(Anim(s.Events.gameObject, n).gameObject, "Event").perform.AddListener(() => s.Played.Add(n));
        s.Events.winAnim = Anim(ui, "WinAnim");
        s.Events.loseAnim = Anim(ui, "LoseAnim");
        s.Events.manaPrefab = TextPrefab("prefabs/Mana");
        s.Events.combatPrefab = TextPrefab("prefabs/Combat");
        s.Events.gainSanityPrefab = TextPrefab("prefabs/Sanity");
        s.Events.discardPrefab = TextPrefab("prefabs/Discard");
        s.Events.textPrefab = TextPrefab("prefabs/Text");
        s.Events.textTarget = Child<Canvas>(ui, "TextTarget");
        s.Events.localPlayerDisplay = s.Board.localPlayerDisplay;
        s.Events.remotePlayerDisplay = s.Board.remotePlayerDisplay;

        s.Ai = Child<BattleBoardAi>(root, "BattleBoardAi");
        s.Ai.battleBoard = s.Board;
        // The AI plays through the AiInputMode made above.
        s.Ai.aiInputMode = aiMode;
        s.Ai.statusText = Child<StatusText>(ui, "Status");
        s.Ai.statusText.text = Child<TextMeshProUGUI>(s.Ai.statusText.gameObject, "Text");
        s.Ai.statusText.minTime = 0.05f;

        var console = Go("Console", root);
        s.DevConsole = Add<qualenia.cardsystem.Console>(console);
        s.DevConsole.canvasRoot = Go("Canvas", console);
        s.DevConsole.text = Text(s.DevConsole.canvasRoot);
        s.DevConsole.input = Child<InputField>(s.DevConsole.canvasRoot, "Input");
        s.DevConsole.scrollRect = Child<ScrollRect>(s.DevConsole.canvasRoot, "Scroll");
        s.BoardConsole = Child<BattleBoardConsole>(root, "BattleBoardConsole");
        s.BoardConsole.board = s.Board;
        // Console input is handed to HandleText.
        s.BoardConsole.onInput.AddListener(s.BoardConsole.HandleText);

        s.GameLog = Child<GameLogUI>(ui, "GameLog");
        s.GameLog.battleboard = s.Board;
        s.GameLog.logText = Text(s.GameLog.gameObject);
        // The game log starts hidden.
        s.GameLog.gameObject.SetActive(false);

        // Activating the root last wakes every script under it at once, after all the fields above
        // are set.
        root.SetActive(true);
        return s;
    }

    // Runs the frame loop until the board waits for the player (or the game is over).
    public bool Settle(int frames = 20000)
    {
        // Settled means that a game controller exists, no animation runs, the game is over or the
        // local player is to move, and PeekName reports the standard, win or card selection mode.
        // The frames argument caps the loop, at 20000 by default.
        var ok = Frame.RunUntil(() => Board.gameController != null && !Anims.IsAnimating
            && (Board.gameController.State.GameEnded || Board.gameController.State.CurrentPlayer.IsLocalPlayer)
            && IsMode("StandardInputMode", "WinInputMode", "SelectCardInputMode"), frames);
        // On timeout the message lists the input mode, the animation flag, the current player, the
        // ended flag and the message box text; when the method does return, ok is always true.
        if (!ok)
            throw new Xunit.Sdk.XunitException("board not settled: mode=" + Try(() => Cards.InputManager.PeekName()) + " animating=" + Anims.IsAnimating
                + " current=" + Try(() => Board.gameController.State.CurrentPlayer.Name) + " ended=" + Try(() => Board.gameController.State.GameEnded.ToString()) + " msg=" + Try(() => UnityEngine.Object.FindObjectOfType<MsgBoxScript>().text.text));
        return ok;
    }

    static string Try(Func<string> f)
    {
        // Any exception becomes its type name, so one missing part, such as no game controller
        // yet, does not stop the rest of the message from being built.
        try { return f(); } catch (Exception e) { return e.GetType().Name; }
    }

    public bool IsMode(params string[] names)
    {
        // An InvalidOperationException from PeekName counts as being in none of the modes.
        try { return names.Contains(Cards.InputManager.PeekName()); }
        catch (InvalidOperationException) { return false; }
    }

    public GameObject CardIn(string scroller, int i = 0)
    {
        // Gives the i-th card object of the named pile, the first by default.
        return Cards.GetScroller(scroller).elements[i];
    }
}
