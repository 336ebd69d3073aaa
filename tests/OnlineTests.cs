using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.CthulhuRealms.UI.Scripts;
using com.belvaro.rtnetwork;
using CthulhuRealmsCore;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using qualenia.notifications;
using qualenia.websockets;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Net;

/// <summary>
/// xUnit makes a new instance for each test, so every test gets its own Net (server, data folder,
/// nav manager) and Dispose tears it down afterwards.
/// </summary>
public class OnlineTests : IDisposable
{
    readonly Net net = new Net();

    public void Dispose()
    {
        // Stops the server and resets Frame, including any TimeStep a test changed, before the
        // next test builds a new Net.
        net.Dispose();
    }

    /// <summary>
    /// Settings that carry only a server URL, written by reflection into CRNotificationsManager's
    /// private fields.
    /// </summary>
    WwwCallSettings Settings(string url)
    {
        return new WwwCallSettings { ServerUrl = url };
    }

    // The other player: a client of the protocol that sends its moves by POST and reads the game socket.
    class Opponent
    {
        /// <summary>
        /// The GameDetails object from the matchmaker: Join reads Id and WsUrl from it, and Send
        /// reads HttpUrl and Id.
        /// </summary>
        public JObject Game;
        /// <summary>
        /// Overwritten by every socket message, so Send always uses the token from the newest one.
        /// </summary>
        public string Token;
        /// <summary>
        /// Every payload received on the socket, in arrival order; tests record Count before a move
        /// and Skip that many to look only at newer ones.
        /// </summary>
        public readonly List<string> Payloads = new List<string>();
        public WebSocketUnity Socket;
        /// <summary>
        /// False from Join until the first socket message arrives; callers wait on it before they
        /// send.
        /// </summary>
        public bool Joined;

        /// <summary>
        /// Called again with the same game after a reconnect; each call makes a new socket object
        /// and clears Joined.
        /// </summary>
        public void Join(JObject game)
        {
            Game = game;
            Joined = false;
            Socket = Add<WebSocketUnity>(new GameObject("Opponent"));
            // Keeps the socket alive across the scene loads of StartWsGame and battleboard.
            UnityEngine.Object.DontDestroyOnLoad(Socket.gameObject);
            // Once open, names the game and a start_seq of 0.
            Socket.onOpenEvent += (o, e) => Socket.Send("{\"game\":\"" + Game["Id"] + "\",\"start_seq\":0}");
            Socket.onMessageEvent += (o, e) =>
            {
                var m = JObject.Parse(((qualenia.websockets.MessageEventArgs)e).Data);
                Token = (string)m["token"];
                Joined = true;
                // A message without a payload still sets Token and Joined but adds nothing to
                // Payloads.
                if (m["payload"] != null) Payloads.Add((string)m["payload"]);
            };
            Socket.Connect((string)Game["WsUrl"], true);
        }

        /// <summary>
        /// Serializes the move through SaveToHash into a JSON string as MoveData, with a TimerDelta
        /// of 0 and an optional ServerAction such as "Win2", and returns the server's JSON reply,
        /// whose Result the tests check for "OK".
        /// </summary>
        public JObject Send(GameMove move, string action = null)
        {
            var hash = new Dictionary<object, object>();
            move.SaveToHash(hash);
            var body = new Dictionary<string, object> { { "MoveData", JsonConvert.SerializeObject(hash) }, { "TimerDelta", 0 } };
            if (action != null) body["ServerAction"] = action;
            // HttpUrl is absolute, so Net.Post's Uri combining keeps it in place of
            // ServerWwwCall.ServerUrl; PlayerIdx 0 is this player, the one queued first.
            return Post((string)Game["HttpUrl"] + "/game?gameid=" + Game["Id"] + "&MoveToken=" + Token + "&PlayerIdx=0", body);
        }
    }

    // StartWsGame and the battle board of a real-time game, made when their scenes load.
    BoardScene board;
    /// <summary>
    /// Assigned each time the StartWsGame scene loads; board is likewise replaced on every
    /// battleboard load, which is how tests spot a reload.
    /// </summary>
    StartWsGame wsScreen;

    /// <summary>
    /// Must run before StartWsGame is pushed, because the builders are looked up when the engine
    /// loads each scene.
    /// </summary>
    void RealTimeScenes()
    {
        // Turns on the server last 600 seconds.
        net.Server.TurnSeconds = 600;
        // Records the play-online warning as already shown.
        PlayerPrefs.SetInt("PlayOnlineWarningShowed", 1);
        net.Scenes["StartWsGame"] = () =>
        {
            var root = Root("StartWsGame");
            wsScreen = net.Screen<StartWsGame>(root);
            wsScreen.cancelButton = Button(root, "Cancel");
            wsScreen.statusText = Child<Text>(root, "Status");
            wsScreen.elapsedTimeText = Child<Text>(root, "Elapsed");
            wsScreen.estimatedTimeText = Child<Text>(root, "Estimated");
            wsScreen.warningPopup = new GameObject("Warning");
            wsScreen.actIndicator = new GameObject("Act");
            // HTTPMatcherConnect sits on the same object as the ServerWwwCall whose endpoint is
            // "match", and serverCall takes that component.
            var matcher = net.Call<ServerWwwCall>(root, "match").gameObject.AddComponent<HTTPMatcherConnect>();
            matcher.serverCall = matcher.GetComponent<ServerWwwCall>();
            matcher.sendingTimeout = 10;
            matcher.sendingDelta = 0.2f;
            // Chain of the match: a created game goes to GameRecieved, and the game connector's
            // onGameInitial, onConnected and onStopTrying go back to the screen.
            matcher.onGameCreated.AddListener(wsScreen.GameRecieved);
            wsScreen.matcherConnector = matcher;
            var connector = Root("GameConnector");
            var ws = Add<WebSocketUnity>(connector);
            var game = Add<WsGameConnect>(connector);
            game.wsUnity = ws;
            game.onGameInitial.AddListener(wsScreen.StartGame);
            game.onConnected.AddListener(wsScreen.OnConnected);
            game.onStopTrying.AddListener(wsScreen.OnStopTrying);
            wsScreen.gameConnector = game;
            // The connector is woken before the screen root, both only after every field is set.
            connector.SetActive(true);
            root.SetActive(true);
        };
        net.Scenes["battleboard"] = () =>
        {
            board = BoardScene.Build(net.Nav);
            // The WsBattleBoard goes under the same parent as the board.
            var root = board.Board.transform.parent.gameObject;
            var ws = Child<WsBattleBoard>(root, "WsBattleBoard");
            ws.board = board.Board;
            ws.statusText = board.Ai.statusText;
            // Endpoint "game" is the route that the Opponent also posts to and that the
            // timed-out-move test replaces on the server.
            ws.sendMoveCall = net.Call<ServerWwwCall>(root, "game");
            ws.HTTPMoveSender = Child<HTTPMoveSender>(root, "MoveSender");
            // The sender and the board point at each other.
            ws.HTTPMoveSender.wsBattleboard = ws;
        };
    }

    // The matchmaker pairs the other player (waiting first, so P1) with the local one, who goes through StartWsGame.
    Opponent Match()
    {
        // The local player logs in before any scene is built, so LoginInfo already holds its token
        // when StartWsGame runs.
        net.Login("local");
        RealTimeScenes();
        var other = new Opponent();
        var otherToken = net.Account("remote");
        // The remote account queues first with no matchid and so becomes player index 0; the
        // Matchid in the reply is kept for the second poll.
        var queued = Post("match", new { token = otherToken, avatar = "follower", matchid = (string)null });
        net.MainScene();
        net.Nav.PushScreen("StartWsGame");
        // Waits until the battleboard is built and the controller has a current player.
        Assert.True(Until(() => board != null && Local != null && Local.State.CurrentPlayer != null, 20));
        // The remote player polls again with its matchid; now that both are paired the reply
        // carries GameDetails.
        var details = Post("match", new { token = otherToken, avatar = "follower", matchid = (string)queued["Matchid"] })["GameDetails"];
        other.Join((JObject)details);
        return other;
    }

    /// <summary>
    /// Brings the game to the local player's turn. When it is the other's turn, waits until the
    /// other has seen nothing yet or its last payload is the local EndTurnMove from senderid 1,
    /// then posts the other's own EndTurnMove.
    /// </summary>
    void LocalTurn(Opponent other)
    {
        Assert.True(Until(() => other.Joined && !net.Nav.IsLocked()));
        if (!Local.State.CurrentPlayer.IsLocalPlayer)
        {
            // the other player ends its turn once it has seen the local end of turn
            Assert.True(Until(() => other.Payloads.Count == 0 || other.Payloads.Last().Contains("EndTurnMove") && other.Payloads.Last().Contains("\\\"senderid\\\":1")));
            // Posts again until the server answers OK.
            Assert.True(Until(() => (string)other.Send(new EndTurnMove(0))["Result"] == "OK"));
        }
        Assert.True(Until(() => Local.State.CurrentPlayer.IsLocalPlayer));
        // Settle must return true before the turn is played.
        Assert.True(board.Settle());
    }

    // StartServerAsyncGame and the battle board of a turn-by-turn game, made when their scenes load.
    void TurnByTurnScenes()
    {
        // Builders for a turn-by-turn game: StartServerAsyncGame lists moves through
        // "games/moves", and the board sends them through "games/move".
        net.Scenes["StartServerAsyncGame"] = () =>
        {
            var root = Root("StartServerAsyncGame");
            var screen = net.Screen<StartServerAsyncGame>(root);
            screen.cancelButton = Button(root, "Cancel");
            screen.statusText = Child<Text>(root, "Status");
            screen.listMovesCall = net.Call<ServerWwwCall>(root, "games/moves");
            root.SetActive(true);
        };
        net.Scenes["battleboard"] = () =>
        {
            board = BoardScene.Build(net.Nav);
            var root = board.Board.transform.parent.gameObject;
            var async = Child<AsyncBattleBoard>(root, "AsyncBattleBoard");
            async.board = board.Board;
            async.statusText = board.Ai.statusText;
            // Searches inactive children too; First throws if no input mode is named
            // RemoteWaitForInputMode.
            async.waitForInputMode = board.Board.GetComponentsInChildren<QualeniaInputMode>(true).First(m => m.name == "RemoteWaitForInputMode");
            async.sendMoveCall = net.Call<ServerWwwCall>(root, "games/move");
            // The move sender is given the board it sends for.
            Child<AsyncMoveSender>(root, "MoveSender").battleboard = async;
        };
    }

    // A turn-by-turn game of a challenge that the other player accepted: the challenger moves first.
    int Challenge(string token, string opponent)
    {
        // The challenge is started with the caller's token in the Auth header and accepted with
        // the new account's token; the accept reply's GameId is returned as an int.
        var other = net.Account(opponent);
        var id = Post("challenges/start", new { MmData = "", Opponent = opponent }, token)["ChallengeId"];
        return (int)Post("challenges/accept", new { ChallengeId = id }, other)["GameId"];
    }

    void OpenGame(int id, bool replay = false)
    {
        // Cleared so the wait below sees only the board of this opening.
        board = null;
        var args = new Hashtable { { "GameId", id } };
        if (replay) args["FullReplay"] = true;
        // When a game screen is already stacked above the first one, it is replaced rather than
        // pushed on top, as when the second player opens the same game.
        if (net.Nav.ScreensInStack > 1)
            net.Nav.PopAndPushScreen("StartServerAsyncGame", args);
        else
            net.Nav.PushScreen("StartServerAsyncGame", args);
        // Waits for the board, a controller with a current player, and the nav manager unlocked
        // after its fade.
        Assert.True(Until(() => board != null && Local != null && Local.State.CurrentPlayer != null && !net.Nav.IsLocked(), 20));
    }

    /// <summary>
    /// Reads through board, so it is only used after board is known to be set.
    /// </summary>
    IGameController Local
    {
        get { return board.Board.gameController; }
    }

    [Fact]
    public void InformerShowsWhenAnotherPlayerSearches()
    {
        // The informer's socket needs a logged-in player.
        net.Login("watcher");
        var root = Root("MainScene");
        var informer = Child<OnlineInformerManager>(root, "Informer");
        informer.gameObject.tag = "InfoPanelTag";
        informer.navManager = net.Nav;
        informer.counterText = Child<TextMeshProUGUI>(informer.gameObject, "Counter");
        informer.activeCircle = Child<Image>(informer.gameObject, "Circle");
        // Starts disabled so that enabling it later shows a search was seen.
        informer.activeCircle.enabled = false;
        informer.icon = Child<Image>(informer.gameObject, "Icon");
        informer.canvasGroup = Add<CanvasGroup>(informer.gameObject);
        informer.mainPopup = new GameObject("Main");
        informer.helpPopup = new GameObject("Help");
        informer.hideDuringGameplayCheckbox = Child<Toggle>(informer.gameObject, "Hide");
        var connect = Child<WsInformerConnect>(root, "InformerConnect");
        connect.wsUnity = Add<WebSocketUnity>(connect.gameObject);
        // Both endpoints are the same WwwCall object, so changing the dev one's ServerUrl to the
        // websocket URL also changes the prod one.
        connect.informerEndpointUrlProd = connect.informerEndpointUrlDev = net.WwwCall("informer");
        connect.informerEndpointUrlDev.settings.ServerUrl = net.Server.WsUrl;
        var manager = Child<WsInformerManager>(root, "InformerManager");
        manager.wsInformerConnect = connect;
        // Informer messages from the connection go to the manager.
        connect.onMessage.AddListener(manager.OnInformerMessage);
        root.SetActive(true);

        // A non-empty counter shows the first informer message arrived; with no one searching yet
        // the circle stays off.
        Assert.True(Until(() => informer.counterText.text != ""));
        Assert.False(informer.activeCircle.enabled);

        // another player asks the matchmaker for a game
        var other = net.Account("searcher");
        Post("match", new { token = other, avatar = "follower", matchid = (string)null });
        // A queued match request elsewhere must turn the circle on.
        Assert.True(Until(() => informer.activeCircle.enabled));
    }

    [Fact]
    public void NotificationOfAnAcceptedChallengeOpensTheGame()
    {
        // The challenger logs in first; its token starts the challenge below.
        var token = net.Login("challenger");
        var root = Root("MainScene");
        Child<QualeniaAnimController>(root, "Anims").IsPrimary = true;
        var canvas = Child<Canvas>(root, "Canvas");
        var manager = Child<QualeniaNotificationManager>(root, "Notifications");
        var notifications = Child<CRNotificationsManager>(root, "CRNotifications");
        var alertPrefab = new GameObject("Alert");
        Add<QualeniaNotificationAlert>(alertPrefab).text = Child<TextMeshProUGUI>(alertPrefab, "Text");
        var seq = Child<QualeniaSeqAnim>(root, "AlertAnim");
        var fields = typeof(CRNotificationsManager);
        // Writes a private instance field of CRNotificationsManager; a misspelt name makes
        // GetField return null and the call throw.
        void Set(string name, object value) => fields.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(notifications, value);
        Set("notificationManager", manager);
        // Mobile registration goes over HTTP to "notify/register", and standalone notifications
        // over the websocket on "notify", channel "standalone".
        Set("wwwCallSettings", Settings(net.Server.Url));
        Set("endpointMobile", "notify/register");
        Set("websocketSettings", Settings(net.Server.WsUrl));
        Set("endpointStandalone", "notify");
        Set("channelStandalone", "standalone");
        Set("notifyPrefab", alertPrefab);
        Set("animSeq", seq);
        Set("canvas", canvas);
        var games = Child<GamesDataManager>(root, "Games");
        games.navManager = net.Nav;
        manager.onShowAlert.AddListener(notifications.ShowNotification);
        // A click on an alert goes to GamesDataManager.Click, which pushes the game's screen.
        manager.onClick.AddListener(games.Click);
        // the alert that ShowNotification puts up (its animation takes it down)
        QualeniaNotificationAlert alert = null;
        // Added after ShowNotification, so it can find the alert that listener put up for this
        // notification.
        manager.onShowAlert.AddListener(n => alert = UnityEngine.Object.FindObjectsOfType<QualeniaNotificationAlert>().FirstOrDefault(a => a.notification == n));
        net.Screen<UiScreen>(root);
        root.SetActive(true);
        Frame.Run(1);
        // Reads the private _ws of the manager's WebSocketUnity to wait until the notification
        // socket is open.
        var socket = (System.Net.WebSockets.WebSocket)typeof(WebSocketUnity).GetField("_ws", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(manager.GetComponent<WebSocketUnity>());
        Assert.True(Until(() => socket.State == System.Net.WebSockets.WebSocketState.Open));

        // the other player accepts the challenge: the server tells the challenger it is their turn
        var other = net.Account("accepter");
        var id = Post("challenges/start", new { MmData = "", Opponent = "accepter" }, token)["ChallengeId"];
        Frame.Run(5);
        Post("challenges/accept", new { ChallengeId = id }, other);
        // ReferenceEquals, not ==, because Unity's == reports a destroyed object as null and the
        // alert's animation takes it down.
        Assert.True(Until(() => !ReferenceEquals(alert, null)));
        Assert.Contains("accepted your challenge", alert.text.text);

        Hashtable args = null;
        // Replaces the game screen with a plain one that captures the arguments it was pushed
        // with.
        net.Scenes["StartServerAsyncGame"] = () =>
        {
            var r = Root("StartServerAsyncGame");
            var s = net.Screen<UiScreen>(r);
            r.SetActive(true);
            args = s.Args;
        };
        alert.OnClick();
        Assert.True(Until(() => args != null));
        // The GameId in the notification's userData must be the one passed to
        // StartServerAsyncGame.
        Assert.Equal(Convert.ToInt32(alert.notification.userData["GameId"]), args["GameId"]);

        // logged out, no more notifications come
        LoginInfo.Instance.RecordLogout();
        Frame.Run(5);
        Post("challenges/start", new { MmData = "", Opponent = "challenger" }, other);
        alert = null;
        // Waits a full second with a condition that never holds; the false result is ignored.
        Until(() => false, 1);
        Assert.True(ReferenceEquals(alert, null));
    }

    [Fact]
    public void RealTimeMatchIsPlayedToItsEndBetweenTwoPlayers()
    {
        var other = Match();
        Assert.True(Until(() => other.Joined));
        // Four turns, each either a local turn played on the board or a remote one posted by the
        // Opponent, as the current player decides.
        for (int turn = 0; turn < 4; turn++)
        {
            if (Local.State.CurrentPlayer.IsLocalPlayer)
            {
                Assert.True(board.Settle());
                // Payloads seen so far, so only newer ones count as the reply to this end of turn.
                int seen = other.Payloads.Count;
                board.Board.PlayAll();
                Assert.True(board.Settle());
                board.Board.EndTurn();
                Frame.Run(2);
                // Confirms the end of turn when the yes/no prompt is up.
                if (board.YesNo.gameObject.activeSelf)
                    board.YesNo.YesButton.onClick.Invoke();
                // the other player sees the local end of turn
                Assert.True(Until(() => other.Payloads.Skip(seen).Any(p => p.Contains("EndTurnMove"))));
            }
            else
            {
                // the local board sees the other player's end of turn
                Assert.True(Until(() => !net.Nav.IsLocked()));
                // The remote end of turn is posted only once the nav manager is unlocked.
                Assert.Equal("OK", (string)other.Send(new EndTurnMove(0))["Result"]);
                Assert.True(Until(() => Local.State.CurrentPlayer.IsLocalPlayer));
            }
        }

        // the other player gives up: the local player has won
        if (Local.State.CurrentPlayer.IsLocalPlayer)
            Assert.True(board.Settle());
        // The opponent, player index 0, concedes with ServerAction "Win2", naming the second
        // player, the local one, as winner.
        Assert.Equal("OK", (string)other.Send(new ConcedeMove(0), "Win2")["Result"]);
        Assert.True(Until(() => Local.State.GameEnded));
        // The board may already be in WinInputMode; otherwise wait for it.
        Assert.True(board.IsMode("WinInputMode") || Until(() => board.IsMode("WinInputMode")));
        Assert.Same(Local.State.LocalPlayer, Local.State.GameWinner);
    }

    [Fact]
    public void MoveThatTimedOutIsSentAgainWithItsToken()
    {
        var other = Match();
        LocalTurn(other);
        // the first post of the local move is lost on the way: no answer until the client has given up on it
        var routes = (Dictionary<string, Func<StandInServer.Call, object>>)typeof(StandInServer.GameServer)
            .GetField("routes", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(net.Server);
        var move = routes["/game"];
        int lost = 0;
        // The first post from PlayerIdx 1, the local player, gets an "Err" reply with LatencyMs
        // set to 1500; later calls and every opponent call reach the old handler with LatencyMs at
        // 50. For example, lost is 0 on the first local call, so it is lost and lost becomes 1;
        // the next local call sees 1 > 0 and goes through.
        routes["/game"] = call =>
        {
            net.Server.LatencyMs = 50;
            if (call.Query["PlayerIdx"] != "1" || lost++ > 0) return move(call);
            net.Server.LatencyMs = 1500;
            return new { Result = "Err", Message = "lost" };
        };
        board.Board.PlayAll();
        // Stops when the opponent sees the move or the board wins, so the last check can tell the
        // two apart.
        Assert.True(Until(() => other.Payloads.Any(p => p.Contains("PlayAllMove")) || board.IsMode("WinInputMode")));
        // The resend must have been logged as the first reconnect.
        Assert.True(net.Logged("[HTTPMoveSender] reconnecting 1"));
        Assert.False(board.IsMode("WinInputMode"));
    }

    [Fact]
    public void LostConnectionGoesBackToStartWsGameAndReconnects()
    {
        var other = Match();
        LocalTurn(other);
        board.Board.PlayAll();
        Assert.True(Until(() => other.Payloads.Any(p => p.Contains("PlayAllMove"))));
        Assert.True(board.Settle());
        // The old board, play count and turn, to compare with the board rebuilt after the
        // reconnect.
        var before = board;
        int played = Local.State.Played.Count, turn = Local.State.Turn;

        // the connection drops (the server goes away and comes back on its port)
        net.Server.Stop();
        // Restarts on the same port so the client's stored URLs work again.
        net.Server.Start(net.Server.Port);
        // before.Board becoming null (a destroyed object under Unity's ==) shows the old board
        // went away before battleboard loaded again with a new one.
        Assert.True(Until(() => before.Board == null && SceneManager.GetActiveScene().name == "battleboard" && board != before
            && Local != null && Local.State.CurrentPlayer != null, 30));
        Assert.True(board.Settle());
        Assert.Equal(turn, Local.State.Turn);
        Assert.Equal(played, Local.State.Played.Count);

        // the game goes on: the other player, back too, sees the local end of turn
        other.Join(other.Game);
        Assert.True(Until(() => other.Joined));
        board.Board.EndTurn();
        Frame.Run(2);
        if (board.YesNo.gameObject.activeSelf)
            board.YesNo.YesButton.onClick.Invoke();
        Assert.True(Until(() => other.Payloads.Any(p => p.Contains("EndTurnMove") && p.Contains("\\\"senderid\\\":1"))));
    }

    [Fact]
    public void ConnectorsStopTryingAfterTenFailedReconnects()
    {
        // Each frame advances one second of game time.
        Frame.TimeStep = 1;
        // The server is stopped before either connector starts, so every connection attempt fails.
        net.Server.Stop();
        var root = Root("Connectors");
        var game = Child<WsGameConnect>(root, "Game");
        game.wsUnity = Add<WebSocketUnity>(game.gameObject);
        var matcher = Child<WsMatcherConnect>(root, "Matcher");
        matcher.wsUnity = Add<WebSocketUnity>(matcher.gameObject);
        matcher.ServerUrl = net.Server.WsUrl + "matchws";
        int stops = 0;
        game.onStopTrying.AddListener(() => stops++);
        matcher.onStopTrying.AddListener(() => stops++);
        root.SetActive(true);
        game.Connect(new WsGameItem { WsGameId = "1", WsUrl = net.Server.WsUrl + "gamews" });
        matcher.Connect();
        // 150 frames, each also skipping a second of real time, give the reconnect loops time to
        // run out.
        for (int i = 0; i < 150; i++)
        {
            Frame.SkipRealtime(1);
            Frame.Run(1);
        }
        // Each stop listener adds one, so 2 means both connectors gave up.
        Assert.Equal(2, stops);
    }

    // A link to a server that answers every send as out of sync, as it does a stale tag.
    class StaleLink : MonoBehaviour, IPoller, IReceiver, ISender, ISendNetworkMessage
    {
        /// <summary>
        /// Counts every Send call so the test can see whether a message was sent again.
        /// </summary>
        public int Sends;
        public NetworkStatus Status { get { return NetworkStatus.Done; } }
        public int MessageSequenceNum { get; set; }
        public Action<ISendNetworkMessage> OnSentAction { get; set; }
        public NetworkResponse[] Receive() { return null; }
        public IEnumerator Poll(PollRequest request) { request.status = NetworkStatus.Done; yield break; }
        /// <summary>
        /// Every send fails at once as out of sync, with no network use.
        /// </summary>
        public IEnumerator Send(SendRequest request) { Sends++; request.status = NetworkStatus.OutOfSync; yield break; }
    }

    [Fact]
    public void SendAnsweredOutOfSyncWaitsBeforeItIsResent()
    {
        var network = Add<RTNetworkManager>(new GameObject("Network"));
        var link = Child<StaleLink>(network.gameObject, "Link");
        network.StartNetwork("stale", 0);
        // The link is also the message sent.
        network.Send(link);
        Frame.Run(30);
        // After 30 frames the message is still sent only once.
        Assert.Equal(1, link.Sends);
    }

    [Fact]
    public void TurnByTurnGameMovesAreSeenByTheOpponentLater()
    {
        var token = net.Login("first");
        TurnByTurnScenes();
        var id = Challenge(token, "second");
        net.MainScene();
        OpenGame(id);
        Assert.True(board.Settle());
        Assert.True(Local.State.CurrentPlayer.IsLocalPlayer);
        board.Board.PlayAll();
        Assert.True(board.Settle());
        // Cards played this turn; the second player must later see as many in the remote discard.
        int played = Local.State.Played.Count;
        board.Board.EndTurn();
        Frame.Run(2);
        if (board.YesNo.gameObject.activeSelf)
            board.YesNo.YesButton.onClick.Invoke();
        var moves = (JArray)null;
        // Polls the move list until an EndTurnMove is stored, keeping the last list for the check
        // below.
        Assert.True(Until(() => (moves = (JArray)Post("games/moves", new { GameId = id }, token)["Moves"]).Any(m => ((string)m).Contains("EndTurnMove"))));
        Assert.Contains(moves, m => ((string)m).Contains("PlayAllMove"));
        Assert.True(played > 0);

        // the opponent opens the same game later: it replays the first player's moves, and it is their turn
        LoginInfo.Instance.RecordLogout();
        // Switches the local identity to the second player with a fresh login token.
        LoginInfo.Instance.RecordLogin("second", (string)Post("login", new { UserName = "second", Password = "pw" })["Token"]);
        OpenGame(id);
        Assert.True(board.Settle());
        Assert.True(Local.State.CurrentPlayer.IsLocalPlayer);
        // The replay put every played card in the first player's discard, seen as the remote
        // player.
        Assert.Equal(played, Local.State.RemotePlayer.Discard.Count);
    }

    [Fact]
    public void FinishedGameIsReplayedInFull()
    {
        var token = net.Login("first");
        TurnByTurnScenes();
        var id = Challenge(token, "second");
        net.MainScene();
        OpenGame(id);
        Assert.True(board.Settle());
        board.Board.PlayAll();
        Assert.True(board.Settle());
        // The first player concedes, confirmed on the yes/no prompt, so the second player wins.
        board.Board.Concede();
        Frame.Run(2);
        board.YesNo.YesButton.onClick.Invoke();
        JObject listed = null;
        // Polls until the game's EndReason is no longer InProgress, keeping the listed game for
        // the replay screen.
        Assert.True(Until(() => (string)(listed = (JObject)Post("games/moves", new { GameId = id }, token)["Game"])["EndReason"] != "InProgress"));

        ReplayScreen replay = null;
        net.Scenes["ReplayScreen"] = () =>
        {
            var root = Root("ReplayScreen");
            replay = net.Screen<ReplayScreen>(root);
            replay.playerAvatar = Child<RawImage>(root, "PlayerAvatar");
            replay.opponentAvatar = Child<RawImage>(root, "OpponentAvatar");
            replay.playerName = Child<Text>(root, "PlayerName");
            replay.opponentName = Child<Text>(root, "OpponentName");
            replay.rematchButton = new GameObject("Rematch");
            root.SetActive(true);
        };
        board = null;
        // The replay screen gets the listed game as a NetworkGame under "netgame".
        net.Nav.PopAndPushScreen("ReplayScreen", new Hashtable { { "netgame", new NetworkGame(listed.ToObject<ListGameItem>()) } });
        Assert.True(Until(() => replay != null && replay.opponentName.text == "second" && !net.Nav.IsLocked()));
        Assert.True(replay.rematchButton.activeSelf);
        // Replays the finished game, and the new board must reach its end with the second player
        // as winner.
        replay.ReplayGame(true);
        Assert.True(Until(() => board != null && Local != null && Local.State.GameEnded, 20));
        Assert.Equal("second", Local.State.GameWinner.Name);
    }

    [Fact]
    public void RealTimeGameWonOnSanityIsStillWonWhenOpenedAgain()
    {
        // many moves: no wait on the replies, which time out after 5 s of game time, and game time at real speed
        net.Server.LatencyMs = 0;
        Frame.TimeStep = 1f / 1000;
        var other = Match();
        Assert.True(Until(() => other.Joined));
        int turns = 0;
        // Plays local turns until the game ends, at most 200.
        while (!Local.State.GameEnded && turns++ < 200)
        {
            LocalTurn(other);
            board.Board.PlayAll();
            Assert.True(board.Settle());
            bool canAttack;
            Local.GetValidAttacks(out canAttack);
            // Attacks only when the controller reports a valid attack and the current player has
            // attack above zero.
            if (canAttack && Local.State.CurrentPlayer.Attack > 0)
            {
                board.Board.AttackPlayer();
                Assert.True(board.Settle());
            }
            // An attack may end the game; then there is no turn to end.
            if (Local.State.GameEnded) break;
            board.Board.EndTurn();
            Frame.Run(2);
            if (board.YesNo.gameObject.activeSelf)
                board.YesNo.YesButton.onClick.Invoke();
            // The remote turn must start before LocalTurn hands it back.
            Assert.True(Until(() => !Local.State.CurrentPlayer.IsLocalPlayer));
        }
        // the winner (P2) is sent as "Win2"
        Assert.Same(Local.State.LocalPlayer, Local.State.GameWinner);
        // The opponent must receive the bare "Win2" string as a payload.
        Assert.True(Until(() => other.Payloads.Contains("Win2")));

        // opened again as after a lost connection (WsBattleBoard.LeaveScene): the replayed history ends with "Win2"
        var before = board;
        // The game item of the running WsBattleBoard, passed to StartWsGame to open the same game
        // again.
        var item = UnityEngine.Object.FindObjectOfType<WsBattleBoard>().wsgame;
        Assert.True(Until(() => !net.Nav.IsLocked()));
        net.Nav.PopAndPushScreen("StartWsGame", new Hashtable { { "wsgame", item } });
        // A new board must come up with the game already ended, its history replayed.
        Assert.True(Until(() => board != before && Local != null && Local.State.GameEnded, 30));
        Assert.True(board.Settle());
        Assert.Same(Local.State.LocalPlayer, Local.State.GameWinner);
    }
}
