using System;
using System.Collections;
using System.Linq;
using qualenia.notifications;
using qualenia.websockets;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Net;

public class OnlineTests : IDisposable
{
    readonly Net net = new Net();

    public void Dispose()
    {
        net.Dispose();
    }

    WwwCallSettings Settings(string url)
    {
        return new WwwCallSettings { ServerUrl = url };
    }

    [Fact]
    public void InformerShowsWhenAnotherPlayerSearches()
    {
        net.Login("watcher");
        var root = Root("MainScene");
        var informer = Child<OnlineInformerManager>(root, "Informer");
        informer.gameObject.tag = "InfoPanelTag";
        informer.navManager = net.Nav;
        informer.counterText = Child<TextMeshProUGUI>(informer.gameObject, "Counter");
        informer.activeCircle = Child<Image>(informer.gameObject, "Circle");
        informer.activeCircle.enabled = false;
        informer.icon = Child<Image>(informer.gameObject, "Icon");
        informer.canvasGroup = Add<CanvasGroup>(informer.gameObject);
        informer.mainPopup = new GameObject("Main");
        informer.helpPopup = new GameObject("Help");
        informer.hideDuringGameplayCheckbox = Child<Toggle>(informer.gameObject, "Hide");
        var connect = Child<WsInformerConnect>(root, "InformerConnect");
        connect.wsUnity = Add<WebSocketUnity>(connect.gameObject);
        connect.informerEndpointUrlProd = connect.informerEndpointUrlDev = net.WwwCall("informer");
        connect.informerEndpointUrlDev.settings.ServerUrl = net.Server.WsUrl;
        var manager = Child<WsInformerManager>(root, "InformerManager");
        manager.wsInformerConnect = connect;
        connect.onMessage.AddListener(manager.OnInformerMessage);
        root.SetActive(true);

        Assert.True(Until(() => informer.counterText.text != ""));
        Assert.False(informer.activeCircle.enabled);

        // another player asks the matchmaker for a game
        var other = net.Account("searcher");
        Post(net.Server.Url + "match", new { token = other, avatar = "follower", matchid = (string)null });
        Assert.True(Until(() => informer.activeCircle.enabled));
    }

    [Fact]
    public void NotificationOfAnAcceptedChallengeOpensTheGame()
    {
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
        void Set(string name, object value) => fields.GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(notifications, value);
        Set("notificationManager", manager);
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
        manager.onClick.AddListener(games.Click);
        // the alert that ShowNotification puts up (its animation takes it down)
        QualeniaNotificationAlert alert = null;
        manager.onShowAlert.AddListener(n => alert = UnityEngine.Object.FindObjectsOfType<QualeniaNotificationAlert>().FirstOrDefault(a => a.notification == n));
        net.Screen<UiScreen>(root);
        root.SetActive(true);
        Frame.Run(1);
        var socket = (WebSocketSharp.WebSocket)typeof(WebSocketUnity).GetField("_ws", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(manager.GetComponent<WebSocketUnity>());
        Assert.True(Until(() => socket.ReadyState == WebSocketSharp.WebSocketState.Open));

        // the other player accepts the challenge: the server tells the challenger it is their turn
        var other = net.Account("accepter");
        var id = Post(net.Server.Url + "challenges/start", new { MmData = "", Opponent = "accepter" }, token)["ChallengeId"];
        Frame.Run(5);
        Post(net.Server.Url + "challenges/accept", new { ChallengeId = id }, other);
        Assert.True(Until(() => !ReferenceEquals(alert, null)));
        Assert.Contains("accepted your challenge", alert.text.text);

        Hashtable args = null;
        net.Scenes["StartServerAsyncGame"] = () =>
        {
            var r = Root("StartServerAsyncGame");
            var s = net.Screen<UiScreen>(r);
            r.SetActive(true);
            args = s.Args;
        };
        alert.OnClick();
        Assert.True(Until(() => args != null));
        Assert.Equal(Convert.ToInt32(alert.notification.userData["GameId"]), args["GameId"]);

        // logged out, no more notifications come
        LoginInfo.Instance.RecordLogout();
        Frame.Run(5);
        Post(net.Server.Url + "challenges/start", new { MmData = "", Opponent = "challenger" }, other);
        alert = null;
        Until(() => false, 1);
        Assert.True(ReferenceEquals(alert, null));
    }
}
