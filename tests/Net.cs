// Test helper for the online tests: the server stand-in on a free loopback port, accounts on it, the nav manager,
// and the objects of the scenes that the screens load, made as the editor would have made them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Net : IDisposable
{
    public readonly StandInServer.GameServer Server = new StandInServer.GameServer();
    public readonly UiNavManager Nav;
    // scene name -> what the scene holds, made when the engine loads it
    public readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
    public readonly List<string> Log = new List<string>();

    public Net()
    {
        Frame.Reset();
        System.Threading.ThreadPool.SetMinThreads(32, 32);
        UnityEngine.Purchasing.BillingStandIn.Paid = false;
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "online-tests-" + Guid.NewGuid().ToString("N"));
        Server.LatencyMs = 50;
        Server.Start();
        ServerWwwCall.ServerUrl = Server.Url;
        Application.logMessageReceived += (text, trace, type) => { lock (Log) Log.Add(text); };
        com.belvaro.QualeniaLogger.LogEntryAdded += (text, trace, type) => { lock (Log) Log.Add(text); };
        Nav = new UiNavManager { StandaloneLevels = new string[0], globals = new GameObject[0], psGlobals = new PlatformSpecificInst[0] };
        Nav.fadeInTime = Nav.fadeOutTime = 0.05f;
        var login = new GameObject("LoginInfo");
        Add<LoginInfo>(login);
        UnityEngine.Object.DontDestroyOnLoad(login);
        SceneManager.sceneLoaded += (s, m) =>
        {
            Action make;
            if (Scenes.TryGetValue(s.name, out make)) make();
        };
    }

    public void Dispose()
    {
        Frame.TimeStep = 1f / 60;
        UnityEngine.Purchasing.BillingStandIn.Paid = false;
        Frame.Reset();
        Server.Stop();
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
        Child<UnityEngine.EventSystems.EventSystem>(root, "EventSystem");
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

    // The wait screen of a JSON call, made when its scene loads.
    public void WaitScreens()
    {
        Scenes["WwwJsonScreen"] = () =>
        {
            var root = Root("WwwJsonScreen");
            var s = Screen<WwwJsonScreen>(root);
            s.header = Child<Text>(root, "Header");
            s.label = Child<Text>(root, "Label");
            s.cancelButton = Button(root, "Cancel");
            s.cancelText = Child<Text>(root, "CancelText");
            root.SetActive(true);
        };
    }

    public static JObject Post(string url, object body, string auth = null)
    {
        using (var http = new HttpClient())
        {
            var req = new HttpRequestMessage(HttpMethod.Post, url) { Content = new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json") };
            if (auth != null) req.Headers.Add("Auth", auth);
            return JObject.Parse(http.SendAsync(req).Result.Content.ReadAsStringAsync().Result);
        }
    }

    // A new account on the server; returns its token.
    public string Account(string name)
    {
        Post(Server.Url + "register", new { UserName = name, Password = "pw", Email = name + "@test", Platform = "test" });
        return (string)Post(Server.Url + "login", new { UserName = name, Password = "pw" })["Token"];
    }

    public string Login(string name)
    {
        var token = Account(name);
        LoginInfo.Instance.RecordLogin(name, token);
        return token;
    }

    public static bool Until(Func<bool> condition, int seconds = 10)
    {
        return Frame.RunUntil(condition, 1000000, TimeSpan.FromSeconds(seconds));
    }

    public bool Logged(string part)
    {
        lock (Log) return Log.Exists(l => l.Contains(part));
    }
}
