using System;
using System.Collections.Generic;
using System.Linq;
using com.belvaro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Net;

// Issue 8, jobs 2-7: Steam (off), ads, telemetry, bug reports, UXML pages and asset bundles, on the server stand-in.
public class ServicesExtraTests : IDisposable
{
    readonly Net net = new Net();

    public void Dispose()
    {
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

    [Fact]
    public void AdsAreFetchedFilteredRotatedAndClicked()
    {
        net.Login("viewer");
        net.Scenes["PurchaseScreen"] = () =>
        {
            var root = Root("PurchaseScreen");
            net.Screen<UiScreen>(root);
            root.SetActive(true);
        };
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
}
