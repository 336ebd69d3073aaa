using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using StandInServer;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// What the editor and the first scene give the online screens in a test: the server stand-in on a free loopback
// port, the nav manager asset, LoginInfo and an event system, a fresh data folder, and each screen's objects built
// when the nav manager loads its scene (fields filled as the inspector would: server calls with their endpoints).
public sealed class ServerHost : IDisposable
{
    public readonly GameServer Server = new GameServer();
    public readonly UiNavManager Nav = new UiNavManager
    {
        StandaloneLevels = new string[0], globals = new GameObject[0], psGlobals = new PlatformSpecificInst[0]
    };
    // Scene name -> what its scene holds; any other scene holds a plain screen of its name.
    public readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
    readonly string data = Path.Combine(Path.GetTempPath(), "online-test-" + Guid.NewGuid().ToString("N"));

    static readonly Dictionary<string, string> Endpoints = new Dictionary<string, string>
    {
        { "loginCall", "login" }, { "wwwCallLogin", "login" }, { "wwwCallRegister", "register" },
        { "changePasswordCall", "changepassword" }, { "setAvatarCall", "avatars/set" }, { "listAvatarsCall", "avatars/list" },
        { "syncProgressCall", "progress/sync" }, { "listGamesCall", "games/list" }, { "startChallengeCall", "challenges/start" },
        { "acceptChallengeCall", "challenges/accept" }, { "rejectChallengeCall", "challenges/reject" },
        { "networkCall", "notify/register" }, { "listMovesCall", "games/moves" }, { "sendMoveCall", "games/move" },
        { "serverCall", "match" }, { "saveReceiptCall", "purchases/receipt" }, { "syncDlcsCall", "purchases/sync" },
    };

    public ServerHost()
    {
        Frame.Reset();
        Application.persistentDataPath = data;
        Server.LatencyMs = 50;
        Server.Start();
        ServerWwwCall.ServerUrl = Server.Url;
        Object.DontDestroyOnLoad(new GameObject("EventSystem").AddComponent<EventSystem>().gameObject);
        Object.DontDestroyOnLoad(new GameObject("LoginInfo").AddComponent<LoginInfo>().gameObject);
        Scenes["WwwJsonScreen"] = () => Make<WwwJsonScreen>();
        Scenes["OnlineMainMenu"] = () => MakeHub();
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            Action build;
            if (Scenes.TryGetValue(scene.name, out build)) build();
            else Make(typeof(UiScreen), scene.name, 0);
        };
        SceneManager.LoadScene("MainScene");
        Frame.Run(1);
    }

    public void Dispose()
    {
        Server.Stop();
        Frame.Reset();
        try { Directory.Delete(data, true); } catch (IOException) { }
    }

    public static void Run(Func<bool> until)
    {
        Assert.True(Frame.RunUntil(until, 100000, TimeSpan.FromSeconds(20)));
    }

    public static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }

    public static string ActiveScene
    {
        get { return SceneManager.GetActiveScene().name; }
    }

    // The scene of a screen: the screen, its fields filled.
    public void Scene<T>(string scene, Action<T> setup = null) where T : UiScreen
    {
        Scenes[scene] = () => Make(setup);
    }

    // Pushes a screen as a button would and runs until its Start has run.
    public T Open<T>(string scene, Hashtable args = null) where T : UiScreen
    {
        if (!Scenes.ContainsKey(scene)) Scene<T>(scene);
        Nav.PushScreen(scene, args ?? new Hashtable());
        return Shown<T>();
    }

    // The hub once its list is in.
    public OnlineMainMenu Hub()
    {
        var hub = Shown<OnlineMainMenu>();
        Run(() => !hub.gamesData.Refreshing);
        Frame.Run(1);
        return hub;
    }

    public static T Shown<T>() where T : UiScreen
    {
        Frame.Run(1);
        Run(() => Find<T>() != null && !Find<T>().navManager.IsLocked());
        Frame.Run(1);
        return Find<T>();
    }

    // The wait screen once the condition holds, e.g. its label shows the outcome.
    public static WwwJsonScreen Waiting(Func<WwwJsonScreen, bool> until)
    {
        Run(() => Find<WwwJsonScreen>() != null && until(Find<WwwJsonScreen>()));
        return Find<WwwJsonScreen>();
    }

    // An account made and logged in on the server, and recorded in LoginInfo as a log-in does.
    public string Account(string name, string password = "pw")
    {
        Post("register", new { UserName = name, Password = password, Email = "", Platform = "" });
        var token = (string)Post("login", new { UserName = name, Password = password })["Token"];
        LoginInfo.Instance.RecordLogin(name, token);
        return token;
    }

    public JObject Post(string path, object body, string token = null)
    {
        using (var http = new HttpClient())
        {
            var request = new HttpRequestMessage(HttpMethod.Post, Server.Url + path)
            {
                Content = new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json")
            };
            if (token != null) request.Headers.Add("Auth", token);
            return JObject.Parse(http.SendAsync(request).Result.Content.ReadAsStringAsync().Result);
        }
    }

    // A behaviour on a new object, its fields set by setup, the rest filled as the editor would, then awake.
    public T Make<T>(Action<T> setup = null, int depth = 3) where T : Component
    {
        return (T)Make(typeof(T), typeof(T).Name, depth, c => setup?.Invoke((T)c));
    }

    Component Make(Type type, string name, int depth, Action<Component> setup = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        var c = go.AddComponent(type);
        setup?.Invoke(c);
        Fill(c, depth);
        go.SetActive(true);
        return c;
    }

    void Fill(object target, int depth)
    {
        foreach (var f in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            var value = f.GetValue(target);
            var t = f.FieldType;
            if (value != null && !(value is Object) && t.IsClass && t.IsSerializable && depth > 0) Fill(value, depth - 1);
            if (value is Object o ? o : value != null) continue;
            if (t == typeof(UiNavManager)) f.SetValue(target, Nav);
            else if (t == typeof(ServerWwwCall) && Endpoints.ContainsKey(f.Name))
                f.SetValue(target, Make<ServerWwwCall>(s => s.endpoint = Endpoints[f.Name]));
            else if (t == typeof(GameObject)) f.SetValue(target, new GameObject(f.Name));
            else if (depth <= 0 || t.IsAbstract || typeof(UiScreen).IsAssignableFrom(t)) continue;
            else if (typeof(Component).IsAssignableFrom(t)) f.SetValue(target, Make(t, f.Name, depth - 1));
        }
    }

    // The hub: its games data and a list of six game buttons, each showing one object per game status.
    OnlineMainMenu MakeHub()
    {
        var slots = Enumerable.Range(0, 6).Select(i =>
        {
            var slot = new GameObject("slot" + i);
            slot.AddComponent<OnlineGameButton>().stateInfo = ((NetworkGameStatus[])Enum.GetValues(typeof(NetworkGameStatus)))
                .Select(s =>
                {
                    var shown = new GameObject(s.ToString());
                    shown.transform.SetParent(slot.transform);
                    return new OnlineGameButtonStateInfo { ButtonState = s, actives = new[] { shown } };
                }).ToArray();
            return slot;
        }).ToArray();
        return Make<OnlineMainMenu>(m => m.gameList = Make<GuiScrollList>(l =>
        {
            l.mainView = new GuiScrollList_CustomView { viewObjects = slots, setEvent = new GuiScrollList.SetGuiScrollListViewEvent() };
            l.mainView.setEvent.AddListener(m.SetGameButton);
        }));
    }

    // The status a hub slot shows.
    public static string Shows(GameObject slot)
    {
        return slot.activeSelf ? string.Join(",", slot.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)) : null;
    }
}
