/*
 * Main menu screen: shows the version number, starts pass-and-play, AI and online play, and
 * answers ad hooks about the full version purchase. Online play goes to the online menu when
 * logged in, to the Steam login on Steam builds, and to the login screen otherwise. The Console_
 * methods set state by hand: the purchase flag, camera downsampling, a recorded login and a test
 * notification.
 */
using System;
using System.Collections;
using CthulhuRealmsCore;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using DG.Tweening;
using qualenia.notifications;


public class MainSceneUI : UiScreen
{

    public Text                 versionText;
    public string               introMusic = "intro";

    private static bool IntroMusicPlayed = false;

    public void Start()
    {
        versionText.text = QualeniaVersionNumber.Instance.ToString();
    }

    public void StartPassAndPlay()
    {
        navManager.PushScreen("PassAndPlay", null);
    }

    public void PlayOnline()
    {
        if ( LoginInfo.Instance.IsLoggedIn )
        {
            navManager.PushScreen("OnlineMainMenu");
        }
        else if ( SteamInterface.IsSteamBuild )
        {
            navManager.PushScreen("SteamLoginScreen");
        }
        else
        {
            navManager.PushScreen("LoginUI");
        }
    }

    public void StartVsAi()
    {
        // Uses the same fixed player info as the tutorial, against the AI script named "HardAI".
        var startMessage = new StartAiGame()
        {
            playerInfo = new GamePlayerInfo("Player", "Follower", 50),
            AiPlayer = new ScriptableAI("HardAI"),
        };
        navManager.PushScreen("battleboard", new Hashtable()
                    {
                        {"start", startMessage}
                    });
    }

    public void Console_Purchase()
    {
        var purchaseRepo = new PurchaseRepository();
        // Flips the stored purchase flag on each call.
        purchaseRepo.SetPurchased(!purchaseRepo.IsPurchased());
    }

    public void Console_Downsample()
    {
        var down = FindObjectOfType<DownsampleCamera>();
        if (down != null)
        {
            down.enabled = !down.enabled;
            Debug.Log("downsample=" + down.enabled);
        }

    }
    public void Console_LoginInfo(string arg)
    {
        // Expects the user name and token separated by one space; with fewer than two parts the
        // index below throws.
        string[] tok = arg.Split(' ');
        LoginInfo.Instance.RecordLogin(tok[0], tok[1]);
    }

    public void Console_Notification()
    {
        QualeniaNotificationManager notify = FindObjectOfType<QualeniaNotificationManager>();
        QualeniaNotification notification = new QualeniaNotification()
        {
            message = "You have won You have won You have won You have won You have won You have won You have won You have won ",
            ShowAlert = true,
        };
        // Sends a long test message through the notification manager's receive path with its alert
        // shown.
        notify.ReceiveNotification(notification);

    }

    public void FilterAd(AdData ad)
    {
        // The full version ad stays enabled only while the full version is not bought.
        if (ad.url == "#fullversion")
        {
            ad.IsEnabled = !(new PurchaseRepository().IsPurchased());
        }
    }
    public void HandleCustomAd(AdData ad)
    {
        // Only the full version ad opens a screen, the purchase screen; other ads do nothing here.
        if (ad.url == "#fullversion")
        {
            navManager.PushScreen("PurchaseScreen");
        }
    }
}
