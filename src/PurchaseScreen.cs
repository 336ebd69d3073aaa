/*
 * Drives the full-version store screen. On enable it starts the in-app purchaser for logged-in
 * players and subscribes to its init, completion and failure events. Each of those events
 * refreshes the buy button and leaves the screen once the local repository reports the game as
 * owned. Buy requests go to the purchaser, or to the sign-up screen when nobody is logged in. A
 * completed purchase becomes a source and receipt pair that is posted to the server, and only an
 * OK reply naming fullversion marks the game as purchased. CheckForPurchase separately polls the
 * Steam DLC and syncs owned add-ons with the server once it appears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.belvaro;
using Newtonsoft.Json;
using Steamworks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A screen that shows the purchase screen and handles the purchasing of the game.
/// </summary>
public class PurchaseScreen : UiScreen, IPointerDownHandler
{   
    public Button buyButton;
    public Button buyButtonForIOS;
    public Button restoreButtonForIOS;
    public Button backButton;
    public Text statusText;
    public GameObject initializingPopup;
    public string steamAppId;
    readonly PurchaseRepository repository = new PurchaseRepository();
    public ServerWwwCall saveReceiptCall;
    public ServerWwwCall syncDlcsCall;

    /// <summary>
    /// Logged-in players get the Buy now label. Logged-out players get Create account instead. The
    /// separate iOS buy and restore buttons appear only for logged-out players on iPhone.
    /// </summary>
    void Start()
    {
        if(LoginInfo.Instance.IsLoggedIn)
        {
            buyButton.GetComponentInChildren<Text>().text = "Buy now";
            buyButtonForIOS.gameObject.SetActive(false);
            restoreButtonForIOS.gameObject.SetActive(false);            
        }
        else
        {
            buyButton.GetComponentInChildren<Text>().text = "Create account";
            
            if(Application.platform == RuntimePlatform.IPhonePlayer)
            {
                buyButtonForIOS.gameObject.SetActive(true);
                restoreButtonForIOS.gameObject.SetActive(true);
            }
            else
            {
                buyButtonForIOS.gameObject.SetActive(false);
                restoreButtonForIOS.gameObject.SetActive(false);
            }

        }
    }

    /// <summary>
    /// The caller must start this as a coroutine. It checks the DLC once per frame and never ends
    /// if the DLC is never installed.
    /// </summary>
    public IEnumerator CheckForPurchase()
    {
        // steamAppId must parse as an unsigned 32-bit number, or Convert.ToUInt32 throws. A null
        // string gives 0.
        AppId_t steamdlcid = new AppId_t(Convert.ToUInt32(steamAppId));

        while (true)
        {
            if (SteamApps.BIsDlcInstalled(steamdlcid))
            {
                var args = new Dictionary<string, object>();
                var www = syncDlcsCall.CreateWWW(args);
                WwwJsonScreen.PushScreen(
                    navManager,
                    "Registering Purchase",
                    "Registering for " + LoginInfo.Instance.Username,
                    www,
                    screen =>
                    {
                        Debug.Log("screen.jsonResponse = " + screen.jsonResponse);
                        var repo = new PurchaseRepository();
                        // A missing or null purchases entry counts as not owned. Otherwise
                        // ownership needs the exact string fullversion in the list, so
                        // ["fullversion"] sets true and ["other"] sets false.
                        if (screen.jsonResponse.ContainsKey("purchases") && screen.jsonResponse["purchases"] != null)
                        {
                            var purchases = JsonConvert.DeserializeObject<List<string>>(screen.jsonResponse["purchases"].ToString());
                            repo.SetPurchased(purchases.Contains("fullversion"));
                        }
                        else
                        {
                            repo.SetPurchased(false);
                        }
                        screen.navManager.PopScreen(2);
                    }
                );
                // Ending here means the server sync is pushed only once per run of the coroutine.
                yield break;
            }
            yield return null;
        }
    }


    void OnEnable()
    {
        // Only logged-in players start the purchaser, but the handlers below are subscribed either
        // way. The popup is hidden again on every enable.
        if(LoginInfo.Instance.IsLoggedIn)
        {
            UnityIAPurchaser.Instance.Initialize();
            StatusChanged();
        }
        else
        {                  
        }

        UnityIAPurchaser.Instance.onPurchaserInited += OnPurchaserInited;
        UnityIAPurchaser.Instance.onPurchaseCompleted += OnPurchaseCompleted;
        UnityIAPurchaser.Instance.onPurchaseFailed += OnPurchaseFailed;

        initializingPopup.SetActive(false);
    }



    void OnDisable()
    {
        // When no purchaser instance exists, unsubscribing is skipped, so teardown does not go
        // through Instance.
        if (UnityIAPurchaser.hasInstance)
        {
            UnityIAPurchaser.Instance.onPurchaserInited -= OnPurchaserInited;
            UnityIAPurchaser.Instance.onPurchaseCompleted -= OnPurchaseCompleted;
            UnityIAPurchaser.Instance.onPurchaseFailed -= OnPurchaseFailed;
        }
    }

    void OnPurchaserInited(object sender, EventArgs args)
    {
        QualeniaLogger.LogWarning("OnPurchaserInited");
        
        // Null args are allowed. Any other args must be IAPurchaseInitEventArgs, or the cast
        // throws.
        if (args != null)
        {
            IAPurchaseInitEventArgs IAPArgs = (IAPurchaseInitEventArgs)args;

            Debug.Log("[PurchaseScreen] [OnPurchaserInited] IAPArgs.error = " + IAPArgs.error);
        }

       StatusChanged();
    }
	
	void OnPurchaseCompleted(object sender, EventArgs args)
	{
        QualeniaLogger.LogWarning("[PurchaseScreen] [OnPurchaseCompleted] ");
        
        initializingPopup.SetActive(false);    
         
        StatusChanged();

        IAPurchaseDoneEventArgs IAPArgs = (IAPurchaseDoneEventArgs)args;

        Debug.Log("[PurchaseScreen] [OnPurchaseCompleted] IAPArgs.product.receipt = " + IAPArgs.product.receipt);

        // Off Android, the report uses source editor and a receipt of editor plus a fresh GUID, so
        // every such report differs.
        var source = "editor";
        var receipt = "editor" + Guid.NewGuid();
        if (Application.platform == RuntimePlatform.Android)
        {
            source = "android";
            // The Android receipt is unwrapped twice. Its Payload string holds a second JSON
            // object with json and signature keys. The json text is Base64 encoded and sent with
            // the signature as data and signature. A missing key throws.
            var data1 = JsonConvert.DeserializeObject<Dictionary<string, object>>(IAPArgs.product.receipt);
            var data2 = JsonConvert.DeserializeObject<Dictionary<string, object>>(data1["Payload"].ToString());
            receipt = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                {"data", Base64Encode(data2["json"].ToString())},
                {"signature", data2["signature"]},
            });
            QualeniaLogger.LogWarning($"Android receipt:{receipt}");
        }
        
        var args2 = new Dictionary<string, object>
        {
            {"source", source},
            {"receipt", receipt},
        };
        var www = saveReceiptCall.CreateWWW(args2);
        QualeniaLogger.LogWarning("Push WWW Screen; source:" + source + "receipt:" + receipt);
        // This replaces the current top screen with the request screen. The game is marked owned
        // only when purchase equals fullversion and Result equals OK, and any other reply changes
        // nothing.
        WwwJsonScreen.PopAndPushScreen(navManager, "Full game", "Purchasing...", www, data =>
        {
            if (data.jsonResponse["purchase"].Equals("fullversion") && data.jsonResponse["Result"].Equals("OK"))
            {
                SetPurchased();
            }
            else
            {
            }
        });
        
    }
    
    /// <summary>
    /// This encodes the text as UTF-8 before Base64, so "ab" becomes bytes 0x61 0x62 and then
    /// "YWI=".
    /// </summary>
    public static string Base64Encode(string plainText) {
        var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
        return System.Convert.ToBase64String(plainTextBytes);
    }
    
    private IEnumerator TestWwwAnswer(WWW www)
    {
        while (!www.isDone)
        {
            yield return new WaitForEndOfFrame();            
        }
        
        Debug.Log("WWW answer: " + www.text + " || error: " + www.error);
    }

    void OnPurchaseFailed(object sender, EventArgs args)
    {
        // A failure clears the waiting popup and refreshes the button and ownership check, the
        // same as a completion does.
        QualeniaLogger.LogWarning("OnPurchaseFailed");
        
         initializingPopup.SetActive(false);      
         StatusChanged();  
    }

    public void Buy()
    {
        // When logged in, the FullVersion product is requested and the waiting popup stays up
        // until the completion or failure handler hides it.
        if(LoginInfo.Instance.IsLoggedIn)
        {
            UnityIAPurchaser.Instance.BuyProductID("FullVersion");
            initializingPopup.SetActive(true);
        }
        else
        {
            navManager.PushScreen("SignUp");
        }
    }
    
    /// <summary>
    /// Unlike Buy, this requests the product without checking login.
    /// </summary>
    public  void BuyInIOS()
    {
        initializingPopup.SetActive(true);
        UnityIAPurchaser.Instance.BuyProductID("FullVersion");
    }

    public void RestoreInIOS()
    {
        initializingPopup.SetActive(true);
        
        UnityIAPurchaser.Instance.RestorePurchases();
    }

    public void Restore()
    {
    }



    public void StatusChanged()
    {
        // Clicks work only after the purchaser reports itself initialized. The init handler calls
        // this again so the button becomes usable then.
        buyButton.enabled = UnityIAPurchaser.Instance.IsInitialized();
 
        // The screen closes as soon as the repository already holds a purchase. Calling this on
        // enable therefore sends owners straight back.
        if(repository.IsPurchased())
        {
            navManager.PopScreen();
        }
    }

    private void SetPurchased()
    {
        Debug.Log("[PurchaseScreen] [SetPurchased]");
        
        // Throwing before the repository write means a purchase is never recorded for a logged-out
        // player.
        if(!LoginInfo.Instance.IsLoggedIn)
        {
            throw new CthulhuRealmsCore.CthulhuException("Not logged in");
        }
        
        repository.SetPurchased(true);
        navManager.PopScreen();
    }
    
    public void OnPointerDown(PointerEventData data)
    {
        string btnName = data.pointerCurrentRaycast.gameObject.name;

        // The pointer-down target is matched by GameObject name, and only BuyMainButtonText leads
        // to an action.
        if(btnName == "campaignMode")
        {
        }        
        else if(btnName == "onlinePlay")
        {
        }       
        else if(btnName == "everyDevice")
        {
        } 
        else if(btnName == "BuyMainButtonText")
        {
                Buy();
        }
    }
}
