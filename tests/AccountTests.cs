using System.Collections;
using System.Linq;
using System.Threading;
using Assets.CthulhuRealms.Network;
using Assets.CthulhuRealms.UI.Scripts;
using CthulhuRealmsCore;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Net;

// Accounts and the online hub against the server stand-in: sign-up, log-in, password, profile and avatar, the list of
// games and challenges, campaign progress sync, device registration; then the refusals and failures.
public class AccountTests
{
    [Fact]
    public void SignUpPassesTheEulaAndLogsInThenLogInOpensTheHub()
    {
        using (var host = new Net())
        {
            host.MainScene();
            var signup = host.Open<Signup>("SignUp");
            var eula = host.Make<EulaManager>(e =>
            {
                e.continueButton = host.Make<Button>();
                e.continueButton.gameObject.AddComponent<CanvasGroup>();
            });
            Assert.StartsWith("END USER LICENCE AGREEMENT", eula.eulaText.text);
            // The EULA gate: its continue button starts non-interactable and turns interactable
            // only once the checkbox is on and OnCheckboxClicked has run; continuing then swaps
            // the EULA panel for the sign-up form.
            Assert.False(eula.continueButton.interactable);
            eula.checkBox.isOn = true;
            eula.OnCheckboxClicked();
            Assert.True(eula.continueButton.interactable);
            signup.OnContinueClicked();
            Assert.True(signup.Form.activeSelf);
            Assert.False(signup.Eula.activeSelf);

            signup.name.text = "Ann";
            signup.password.text = "secret";
            signup.checkSignUp();
            // Sign-up reports success on the wait screen, and after that screen is cancelled the
            // test still waits for IsLoggedIn, so sign-up logs the new user in by itself.
            Waiting(w => w.label.text == "Account created!").Cancel();
            Run(() => LoginInfo.Instance.IsLoggedIn);
            Assert.Equal("Ann", LoginInfo.Instance.Username);
            Assert.False(LoginInfo.Instance.Purchased);

            LoginInfo.Instance.RecordLogout();
            var login = host.Open<LoginUI>("LoginUI");
            // The account was made as "Ann" and is logged into as "ann", yet Username stays "Ann":
            // the name is matched regardless of case and the stored spelling is kept.
            login.name.text = "ann";
            login.password.text = "secret";
            login.checkLogIn();
            Shown<OnlineMainMenu>();
            Assert.Equal("OnlineMainMenu", ActiveScene);
            Assert.Equal("Ann", LoginInfo.Instance.Username);
            // A non-empty UserToken shows that the log-in response was recorded, not only the
            // name.
            Assert.False(string.IsNullOrEmpty(LoginInfo.Instance.UserToken));
        }
    }

    [Fact]
    public void PasswordChangesAfterTheLocalChecksAndLogoutForgetsTheUser()
    {
        using (var host = new Net())
        {
            host.MainScene();
            // The account's password starts as "old", which the direct server checks below rely
            // on.
            host.Login("ann", "old");
            host.Scene<ChangePasswordUI>("ChangePassword");
            host.Nav.PushScreen("OnlineMainMenu");
            host.Hub();
            host.Open<ProfileScreen>("Profile").ChangePassword();
            var change = Shown<ChangePasswordUI>();
            change.DoChangePassword();
            // An empty current password is refused on the client with this message.
            Run(() => change.cpErrorMessage.text.text == "Please enter your current password.");
            change.currentPassword.text = "old";
            change.newPassword1.text = "new";
            change.newPassword2.text = "other";
            change.DoChangePassword();
            Run(() => change.npErrorMessage.text.text == "New password does not match the confirm password");
            // No WwwJsonScreen exists after either refusal, so neither check sent a request to the
            // server.
            Assert.Null(Find<WwwJsonScreen>());

            change.newPassword2.text = "new";
            // With matching new passwords the change goes through and the profile screen is shown
            // again.
            change.DoChangePassword();
            var profile = Shown<ProfileScreen>();
            // Asking the server directly proves the change was stored and not only shown: the old
            // password now gives "Err" and the new one "OK".
            Assert.Equal("Err", (string)Post("login", new { UserName = "ann", Password = "old" })["Result"]);
            Assert.Equal("OK", (string)Post("login", new { UserName = "ann", Password = "new" })["Result"]);

            profile.Logout();
            Assert.False(LoginInfo.Instance.IsLoggedIn);
            Assert.Null(LoginInfo.Instance.UserToken);
            // Logout also drops the token and resets the profile's avatar to "Follower" before
            // going back to MainScene.
            Assert.Equal("Follower", LoginInfo.Instance.Profile.Avatar);
            Shown<UiScreen>();
            Assert.Equal("MainScene", ActiveScene);
        }
    }

    [Fact]
    public void ProfileShowsTheStatsAndOnlyUnlockedAvatarsCanBeSet()
    {
        using (var host = new Net())
        {
            host.MainScene();
            host.Login("ann");
            host.Nav.PushScreen("OnlineMainMenu");
            host.Hub();
            var profile = host.Open<ProfileScreen>("Profile");
            Assert.Contains("ann", profile.statictics.text);
            // A new account has played no games.
            Assert.Contains("Played: 0", profile.statictics.text);

            var select = host.Open<SelectAvatarScreen>("SelectAvatar", null);
            var avatars = new[] { "Follower", "Initiate", "Occultist", "Yithian", "Ghoul" };
            // The avatar list is filled from a response, so the test waits until some entry is
            // unlocked before it compares the names and their order.
            Run(() => select.scrollList.underlyingList.Cast<AvatarInfo>().Any(a => a.unlocked));
            Assert.Equal(avatars, select.scrollList.underlyingList.Cast<AvatarInfo>().Select(a => a.Name));
            // Of the five avatars, a new account has only "Follower" unlocked.
            Assert.Equal(new[] { "Follower" }, select.scrollList.underlyingList.Cast<AvatarInfo>().Where(a => a.unlocked).Select(a => a.Name));

            // SelectAvatar is given a GameObject whose Text holds the avatar name, so a bare Text
            // object stands in for a list entry.
            var pick = new GameObject("pick").AddComponent<Text>();
            pick.text = "Ghoul";
            select.SelectAvatar(pick.gameObject);
            // Choosing the locked "Ghoul" shows its unlock condition, and the Find check shows
            // nothing was sent to the server.
            Run(() => select.userMessage.text == "Win an online game.");
            Assert.Null(Find<WwwJsonScreen>());

            pick.text = "Follower";
            // An unlocked avatar is set, returning to the profile screen.
            select.SelectAvatar(pick.gameObject);
            Shown<ProfileScreen>();
            Assert.Equal("Follower", LoginInfo.Instance.Profile.Avatar);
        }
    }

    [Fact]
    public void HubListsChallengesThatAreAcceptedIntoGamesOrRejected()
    {
        using (var host = new Net())
        {
            host.MainScene();
            // Account makes bob without logging in and returns his token for the later switch to
            // bob; ann is the user logged in at first.
            var bob = host.Account("bob");
            var ann = host.Login("ann");
            host.Scene<ChallengeScreen>("ChallengeScreen");
            host.Nav.PushScreen("OnlineMainMenu");
            var hub = host.Hub();
            var challenger = host.Make<ChallengeManager>(c => c.mainMenu = hub);
            challenger.SendChallengeRequest();
            // An empty player name is refused locally, with no request screen.
            Run(() => challenger.userMessage.text.text == "Please enter player's in-game name.");
            Assert.Null(Find<WwwJsonScreen>());
            // Two challenges go to bob; after each send the hub is taken afresh and a new
            // ChallengeManager is bound to it for the next round.
            for (int i = 0; i < 2; i++)
            {
                challenger.userName.text = "bob";
                challenger.SendChallengeRequest();
                hub = host.Hub();
                challenger = host.Make<ChallengeManager>(c => c.mainMenu = hub);
            }
            // ann's list shows both sent challenges and nothing in the third slot.
            Assert.Equal(new[] { "Challenger", "Challenger", null }, Slots(hub, 3));

            // Switching to bob by his token and refreshing; the wait ends once the first entry
            // shows an incoming challenge.
            LoginInfo.Instance.RecordLogin("bob", bob);
            hub.Refresh();
            Run(() => Slots(hub, 1)[0] == "Challengee");
            // bob accepts the first challenge and rejects the second, whose screen names ann as
            // the opponent.
            hub.SelectGame(hub.gameList.mainView.viewObjects[0]);
            Shown<ChallengeScreen>().AcceptChallenge();
            hub = host.Hub();
            hub.SelectGame(hub.gameList.mainView.viewObjects[0]);
            var challenge = Shown<ChallengeScreen>();
            Assert.Equal("ann", challenge.opponentName.text);
            challenge.RejectChallenge();
            hub = host.Hub();
            // Only the accepted challenge became a NetworkGame, with ann and bob as its players.
            var game = hub.gamesData.Games.OfType<NetworkGame>().Single();
            Assert.Equal(new[] { "ann", "bob" }, game.Players.Select(p => p.Name));
            // For bob the new game waits on ann, and the rejected challenge no longer fills a
            // slot.
            Assert.Equal(new[] { "WaitTurn", null }, Slots(hub, 2));

            LoginInfo.Instance.RecordLogin("ann", ann);
            hub.Refresh();
            Run(() => Slots(hub, 1)[0] == "YourTurn");
            // Back as ann, the same game is her turn and her rejected challenge is listed as such.
            Assert.Equal(new[] { "YourTurn", "Rejected" }, Slots(hub, 2));
            // Starting a challenge from the replay of that game adds a third entry; the slots are
            // sorted because their order is not what is checked.
            var replay = host.Open<ReplayScreen>("ReplayScreen", new Hashtable { { "netgame", hub.gamesData.Games[0] } });
            replay.StartChallenge();
            hub = host.Hub();
            Assert.Equal(new[] { "Challenger", "Rejected", "YourTurn" }, Slots(hub, 3).OrderBy(s => s));

            // back from a finished game, the hub opens the next game that waits for the player
            host.Nav.ResetNav("MainScene");
            // With NextGame set, the hub opens the game that waits for the player by itself, which
            // loads the StartServerAsyncGame scene.
            host.Nav.PushScreen("OnlineMainMenu", new Hashtable { { "NextGame", true } });
            Run(() => ActiveScene == "StartServerAsyncGame");
        }
    }

    /// <summary>
    /// Reads what the first count entries of the hub's game list show, through Net's Shows; the
    /// tests compare this with arrays in which null marks a slot with nothing shown.
    /// </summary>
    static string[] Slots(OnlineMainMenu hub, int count)
    {
        return hub.gameList.mainView.viewObjects.Take(count).Select(Shows).ToArray();
    }

    [Fact]
    public void WonMissionsAndAchievementsSyncBothWays()
    {
        using (var host = new Net())
        {
            host.MainScene();
            var token = host.Login("ann");
            // The server is seeded with mission 2 done, while the local repository has only
            // mission 1 done and one of its achievements earned, so each side holds something the
            // other lacks.
            Post("progress/sync", new { missions = new[] { "Chapter1Mission2Easy" }, achievements = new string[0] }, token);
            var repo = new CampaignProgressRepository();
            repo.SetMissionCompleted("Chapter1Mission1Easy");
            var missions = new MissionDataRepository(repo);
            missions.LoadMissionData(1, "Chapter1Mission1Easy").Achievements.First().EarnedSaved = true;

            // One frame runs after the component is made and before StartSync is called.
            var sync = host.Make<SyncProgressOnline>();
            Frame.Run(1);
            sync.StartSync();
            Run(() => !sync.Syncing);
            // Mission 2 came down from the server.
            Assert.True(repo.IsMissionCompleted("Chapter1Mission2Easy"));
            // Posting empty lists reads back the server's state: both missions and the one
            // achievement went up; the names are sorted because the order returned is not checked.
            var server = Post("progress/sync", new { missions = new string[0], achievements = new string[0] }, token);
            Assert.Equal(new[] { "Chapter1Mission1Easy", "Chapter1Mission2Easy" }, server["Progress"].Select(m => (string)m).OrderBy(m => m));
            Assert.Single(server["Achievements"]);
        }
    }

    [Fact]
    public void DeviceRegistersOnceForNotifications()
    {
        using (var host = new Net())
        {
            host.MainScene();
            host.Login("ann");
            int registrations = 0;
            // Only requests to /notify/register are counted; the count is written in the server's
            // log callback, so it is raised with Interlocked here and read with Volatile.Read
            // below.
            host.Server.Log = line => { if (line.StartsWith("POST /notify/register")) Interlocked.Increment(ref registrations); };
            var manager = host.Make<NotifyRegistrationManager>();
            Run(() => !string.IsNullOrEmpty(manager.RegistrationId));
            var id = manager.RegistrationId;
            // After the WwwManager is destroyed a second NotifyRegistrationManager is made; within
            // Until's wait no second registration arrives and the first id is kept.
            Object.Destroy(WwwManager.Find().gameObject);
            host.Make<NotifyRegistrationManager>();
            Assert.False(Until(() => Volatile.Read(ref registrations) > 1, 2));
            Assert.Equal(1, registrations);
            Assert.Equal(id, manager.RegistrationId);
        }
    }

    [Fact]
    public void WaitScreenShowsTheServersRefusalOrTheFailureAndCallsNothingBack()
    {
        using (var host = new Net())
        {
            host.MainScene();
            host.Login("ann");
            LoginInfo.Instance.RecordLogout();
            var login = host.Open<LoginUI>("LoginUI");
            login.name.text = "ann";
            login.password.text = "wrong";
            login.checkLogIn();
            // A wrong password shows the server's refusal on the wait screen and leaves the user
            // logged out.
            Waiting(w => w.label.text == "Wrong user name or password");
            Assert.False(LoginInfo.Instance.IsLoggedIn);

            var signup = host.Open<Signup>("SignUp");
            // "ANN" is refused as taken, because the name already exists as "ann" in another case.
            signup.name.text = "ANN";
            signup.password.text = "pw";
            signup.checkSignUp();
            Waiting(w => w.label.text == "User name is already taken");

            // With the server stopped the request fails; the wait ends once it is done and the
            // label has changed from "Logging in".
            host.Server.Stop();
            login = host.Open<LoginUI>("LoginUI");
            login.checkLogIn();
            var wait = Waiting(w => w.www != null && w.www.isDone && w.label.text != "Logging in");
            // The label then shows the request's own error text, nobody is logged in, and
            // cancelling returns to the log-in screen.
            Assert.Equal(wait.www.error, wait.label.text);
            Assert.False(LoginInfo.Instance.IsLoggedIn);
            wait.Cancel();
            Shown<LoginUI>();
        }
    }
}
