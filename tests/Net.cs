// Test helper for the online tests: the server stand-in on a free loopback port, accounts on it, the nav manager,
// LoginInfo and an event system, a fresh data folder, and the objects of the scenes that the screens load, made as
// the editor would have made them (fields filled as the inspector would: server calls with their endpoints).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class Net : IDisposable
{
    public readonly StandInServer.GameServer Server = new StandInServer.GameServer();
    public readonly UiNavManager Nav;
    // scene name -> what the scene holds, made when the engine loads it; any other scene holds a plain screen of its name
    public readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
    public readonly List<string> Log = new List<string>();
    readonly string data = Path.Combine(Path.GetTempPath(), "online-tests-" + Guid.NewGuid().ToString("N"));

    static readonly Dictionary<string, string> Endpoints = new Dictionary<string, string>
    {
        { "loginCall", "login" }, { "wwwCallLogin", "login" }, { "wwwCallRegister", "register" },
        { "changePasswordCall", "changepassword" }, { "setAvatarCall", "avatars/set" }, { "listAvatarsCall", "avatars/list" },
        { "syncProgressCall", "progress/sync" }, { "listGamesCall", "games/list" }, { "startChallengeCall", "challenges/start" },
        { "acceptChallengeCall", "challenges/accept" }, { "rejectChallengeCall", "challenges/reject" },
        { "networkCall", "notify/register" }, { "listMovesCall", "games/moves" }, { "sendMoveCall", "games/move" },
        { "serverCall", "match" }, { "saveReceiptCall", "purchases/receipt" }, { "syncDlcsCall", "purchases/sync" },
    };

    public Net()
    {
        Frame.Reset();
        System.Threading.ThreadPool.SetMinThreads(32, 32);
        UnityEngine.Purchasing.BillingStandIn.Paid = false;
        Application.persistentDataPath = data;
        Server.Start();
        ServerWwwCall.ServerUrl = Server.Url;
        Application.logMessageReceived += (text, trace, type) => { lock (Log) Log.Add(text); };
        com.belvaro.QualeniaLogger.LogEntryAdded += (text, trace, type) => { lock (Log) Log.Add(text); };
        Nav = new UiNavManager { StandaloneLevels = new string[0], globals = new GameObject[0], psGlobals = new PlatformSpecificInst[0] };
        Nav.fadeInTime = Nav.fadeOutTime = 0.05f;
        Object.DontDestroyOnLoad(new GameObject("EventSystem").AddComponent<EventSystem>().gameObject);
        Object.DontDestroyOnLoad(new GameObject("LoginInfo").AddComponent<LoginInfo>().gameObject);
        Scenes["WwwJsonScreen"] = () => Make<WwwJsonScreen>();
        Scenes["OnlineMainMenu"] = () => MakeHub();
        SceneManager.sceneLoaded += (s, m) =>
        {
            Action make;
            if (Scenes.TryGetValue(s.name, out make)) make();
            else Make(typeof(UiScreen), s.name, 0);
        };
    }

    public void Dispose()
    {
        Frame.TimeStep = 1f / 60;
        UnityEngine.Purchasing.BillingStandIn.Paid = false;
        Frame.Reset();
        Server.Stop();
        try { Directory.Delete(data, true); } catch (IOException) { }
    }

    public static T Add<T>(GameObject go) where T : Component
    {
        return go.AddComponent<T>();
    }

    public static T Child<T>(GameObject parent, string name) where T : Component
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return Add<T>(go);
    }

    // An inactive root; SetActive(true) wakes its scripts after the test has set their fields, as a loaded scene does.
    public static GameObject Root(string name)
    {
        var root = new GameObject(name);
        root.SetActive(false);
        return root;
    }

    public T Screen<T>(GameObject root) where T : UiScreen
    {
        var s = Child<T>(root, typeof(T).Name);
        s.navManager = Nav;
        return s;
    }

    public static Button Button(GameObject parent, string name)
    {
        var b = Child<Button>(parent, name);
        Child<Text>(b.gameObject, "Label");
        return b;
    }

    // The first scene, with what the test puts on its screen, made each time it loads.
    public void MainScene(Action<GameObject> setup = null)
    {
        Scenes["MainScene"] = () =>
        {
            var root = Root("MainScene");
            Screen<UiScreen>(root);
            setup?.Invoke(root);
            root.SetActive(true);
        };
        SceneManager.LoadScene("MainScene");
        Frame.Run(2);
    }

    public T Call<T>(GameObject parent, string endpoint) where T : ServerWwwCall
    {
        var c = Child<T>(parent, endpoint);
        c.endpoint = endpoint;
        return c;
    }

    public WwwCall WwwCall(string endpoint)
    {
        var settings = new WwwCallSettings();
        settings.ServerUrl = Server.Url;
        return new WwwCall { settings = settings, endpoint = endpoint, timeout = 10 };
    }

    // A post to the server stand-in (a path) or to a url.
    public static JObject Post(string url, object body, string auth = null)
    {
        using (var http = new HttpClient())
        {
            var req = new HttpRequestMessage(HttpMethod.Post, new Uri(new Uri(ServerWwwCall.ServerUrl), url)) { Content = new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json") };
            if (auth != null) req.Headers.Add("Auth", auth);
            return JObject.Parse(http.SendAsync(req).Result.Content.ReadAsStringAsync().Result);
        }
    }

    // A new account on the server; returns its token.
    public string Account(string name, string password = "pw")
    {
        Post("register", new { UserName = name, Password = password, Email = name + "@test", Platform = "test" });
        return (string)Post("login", new { UserName = name, Password = password })["Token"];
    }

    // A new account, recorded in LoginInfo as a log-in does.
    public string Login(string name, string password = "pw")
    {
        var token = Account(name, password);
        LoginInfo.Instance.RecordLogin(name, token);
        return token;
    }

    public static bool Until(Func<bool> condition, int seconds = 10)
    {
        return Frame.RunUntil(condition, 1000000, TimeSpan.FromSeconds(seconds));
    }

    public static void Run(Func<bool> until)
    {
        Assert.True(Until(until, 20));
    }

    public bool Logged(string part)
    {
        lock (Log) return Log.Exists(l => l.Contains(part));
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
