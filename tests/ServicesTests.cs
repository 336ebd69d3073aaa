using System;
using System.Linq;
using com.belvaro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Net;

public class ServicesTests : IDisposable
{
    readonly Net net = new Net();

    public void Dispose()
    {
        net.Dispose();
    }

    [Fact]
    public void FullVersionIsRefusedAsShippedAndBoughtOnlyWhenTheTestPays()
    {
        net.Login("buyer");
        net.WaitScreens();
        PurchaseScreen screen = null;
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
        Assert.True(Until(() => screen != null && screen.buyButton.enabled && UnityIAPurchaser.Instance.IsInitialized()));
        Assert.Equal(0, played);

        screen.Buy();
        Assert.True(screen.initializingPopup.activeSelf);
        Assert.True(Until(() => !screen.initializingPopup.activeSelf));
        Frame.Run(30);
        Assert.False(LoginInfo.Instance.Purchased);
        Assert.Equal("PurchaseScreen", SceneManager.GetActiveScene().name);

        // paid (tests only): the receipt goes to the server, which refuses it as shipped...
        BillingStandIn.Paid = true;
        screen.Buy();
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
}
