/*
 * Drives the game's online services end to end inside Unity scenes built in code: buying the full
 * version, ads, telemetry, bug reports, UXML board pages, Steam login and the screen stack. Each
 * test gets a fresh Net and disposes it afterwards. Its Server answers the HTTP calls at
 * Server.Url, its Nav pushes and pops screens, and its Scenes maps a screen name to a builder that
 * creates that screen's objects when it is shown. Objects are assembled with the statically
 * imported Root, Child, Add and Button helpers. Until waits for a condition and Frame.Run lets
 * frames pass, while Frame records the URLs opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;
using qualenia.cardsystem;
using qualenia.uxml;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Net;

public class ServicesTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for every test, so each test has its own Net until Dispose.
    /// </summary>
    readonly Net net = new Net();

    public void Dispose()
    {
        net.Dispose();
    }

    [Fact]
    public void FullVersionIsRefusedAsShippedAndBoughtOnlyWhenTheTestPays()
    {
        net.Login("buyer");
        PurchaseScreen screen = null;
        // The purchase screen is built only when navigation shows it. The captured screen lets the
        // test press Buy, and its receipt and sync calls go to the server's purchases routes.
        net.Scenes["PurchaseScreen"] = () =>
        {
            var root = Root("PurchaseScreen");
            screen = net.Screen<PurchaseScreen>(root);
            screen.buyButton = Button(root, "Buy");
            screen.buyButtonForIOS = Button(root, "BuyIOS");
            screen.restoreButtonForIOS = Button(root, "RestoreIOS");
            screen.backButton = Button(root, "Back");
            screen.statusText = Child<Text>(root, "Status");
            screen.initializingPopup = new GameObject("Popup");
            screen.saveReceiptCall = net.Call<ServerWwwCall>(root, "purchases/receipt");
            screen.syncDlcsCall = net.Call<ServerWwwCall>(root, "purchases/sync");
            root.SetActive(true);
        };
        PurchaseButton online = null;
        int played = 0;
        // The main scene's Play Online button is locked until the full version is bought. played
        // counts the clicks that get past the lock.
        net.MainScene(root =>
        {
            online = Child<PurchaseButton>(root, "PlayOnline");
            online.navManager = net.Nav;
            online.locker = new GameObject("Locker");
            online.onClick.AddListener(() => played++);
        });
        Assert.True(online.locker.activeSelf);

        // locked: the click leads to the purchase screen
        online.OnPointerClick(new PointerEventData(EventSystem.current));
        // Waits for the purchase screen, an enabled Buy button and an initialized purchaser before
        // buying.
        Assert.True(Until(() => screen != null && screen.buyButton.enabled && UnityIAPurchaser.Instance.IsInitialized()));
        Assert.Equal(0, played);

        // An unpaid purchase shows the initializing popup, then hides it and leaves the game
        // unbought on the purchase screen.
        screen.Buy();
        Assert.True(screen.initializingPopup.activeSelf);
        Assert.True(Until(() => !screen.initializingPopup.activeSelf));
        Frame.Run(30);
        Assert.False(LoginInfo.Instance.Purchased);
        Assert.Equal("PurchaseScreen", SceneManager.GetActiveScene().name);

        // paid (tests only): the receipt goes to the server, which refuses it as shipped...
        BillingStandIn.Paid = true;
        screen.Buy();
        // The refusal leads to the JSON screen labelled "Receipt refused", with navigation
        // unlocked and nothing bought.
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "WwwJsonScreen" && !net.Nav.IsLocked() && UnityEngine.Object.FindObjectOfType<WwwJsonScreen>() != null
            && UnityEngine.Object.FindObjectOfType<WwwJsonScreen>().label.text == "Receipt refused"));
        Assert.False(LoginInfo.Instance.Purchased);

        // ...and takes it once the test's server pays too
        net.Server.ReceiptValidator = (source, receipt) => source == "editor";
        net.Nav.PopAndPushScreen("PurchaseScreen", new System.Collections.Hashtable());
        Assert.True(Until(() => screen != null && screen.isActiveAndEnabled && !net.Nav.IsLocked()));
        screen.Buy();
        Assert.True(Until(() => LoginInfo.Instance.Purchased));
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "MainScene" && online != null && online.isActiveAndEnabled));
        Assert.False(online.locker.activeSelf);
        online.OnPointerClick(new PointerEventData(EventSystem.current));
        Assert.Equal(1, played);
    }

    [Fact]
    public void AdsAreFetchedFilteredRotatedAndClicked()
    {
        net.MainScene();
        var root = Root("Ads");
        // The menu is created inactive; only its FilterAd and HandleCustomAd are hooked up to the
        // ad script.
        var menu = Child<MainSceneUI>(new GameObject("Menu"), "MainSceneUI");
        menu.gameObject.SetActive(false);
        menu.navManager = net.Nav;
        var image = Child<QualeniaImageAd>(root, "ImageAd");
        image.adButton = Child<Image>(image.gameObject, "Button");
        var ads = Child<QualeniaAdScript>(root, "AdScript");
        ads.AdUrl = net.Server.Url + "ads/list";
        // Short times so that both ads rotate within the wait.
        ads.noAdTime = 0.1f;
        ads.defaultShowAdTime = 0.2f;
        ads.FilterAd.AddListener(menu.FilterAd);
        ads.HandleCustomAdClick.AddListener(menu.HandleCustomAd);
        ads.HandleShowAd.AddListener(image.ShowAd);
        ads.HandleHideAd.AddListener(a => image.HideAd());
        // The manager takes its own ads from data.xml and fades between their images.
        var manager = Child<AdvertisementsManager>(root, "Advertisements");
        manager.configUrl = net.Server.Url + "ads/data.xml";
        manager.fader = Child<FadeInOutAlpha>(manager.gameObject, "Fader");
        manager.fader.target = Add<CanvasGroup>(manager.fader.gameObject);
        manager.adImage = Child<RawImage>(manager.gameObject, "Image");
        root.SetActive(true);

        // both ads come round, each with its image
        var shown = new HashSet<string>();
        // HashSet.Add returns false for a repeat, so the wait ends only once two different ad URLs
        // have been active, each shown with a sprite.
        Assert.True(Until(() => ads.ActiveAd != null && image.adButton.sprite != null && shown.Add(ads.ActiveAd.url) && shown.Count == 2));
        Assert.True(Until(() => manager.adImage.texture != null));
        manager.OpenUrl();
        // The manager opens whichever of its ads is current.
        Assert.Contains(Frame.LastOpenedUrl, new[] { "#fullversion", net.Server.Url + "uxml/board" });

        // a click on an ad opens its page; on the full version ad, the purchase screen
        Assert.True(Until(() => ads.ActiveAd.url != "#fullversion"));
        ads.OnAdClick();
        Assert.Equal(net.Server.Url + "uxml/board", Frame.LastOpenedUrl);
        Assert.True(Until(() => ads.ActiveAd.url == "#fullversion"));
        ads.OnAdClick();
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "PurchaseScreen"));
    }

    [Fact]
    public void AdForTheFullVersionIsHiddenOnceBought()
    {
        net.Login("owner");
        // The account is marked as purchased, so the menu filter must keep the "#fullversion" ad
        // from becoming active.
        new PurchaseRepository().SetPurchased(true);
        var menu = Child<MainSceneUI>(new GameObject("Menu"), "MainSceneUI");
        menu.gameObject.SetActive(false);
        var root = Root("Ads");
        var ads = Child<QualeniaAdScript>(root, "AdScript");
        ads.AdUrl = net.Server.Url + "ads/list";
        ads.FilterAd.AddListener(menu.FilterAd);
        root.SetActive(true);
        Assert.True(Until(() => ads.ActiveAd != null));
        // Expected to time out: its result is discarded, and the active ad must still be the board
        // one.
        Until(() => ads.ActiveAd.url == "#fullversion", 2);
        Assert.Equal(net.Server.Url + "uxml/board", ads.ActiveAd.url);
    }

    [Fact]
    public void TelemetryIsPostedToTheServer()
    {
        var prefab = new GameObject("TelemetrySaverPrefab");
        var saver = Add<TelemetrySaver>(prefab);
        saver.wwwEventSaveCall = net.WwwCall("telemetry/event");
        saver.wwwTraceSaveCall = net.WwwCall("telemetry/trace");
        // The static TelemetrySaver calls find their saver through this registered prefab. All
        // four saves must reach the server.
        Resources.Register("TelemetrySaverPrefab", prefab);
        TelemetrySaver.SaveTraceOnServer("it broke", "stack", "ServicesTests");
        TelemetrySaver.SaveEventOnServer(new Dictionary<string, object> { { "name", "opened" }, { "properties", new Dictionary<string, object>() } });
        TelemetrySaver.SaveException(new InvalidOperationException("bad"), "ServicesTests");
        TelemetrySaver.SaveEvent("closed", new Dictionary<string, string>(), new Dictionary<string, float> { { "seconds", 2 } });
        Assert.True(Until(() => net.Server.Telemetry.Count == 4));
        // The trace carries its message and stack as "M:… | ST:…", together with an appversion
        // field.
        Assert.Contains(net.Server.Telemetry, t => t.Key == "/telemetry/trace" && t.Value.Contains("M:it broke | ST:stack") && t.Value.Contains("appversion"));
        Assert.Contains(net.Server.Telemetry, t => t.Key == "/telemetry/event" && t.Value.Contains("opened"));
        Assert.Contains(net.Server.Telemetry, t => t.Key == "/telemetry/event" && t.Value.Contains("closed"));

        // the Telemetry component fetches its key, then submits its events with it
        var go = Root("Telemetry");
        Add<Telemetry>(go).ServerUrl = net.Server.Url + "telemetry/token";
        go.SetActive(true);
        // Submitting waits until the token fetched from telemetry/token is stored under
        // "telemetry.auth".
        Assert.True(Until(() => PlayerPrefs.GetString("telemetry.auth") != ""));
        // Submit takes an event name, then pairs of keys and values. The fifth record goes to
        // /telemetry/send, with the int 3 written as the string "3".
        Telemetry.Instance.Submit("start", "level", 3, "speed", 1.5f);
        Assert.True(Until(() => net.Server.Telemetry.Count == 5));
        Assert.Equal("/telemetry/send", net.Server.Telemetry[4].Key);
        Assert.Contains("\"level\":\"3\"", net.Server.Telemetry[4].Value);
    }

    [Fact]
    public void BugReportIsSentWithTheLogAndRefusedWithoutADescription()
    {
        Debug.isDebugBuild = true;
        var console = BugReporterConsole();
        console.bugReporterPrefab.GetComponent<BugReporter>().systemInfoToggle.isOn = true;
        // Frames run so the console and the reporter settings are in place before anything is
        // logged.
        Frame.Run(2);
        Debug.Log("the card flew off the table");
        console.maxLength = 20; // a line longer than the console keeps is shown whole
        Debug.Log("the card flew off the table again");
        // Each logged line is wrapped in a colour tag and ends with a newline.
        Assert.EndsWith(">the card flew off the table again</color>\n", console.text.text);
        console.ShowBugReporter();
        var report = UnityEngine.Object.FindObjectOfType<BugReporter>();
        report.reporterInput.text = "tester";

        // Without a description, the report is refused with that error text and nothing reaches
        // the server.
        report.SendClick();
        Assert.True(Until(() => report.sendingPanel.resultText.text != ""));
        Assert.Equal("Error: Please describe the issue", report.sendingPanel.resultText.text);
        Assert.Empty(net.Server.BugReports);

        report.issueDescriptionInput.text = "A card flew away";
        // With a description, the server's first bug id "BUG-1" is shown. The report carries the
        // sender, the log with the earlier line and the system info the toggle asked for.
        report.SendClick();
        Assert.True(Until(() => report.sendingPanel.resultText.text.StartsWith("Bug ID")));
        Assert.Equal("Bug ID is \"BUG-1\"", report.sendingPanel.resultText.text);
        var sent = net.Server.BugReports.Single();
        Assert.Equal("tester", (string)sent["bugsender"]);
        Assert.Contains("the card flew off the table", (string)sent["log"]);
        Assert.NotNull(sent["systeminfo"]);
    }

    [Fact]
    public void UxmlPageIsFetchedBuiltAndItsActionsWork()
    {
        Debug.isDebugBuild = true; // log: writes through QualeniaLogger, which only a development build keeps
        net.MainScene();
        var browser = UxmlBoard(b =>
        {
            b.CallSettings = new WwwCallSettings { ServerUrl = net.Server.Url };
            b._startUrl = "uxml/board";
        });
        // The start page shows "0 messages". Post sends the input's text and the page then shows
        // it with "1 messages"; Refresh loads the page again.
        Assert.True(Until(() => Texts(browser).Contains("0 messages")));

        // post: sends the form; go: loads the page again
        browser._target.GetComponentInChildren<InputField>().text = "hello board";
        Click(browser, "Post");
        Assert.True(Until(() => Texts(browser).Contains("1 messages") && Texts(browser).Contains("hello board")));
        Click(browser, "Refresh");
        Assert.True(Until(() => Texts(browser).Contains("1 messages")));

        // an inline page: an empty scroll, a button's colour, log: and url: in one click
        browser.LoadText("<page><scroll/><button text=\"Both\" color.normal=\"1,0,0\" onclick=\"log:uxml says hi|url:" + net.Server.Url + "x\"/></page>");
        Assert.True(Until(() => Texts(browser).Contains("Both")));
        // color.normal "1,0,0" is read as red for the button's normal colour.
        Assert.Equal(new Color(1, 0, 0), browser._target.GetComponentInChildren<Button>().colors.normalColor);
        Click(browser, "Both");
        // One onclick runs both actions, split by '|': the URL is opened and the text is written
        // to the log.
        Assert.Equal(net.Server.Url + "x", Frame.LastOpenedUrl);
        Assert.True(Until(() => net.Logged("uxml says hi")));

        // popscreen goes back
        browser.LoadText("<page><button text=\"Back\" onclick=\"popscreen\"/></page>");
        Assert.True(Until(() => Texts(browser).Contains("Back")));
        Click(browser, "Back");
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "MainScene"));
    }

    [Fact]
    public void SteamLoginStopsWhereSteamIsNotRunning()
    {
        // In a build that isn't a Steam build, the pushed login screen must stop with this error,
        // show its cancel button and leave the player logged out.
        Assert.False(SteamInterface.IsSteamBuild);
        net.MainScene();
        SteamLoginScript login = null;
        net.Scenes["SteamLogin"] = () =>
        {
            var root = Root("SteamLogin");
            login = net.Screen<SteamLoginScript>(root);
            login.statusText = Child<Text>(root, "Status");
            login.cancelButton = new GameObject("Cancel");
            login.cancelButton.SetActive(false);
            login.loginWwwCall = net.Call<ServerWwwCall>(root, "login");
            root.SetActive(true);
        };
        net.Nav.PushScreen("SteamLogin");
        Assert.True(Until(() => login != null && login.cancelButton.activeSelf));
        Assert.Equal("Error: Steam not initialized", login.statusText.text);
        Assert.False(LoginInfo.Instance.IsLoggedIn);
    }

    // The branches and error paths of ads, telemetry, bug reports and UXML pages that the runs above don't take.
    [Fact]
    public void AdsWithoutTheServerShowNothingAndTheManagerCyclesItsAds()
    {
        var root = Root("Ads");
        var manager = Child<AdvertisementsManager>(root, "Manager");
        manager.configUrl = net.Server.Url + "ads/data.xml";
        // addTimestamp is on, and the wait below still expects an image to arrive.
        manager.addTimestamp = true;
        manager.fader = Child<FadeInOutAlpha>(root, "Fader");
        manager.fader.target = Child<CanvasGroup>(root, "Group");
        manager.adImage = Child<RawImage>(root, "Image");
        // an ad whose image fails to download is left out; the others still cycle
        net.Server.AdList.Insert(0, new StandInServer.GameServer.Ad { Url = "#broken", Image = net.Server.Url + "ads/none" });
        root.SetActive(true);
        Assert.True(Until(() => manager.adImage.texture != null));
        manager.OpenUrl();
        // The broken ad is left out, so the first ad opened is the full-version one.
        Assert.Equal("#fullversion", Frame.LastOpenedUrl);
        Frame.Run(60);
        // After 60 frames the fader has finished and alpha is 1.
        Assert.Equal(1f, manager.fader.target.alpha);
        var first = manager.adImage.texture;
        // The image then changes, and opening now leads to the board ad.
        Assert.True(Until(() => manager.adImage.texture != first));
        manager.OpenUrl();
        Assert.Equal(net.Server.Url + "uxml/board", Frame.LastOpenedUrl);

        // the server gone: the banner gets no ads and nothing is thrown
        net.Server.Stop();
        var shown = new List<AdData>();
        var ads = Child<QualeniaAdScript>(Root("Banner"), "Ads");
        ads.AdUrl = net.Server.Url + "ads/list";
        ads.HandleShowAd.AddListener(shown.Add);
        // The banner is activated through the script's parent, the "Banner" root.
        ads.gameObject.transform.parent.gameObject.SetActive(true);
        Frame.Run(600);
        Assert.Empty(shown);
        ads.OnAdClick();
        // With no ad shown, the click opens nothing: only the two URLs the manager opened are
        // recorded.
        Assert.Equal(2, Frame.OpenedUrls.Count);
    }

    [Fact]
    public void TelemetryWithoutItsPrefabOrTokenIsDropped()
    {
        // No saver prefab is registered in this test, so this trace is expected never to arrive.
        // Submit runs before the token is stored, and nothing reaches the server within 30 frames.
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
        var console = BugReporterConsole();
        // The screenshot toggle is on, so the sent report must carry a screenshot.
        console.bugReporterPrefab.GetComponent<BugReporter>().screenshotToggle.isOn = true;
        Frame.Run(1);

        console.ShowBugReporter();
        Frame.Run(1);
        var reporter = UnityEngine.Object.FindObjectOfType<BugReporter>();
        reporter.reporterInput.text = "tester";
        reporter.SendClick();
        Assert.True(Until(() => reporter.sendingPanel.resultText.text != string.Empty));
        // After a failed send, closing the sending panel hides it but leaves the reporter alive.
        reporter.CloseSenderClick();
        Assert.False(reporter.sendingPanel.gameObject.activeSelf);
        Assert.True(reporter);

        reporter.issueDescriptionInput.text = "A card stays in the hand";
        reporter.SendClick();
        Assert.True(Until(() => reporter.sendingPanel.resultText.text.StartsWith("Bug")));
        var sent = net.Server.BugReports.Single();
        Assert.NotEmpty((string)sent["screenshot"]);
        // The data provider is named after the scene's BugReporterData component.
        Assert.EndsWith("BugReporterData", (string)sent["dataprovider"]);
        reporter.CloseSenderClick();
        Frame.Run(1);
        // After a successful send, closing the panel destroys the reporter; Unity's object
        // equality then makes it false.
        Assert.False(reporter);

        console.ShowBugReporter();
        Frame.Run(1);
        // A reporter opened again fills in the sender given before.
        Assert.Equal("tester", UnityEngine.Object.FindObjectOfType<BugReporter>().reporterInput.text);
    }

    // A scene's developer console and the bug reporter prefab it opens, registered as the editor holds it.
    qualenia.cardsystem.Console BugReporterConsole()
    {
        var prefab = new GameObject("BugReporter");
        // Kept inactive so that FindObjectOfType, which skips inactive objects, finds only the
        // reporter that ShowBugReporter opens.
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
        // The reporter sends to the server's bugs route.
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
        // The sent report names this object's type as its data provider.
        Child<BugReporterData>(root, "Data");
        root.SetActive(true);
        return console;
    }

    // The board screen: a UXML browser with the templates its pages use, its first page set by setup; pushed, and
    // returned once the screen's scene holds it.
    UxmlBrowser UxmlBoard(Action<UxmlBrowser> setup)
    {
        UxmlBrowser browser = null;
        // Built only when "Board" is shown. setup runs before the root is activated, so the start
        // URL or content is in place before the browser is enabled.
        net.Scenes["Board"] = () =>
        {
            var root = Root("Board");
            net.Screen<UiScreen>(root);
            // The context holds one object for each element name the pages use: page, text, image,
            // input, button, and scroll with its Viewport and Content.
            var context = Child<UxmlContext>(root, "Context");
            Child<VerticalLayoutGroup>(context.gameObject, "page");
            Child<Text>(context.gameObject, "text");
            Child<Image>(context.gameObject, "image");
            var input = Child<InputField>(context.gameObject, "input");
            input.placeholder = Child<Text>(input.gameObject, "Placeholder");
            Button(context.gameObject, "button");
            var scroll = Child<ScrollRect>(context.gameObject, "scroll");
            scroll.viewport = Child<RectTransform>(scroll.gameObject, "Viewport");
            Child<RectTransform>(scroll.viewport.gameObject, "Content");
            browser = Child<UxmlBrowser>(root, "Browser");
            browser._context = context;
            browser._target = Child<RectTransform>(root, "Target").gameObject;
            browser._statusText = Child<Text>(root, "Status");
            browser._statusObject = browser._statusText.gameObject;
            setup(browser);
            root.SetActive(true);
        };
        net.Nav.PushScreen("Board");
        Assert.True(Until(() => browser != null));
        return browser;
    }

    static string[] Texts(UxmlBrowser b)
    {
        // Texts of the active Text components under the target, in hierarchy order, button labels
        // included.
        return b._target.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
    }

    static void Click(UxmlBrowser b, string label)
    {
        // Single throws unless exactly one button's label matches.
        b._target.GetComponentsInChildren<Button>().Single(x => x.GetComponentInChildren<Text>().text == label).onClick.Invoke();
    }

    [Fact]
    public void UxmlPostEmptyPopAndPushOwnHandlerAndAMissingPage()
    {
        net.MainScene();
        // The start page has a text at size 20, an image loaded from the server, and four buttons:
        // an own action, a postempty, a missing page and a popandpush.
        var b = UxmlBoard(x => x._startContent = "<page><text text=\"Hello\" fontsize=\"20\"/><image name=\"Pic\" image=\"" + net.Server.Url + "ads/0.png\"/><button text=\"Own\" onclick=\"own\"/>"
            + "<button text=\"Again\" onclick=\"postempty:" + net.Server.Url + "uxml/board\"/>"
            + "<button text=\"Missing\" onclick=\"go:" + net.Server.Url + "uxml/none\"/>"
            + "<button text=\"Away\" onclick=\"popandpush:PurchaseScreen\"/></page>");
        Assert.True(Until(() => Texts(b).Length > 0 && !net.Nav.IsLocked()));
        Assert.Equal(new[] { "Hello", "Own", "Again", "Missing", "Away" }, Texts(b));
        Assert.Equal(20, b._target.GetComponentInChildren<Text>().fontSize);
        Assert.NotNull(b._target.GetComponentsInChildren<Image>().Single(i => i.name == "Pic").sprite);
        string own = null;
        // ClickHandler receives the action "own", which the browser doesn't handle itself.
        b.ClickHandler = s => own = s;
        Click(b, "Own");
        Assert.Equal("own", own);

        Click(b, "Missing");
        // A 404 shows the status with its code and hides the target.
        Assert.True(Until(() => b._statusObject.activeSelf));
        Assert.Contains("404", b._statusText.text);
        Assert.False(b._target.activeSelf);
        b.LoadUrl(net.Server.Url + "ads/0.png"); // a reply that is not a page shows its error too
        Assert.True(Until(() => b._statusObject.activeSelf && !b._statusText.text.Contains("404")));
        b.LoadText(b._startContent);
        // Loading text again restores the target and hides the status.
        Assert.True(Until(() => b._target.activeSelf && Texts(b).Length == 5));
        Assert.False(b._statusObject.activeSelf);

        Click(b, "Again");
        // postempty posts to the board with no form and shows the returned page.
        Assert.True(Until(() => Texts(b).Contains("0 messages")));
        b._target.GetComponentInChildren<InputField>().text = "no call settings";
        Click(b, "Post");
        // The Post on that page still sends, even though this browser was given no CallSettings.
        Assert.True(Until(() => Texts(b).Contains("no call settings")));
        b.LoadText(b._startContent);
        Assert.True(Until(() => Texts(b).Contains("Away")));
        Click(b, "Away");
        // popandpush replaces the board with the purchase screen.
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "PurchaseScreen" && !net.Nav.IsLocked()));
    }

    [Fact]
    public void SubmitWwwPostsItsForm()
    {
        var root = Root("Submit");
        var submit = Add<SubmitWww>(root);
        submit.call = net.Call<ServerWwwCall>(root, "uxml/board");
        root.SetActive(true);
        var form = new WWWForm();
        form.AddField("message", "sent in a form");
        // Submit posts the form through its call. Once "Submitted " is logged, a direct GET of the
        // board must contain the message.
        submit.Submit(form);
        Assert.True(Until(() => net.Logged("Submitted ")));
        using (var http = new System.Net.Http.HttpClient())
            Assert.Contains("sent in a form", http.GetStringAsync(net.Server.Url + "uxml/board").Result);
    }

    // A name not in the stack pops back to the first screen; popping the whole stack and pushing leaves the new screen.
    [Fact]
    public void PoppingToAMissingScreenOrTheWholeStackStillShowsAScreen()
    {
        net.MainScene();
        net.Nav.PushScreen("Credits");
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "Credits" && !net.Nav.IsLocked()));
        // Popping to an unknown name ends at the main scene. PopAndPushScreen with 1 then leaves
        // Credits as the only screen in the stack.
        net.Nav.PopScreenTo("Nowhere");
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "MainScene" && !net.Nav.IsLocked()));
        net.Nav.PopAndPushScreen("Credits", null, 1);
        Assert.True(Until(() => SceneManager.GetActiveScene().name == "Credits" && !net.Nav.IsLocked()));
        Assert.Equal(1, net.Nav.ScreensInStack);
    }
}
