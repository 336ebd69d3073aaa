using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;
using qualenia.cardsystem;
using qualenia.uxml;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Net;

// Issue 8: the branches and error paths of ads, telemetry, bug reports and UXML pages that ServicesTests' runs don't take.
public class ServicesExtraTests : IDisposable
{
    readonly Net net = new Net();

    public void Dispose()
    {
        net.Dispose();
    }

    [Fact]
    public void AdsWithoutTheServerShowNothingAndTheManagerCyclesItsAds()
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

        // the server gone: the banner gets no ads and nothing is thrown
        net.Server.Stop();
        var shown = new List<AdData>();
        var ads = Child<QualeniaAdScript>(Root("Banner"), "Ads");
        ads.AdUrl = net.Server.Url + "ads/list";
        ads.HandleShowAd.AddListener(shown.Add);
        ads.gameObject.transform.parent.gameObject.SetActive(true);
        Frame.Run(600);
        Assert.Empty(shown);
        ads.OnAdClick();
        Assert.Equal(2, Frame.OpenedUrls.Count);
    }

    [Fact]
    public void TelemetryWithoutItsPrefabOrTokenIsDropped()
    {
        TelemetrySaver.SaveTraceOnServer("lost", "here", "Test");
        var root = Root("Telemetry");
        Child<Telemetry>(root, "Telemetry").ServerUrl = net.Server.Url + "telemetry/token";
        root.SetActive(true);
        Telemetry.Instance.Submit("early");
        Assert.True(Until(() => PlayerPrefs.GetString("telemetry.auth") != string.Empty));
        Frame.Run(30);
        Assert.Empty(net.Server.Telemetry);
    }

    [Fact]
    public void BugReporterStaysOpenAfterAFailureClosesAfterASendAndRemembersTheSender()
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
        form.screenshotToggle.isOn = true;
        form.wwwCall = net.WwwCall("bugs");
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

        console.ShowBugReporter();
        Frame.Run(1);
        var reporter = UnityEngine.Object.FindObjectOfType<BugReporter>();
        reporter.reporterInput.text = "tester";
        reporter.SendClick();
        Assert.True(Until(() => reporter.sendingPanel.resultText.text != string.Empty));
        reporter.CloseSenderClick();
        Assert.False(reporter.sendingPanel.gameObject.activeSelf);
        Assert.True(reporter);

        reporter.issueDescriptionInput.text = "A card stays in the hand";
        reporter.SendClick();
        Assert.True(Until(() => reporter.sendingPanel.resultText.text.StartsWith("Bug")));
        var sent = net.Server.BugReports.Single();
        Assert.NotEmpty((string)sent["screenshot"]);
        Assert.EndsWith("BugReporterData", (string)sent["dataprovider"]);
        reporter.CloseSenderClick();
        Frame.Run(1);
        Assert.False(reporter);

        console.ShowBugReporter();
        Frame.Run(1);
        Assert.Equal("tester", UnityEngine.Object.FindObjectOfType<BugReporter>().reporterInput.text);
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
    public void UxmlPostEmptyPopAndPushOwnHandlerAndAMissingPage()
    {
        net.MainScene();
        net.Scenes["PurchaseScreen"] = () =>
        {
            var root = Root("PurchaseScreen");
            net.Screen<UiScreen>(root);
            root.SetActive(true);
        };
        UxmlBrowser b = null;
        net.Scenes["Board"] = () =>
        {
            var root = Root("Board");
            net.Screen<UiScreen>(root);
            var context = Child<UxmlContext>(root, "Context");
            Child<VerticalLayoutGroup>(context.gameObject, "page");
            Child<Text>(context.gameObject, "text");
            Child<Image>(context.gameObject, "image");
            Button(context.gameObject, "button");
            b = Child<UxmlBrowser>(root, "Browser");
            b._context = context;
            b._target = Child<RectTransform>(root, "Target").gameObject;
            b._statusText = Child<Text>(root, "Status");
            b._statusObject = b._statusText.gameObject;
            b._startContent = "<page><text text=\"Hello\" fontsize=\"20\"/><image name=\"Pic\" image=\"" + net.Server.Url + "ads/0.png\"/><button text=\"Own\" onclick=\"own\"/>"
                + "<button text=\"Again\" onclick=\"postempty:" + net.Server.Url + "uxml/board\"/>"
                + "<button text=\"Missing\" onclick=\"go:" + net.Server.Url + "uxml/none\"/>"
                + "<button text=\"Away\" onclick=\"popandpush:PurchaseScreen\"/></page>";
            root.SetActive(true);
        };
        net.Nav.PushScreen("Board", new Hashtable());
        Assert.True(Until(() => b != null && Texts(b).Length > 0 && !net.Nav.IsLocked()));
        Assert.Equal(new[] { "Hello", "Own", "Again", "Missing", "Away" }, Texts(b));
        Assert.Equal(20, b._target.GetComponentInChildren<Text>().fontSize);
        Assert.NotNull(b._target.GetComponentsInChildren<Image>().Single(i => i.name == "Pic").sprite);
        string own = null;
        b.ClickHandler = s => own = s;
        Click(b, "Own");
        Assert.Equal("own", own);

        Click(b, "Missing");
        Assert.True(Until(() => b._statusObject.activeSelf));
        Assert.Contains("404", b._statusText.text);
        Assert.False(b._target.activeSelf);
        b.LoadText(b._startContent);
        Assert.True(Until(() => b._target.activeSelf && Texts(b).Length == 5));
        Assert.False(b._statusObject.activeSelf);

        Click(b, "Again");
        Assert.True(Until(() => Texts(b).Contains("0 messages")));
        b.LoadText(b._startContent);
        Assert.True(Until(() => Texts(b).Contains("Away")));
        Click(b, "Away");
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "PurchaseScreen" && !net.Nav.IsLocked()));
    }
}
