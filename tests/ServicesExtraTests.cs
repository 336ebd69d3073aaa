using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using qualenia.cardsystem;
using qualenia.uxml;
using static Net;

// Issue 8, jobs 2-7: Steam (off), ads, telemetry, bug reports, UXML pages and asset bundles, on the server stand-in.
public class ServicesExtraTests : IDisposable
{
    readonly Net net = new Net();

    public void Dispose()
    {
        Debug.isDebugBuild = false;
        net.Dispose();
    }

    // The main scene with its ad banner (events joined as in the editor); the urls of the ads it shows, in order.
    QualeniaAdScript AdScene(List<string> shown, QualeniaImageAd[] image = null)
    {
        QualeniaAdScript ads = null;
        net.Scenes["MainScene"] = () =>
        {
            var root = Root("MainScene");
            var ui = net.Screen<MainSceneUI>(root);
            ui.versionText = Child<Text>(root, "Version");
            var banner = Child<QualeniaImageAd>(root, "Banner");
            banner.adButton = Child<Image>(banner.gameObject, "AdButton");
            ads = Child<QualeniaAdScript>(root, "Ads");
            ads.AdUrl = net.Server.Url + "ads/list";
            ads.FilterAd.AddListener(ui.FilterAd);
            ads.HandleCustomAdClick.AddListener(ui.HandleCustomAd);
            ads.HandleShowAd.AddListener(banner.ShowAd);
            ads.HandleShowAd.AddListener(ad => shown.Add(ad.url));
            ads.HandleHideAd.AddListener(ad => banner.HideAd());
            if (image != null) image[0] = banner;
            root.SetActive(true);
        };
        SceneManager.LoadScene("MainScene");
        Frame.Run(2);
        return ads;
    }

    void PurchaseScene()
    {
        net.Scenes["PurchaseScreen"] = () =>
        {
            var root = Root("PurchaseScreen");
            net.Screen<UiScreen>(root);
            root.SetActive(true);
        };
    }

    [Fact]
    public void AdsAreFetchedFilteredRotatedAndClicked()
    {
        net.Login("viewer");
        PurchaseScene();
        var shown = new List<string>();
        var banner = new QualeniaImageAd[1];
        var ads = AdScene(shown, banner);
        var board = net.Server.Url + "uxml/board";
        Assert.True(Until(() => shown.Distinct().Count() == 2 && shown.Count >= 3, 60));
        Assert.Equal(new[] { "#fullversion", board }, shown.Distinct().OrderBy(u => u));
        Assert.NotEqual(shown[0], shown[1]);
        Assert.NotNull(banner[0].adButton.sprite);

        Until(() => ads.ActiveAd.url == board);
        ads.OnAdClick();
        Assert.Equal(board, Frame.LastOpenedUrl);
        Until(() => ads.ActiveAd.url == "#fullversion");
        ads.OnAdClick();
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "PurchaseScreen"));
        Assert.Single(Frame.OpenedUrls);

        // bought: the full-version ad is left out
        new PurchaseRepository().SetPurchased(true);
        shown.Clear();
        ads = AdScene(shown);
        Assert.True(Until(() => shown.Count >= 2, 60));
        Assert.All(shown, u => Assert.Equal(board, u));

        // the server gone: no ads and nothing thrown
        net.Server.Stop();
        shown.Clear();
        ads = AdScene(shown);
        Frame.Run(600);
        Assert.Empty(shown);
        Assert.Null(ads.ActiveAd);
    }

    [Fact]
    public void AdvertisementsManagerCyclesTheServersAds()
    {
        var root = Root("Ads");
        var manager = Child<AdvertisementsManager>(root, "Manager");
        manager.configUrl = net.Server.Url + "ads/data.xml";
        manager.addTimestamp = true;
        manager.fader = Child<FadeInOutAlpha>(root, "Fader");
        manager.fader.target = Child<CanvasGroup>(root, "Group");
        manager.adImage = Child<RawImage>(root, "Image");
        root.SetActive(true);
        Assert.True(Until(() => manager.adImage.texture != null));
        manager.OpenUrl();
        Assert.Equal("#fullversion", Frame.LastOpenedUrl);
        Frame.Run(60);
        Assert.Equal(1f, manager.fader.target.alpha);
        var first = manager.adImage.texture;
        Assert.True(Until(() => manager.adImage.texture != first));
        manager.OpenUrl();
        Assert.Equal(net.Server.Url + "uxml/board", Frame.LastOpenedUrl);
    }

    WwwCall Call(GameObject parent, string endpoint)
    {
        var call = Child<WwwCall>(parent, endpoint);
        call.settings = new WwwCallSettings();
        call.settings.ServerUrl = net.Server.Url;
        call.endpoint = endpoint;
        call.timeout = 10;
        return call;
    }

    [Fact]
    public void TelemetryIsSavedAndSubmittedToTheServer()
    {
        // no prefab: the trace is dropped, nothing thrown
        TelemetrySaver.SaveTraceOnServer("lost", "here", "Test");

        var prefab = new GameObject("TelemetrySaverPrefab");
        prefab.SetActive(false);
        var saver = Add<TelemetrySaver>(prefab);
        saver.wwwEventSaveCall = Call(prefab, "telemetry/event");
        saver.wwwTraceSaveCall = Call(prefab, "telemetry/trace");
        Resources.Register("TelemetrySaverPrefab", prefab);
        TelemetrySaver.SaveTraceOnServer("Server answer with error", "at Call()", "NetworkHelpers.GetWwwText");
        TelemetrySaver.SaveEventOnServer(new Dictionary<string, object> { { "name", "won" }, { "properties", new Dictionary<string, object>() } });
        TelemetrySaver.SaveException(new InvalidOperationException("boom"), "Board");
        Assert.True(Until(() => net.Server.Telemetry.Count == 3 && UnityEngine.Object.FindObjectsOfType<TelemetrySaver>().Length == 0));
        var got = net.Server.Telemetry.ToDictionary(t => t.Value.Contains("boom") ? "exception" : t.Key, t => JObject.Parse(t.Value));
        Assert.Equal("M:Server answer with error | ST:at Call()", (string)got["/telemetry/trace"]["message"]);
        Assert.Equal("NetworkHelpers.GetWwwText", (string)got["/telemetry/trace"]["properties"]["method"]);
        Assert.Equal(QualeniaVersionNumber.Instance.ToString(), (string)got["/telemetry/event"]["properties"]["appversion"]);
        Assert.Equal("Board", (string)got["exception"]["source"]);

        // the component: its token first, then each event with it
        var root = Root("Telemetry");
        Child<Telemetry>(root, "Telemetry").ServerUrl = net.Server.Url + "telemetry/token";
        root.SetActive(true);
        Telemetry.Instance.Submit("early");
        Assert.True(Until(() => PlayerPrefs.GetString("telemetry.auth") != string.Empty));
        Telemetry.Instance.Submit("won", "turns", 12, "score", 1.5f);
        Assert.True(Until(() => net.Server.Telemetry.Count == 4));
        var sent = JObject.Parse(net.Server.Telemetry[3].Value);
        Assert.Equal("/telemetry/send", net.Server.Telemetry[3].Key);
        Assert.Equal("won", (string)sent["event"]);
        Assert.Equal("12", (string)sent["turns"]);
        Assert.Equal(1.5, (double)sent["score"]);
        Assert.Equal(Application.platform.ToString(), (string)sent["Platform"]);
    }

    [Fact]
    public void BugReportFromTheConsoleGetsItsIdAndAnEmptyOneIsRefused()
    {
        Debug.isDebugBuild = true;
        var prefab = new GameObject("BugReporter");
        prefab.SetActive(false);
        var form = Add<BugReporter>(prefab);
        form.canvasGroup = Add<CanvasGroup>(prefab);
        form.sendingPanel = Child<BugReporterSendingPanel>(prefab, "Sending");
        form.sendingPanel.gameObject.SetActive(false);
        form.sendingPanel.loadingObject = new GameObject("Loading");
        form.sendingPanel.loadingObject.transform.SetParent(form.sendingPanel.transform);
        form.sendingPanel.resultText = Child<Text>(form.sendingPanel.gameObject, "Result");
        form.reporterInput = Child<InputField>(prefab, "Reporter");
        form.issueDescriptionInput = Child<InputField>(prefab, "Issue");
        form.stepsToReproduceInput = Child<InputField>(prefab, "Steps");
        form.systemInfoToggle = Child<Toggle>(prefab, "SystemInfo");
        form.screenshotToggle = Child<Toggle>(prefab, "Screenshot");
        form.systemInfoToggle.isOn = form.screenshotToggle.isOn = true;
        form.wwwCall = Call(prefab, "bugs");
        Resources.Register("BugReporter", prefab);

        var root = Root("Scene");
        var console = Child<qualenia.cardsystem.Console>(root, "Console");
        console.canvasRoot = new GameObject("Canvas");
        console.canvasRoot.transform.SetParent(root.transform);
        console.text = Child<Text>(console.canvasRoot, "Text");
        console.input = Child<InputField>(console.canvasRoot, "Input");
        console.scrollRect = Child<ScrollRect>(console.canvasRoot, "Scroll");
        console.bugReporterPrefab = prefab;
        Child<BugReporterData>(root, "Data");
        root.SetActive(true);
        Frame.Run(1);
        Debug.LogWarning("the card stayed in the hand");

        console.ShowBugReporter();
        Frame.Run(1);
        var reporter = UnityEngine.Object.FindObjectOfType<BugReporter>();
        reporter.reporterInput.text = "tester";
        reporter.SendClick();
        Assert.True(Until(() => reporter.sendingPanel.resultText.text != string.Empty));
        Assert.Equal("Error: Please describe the issue", reporter.sendingPanel.resultText.text);
        reporter.CloseSenderClick();
        Assert.False(reporter.sendingPanel.gameObject.activeSelf);

        reporter.issueDescriptionInput.text = "A card stays in the hand";
        reporter.SendClick();
        Assert.True(Until(() => reporter.sendingPanel.resultText.text.StartsWith("Bug")));
        Assert.Equal("Bug ID is \"BUG-1\"", reporter.sendingPanel.resultText.text);
        var sent = net.Server.BugReports.Single();
        Assert.Equal("tester", (string)sent["bugsender"]);
        Assert.Contains("the card stayed in the hand", (string)sent["log"]);
        Assert.Contains("operatingSystem", (string)sent["systeminfo"]);
        Assert.NotEmpty((string)sent["screenshot"]);
        Assert.EndsWith("BugReporterData", (string)sent["dataprovider"]);
        reporter.CloseSenderClick();
        Frame.Run(1);
        Assert.False(reporter);

        console.ShowBugReporter();
        Frame.Run(1);
        Assert.Equal("tester", UnityEngine.Object.FindObjectOfType<BugReporter>().reporterInput.text);
    }

    // A screen with a UXML browser whose context holds one object per tag (its children, as in the editor).
    UxmlBrowser Browser(string startUrl, string startContent)
    {
        UxmlBrowser browser = null;
        net.Scenes["Board"] = () =>
        {
            var root = Root("Board");
            net.Screen<UiScreen>(root);
            var context = Child<UxmlContext>(root, "Context");
            Child<VerticalLayoutGroup>(context.gameObject, "page");
            Child<Text>(context.gameObject, "text");
            var input = Child<InputField>(context.gameObject, "input");
            input.placeholder = Child<Text>(input.gameObject, "Placeholder");
            Button(context.gameObject, "button");
            browser = Child<UxmlBrowser>(root, "Browser");
            browser._context = context;
            browser._target = Child<RectTransform>(root, "Target").gameObject;
            browser._statusText = Child<Text>(root, "Status");
            browser._statusObject = browser._statusText.gameObject;
            browser.CallSettings = new WwwCallSettings { ServerUrl = net.Server.Url };
            browser._startUrl = startUrl;
            browser._startContent = startContent;
            root.SetActive(true);
        };
        net.Nav.PushScreen("Board", new Hashtable());
        Assert.True(Until(() => browser != null && browser._target.GetComponentsInChildren<Text>().Length > 0 && !net.Nav.IsLocked()));
        return browser;
    }

    static string[] Texts(UxmlBrowser b)
    {
        return b._target.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
    }

    static void Click(UxmlBrowser b, string label)
    {
        b._target.GetComponentsInChildren<Button>().Single(x => x.GetComponentInChildren<Text>().text == label).onClick.Invoke();
    }

    [Fact]
    public void UxmlPagesAreBuiltInlineAndFromTheServerAndTheirActionsWork()
    {
        Debug.isDebugBuild = true;
        var logged = new List<string>();
        LogEntryAddedEventHandler onLog = (msg, stack, type) => logged.Add(msg);
        QualeniaLogger.LogEntryAdded += onLog;
        try
        {
            net.MainScene();
            PurchaseScene();
            var b = Browser(null, "<page><text text=\"Hello\" fontsize=\"20\"/><button text=\"Go\" onclick=\"log:clicked|url:http://127.0.0.1/help\"/>"
                + "<button text=\"Other\" onclick=\"custom\"/><button text=\"Away\" onclick=\"popandpush:PurchaseScreen\"/></page>");
            Assert.Equal(new[] { "Hello", "Go", "Other", "Away" }, Texts(b));
            Assert.Equal(20, b._target.GetComponentInChildren<Text>().fontSize);
            string custom = null;
            b.ClickHandler = s => custom = s;
            Click(b, "Go");
            Click(b, "Other");
            Assert.Contains("clicked", logged);
            Assert.Equal("http://127.0.0.1/help", Frame.LastOpenedUrl);
            Assert.Equal("custom", custom);
            Click(b, "Away");
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "PurchaseScreen" && !net.Nav.IsLocked()));

            // the server's page: post: sends the form, go: and postempty: load again, popscreen goes back
            b = Browser("uxml/board", null);
            var loads = 0;
            b.WwwLoaded += w => loads++;
            Assert.Equal(new[] { "0 messages", "Your message", "Post", "Refresh", "Back" }, Texts(b));
            b._target.GetComponentInChildren<InputField>().text = "hello board";
            Click(b, "Post");
            Assert.True(Until(() => Texts(b)[0] == "1 messages"));
            Assert.Equal("hello board", Texts(b)[1]);
            Click(b, "Refresh");
            Assert.True(Until(() => loads == 2 && Texts(b).Length == 6));
            b.LoadDocument("<page><button text=\"Missing\" onclick=\"go:" + net.Server.Url + "uxml/none\"/></page>");
            Click(b, "Missing");
            Assert.True(Until(() => b._statusObject.activeSelf));
            Assert.Contains("404", b._statusText.text);
            Assert.False(b._target.activeSelf);
            b.LoadDocument("<page><button text=\"Again\" onclick=\"postempty:" + net.Server.Url + "uxml/board\"/></page>");
            Assert.False(b._statusObject.activeSelf);
            Click(b, "Again");
            Assert.True(Until(() => loads == 3 && Texts(b).Length == 6));
            Assert.Equal("1 messages", Texts(b)[0]);
            Click(b, "Back");
            Assert.True(Until(() => SceneManager.GetActiveScene().name == "PurchaseScreen" && !net.Nav.IsLocked()));
        }
        finally
        {
            QualeniaLogger.LogEntryAdded -= onLog;
        }
    }

    [Fact]
    public void WithoutSteamPlayOnlineGoesToTheLoginAndTheSteamLoginStopsAtItsError()
    {
        PurchaseScene();
        net.Scenes["LoginUI"] = net.Scenes["PurchaseScreen"];
        SteamLoginScript steam = null;
        net.Scenes["SteamLoginScreen"] = () =>
        {
            var root = Root("SteamLoginScreen");
            steam = net.Screen<SteamLoginScript>(root);
            steam.statusText = Child<Text>(root, "Status");
            steam.cancelButton = Button(root, "Cancel").gameObject;
            steam.loginWwwCall = net.Call<ServerWwwCall>(root, "login");
            root.SetActive(true);
        };
        AdScene(new List<string>());
        UnityEngine.Object.FindObjectOfType<MainSceneUI>().PlayOnline();
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "LoginUI" && !net.Nav.IsLocked()));

        // as a Steam build would: the login screen finds no running client and offers to cancel
        net.Nav.PopAndPushScreen("SteamLoginScreen", new Hashtable());
        Assert.True(Until(() => steam != null && steam.statusText.text == "Error: Steam not initialized" && !net.Nav.IsLocked()));
        Assert.True(steam.cancelButton.activeSelf);
        steam.CancelLogin();
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "MainScene"));
    }
}
