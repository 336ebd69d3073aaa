/*
 * Login form that posts user name and password through loginCall behind a WwwJsonScreen. On
 * success it records the returned user name and token, caches whether the account owns the full
 * version, and replaces the screens with the online main menu.
 */
using System;
using System.Collections.Generic;
using CthulhuRealmsCore;
using UnityEngine;
using UnityEngine.UI;

public class LoginUI : UiScreen
{
    public InputField name;
    public InputField password;
    public GameObject messageCanvas;
    public string LoginURL;
    public string forgotPasswordURL;
    public string deviceRegisterURL;

    public ServerWwwCall loginCall;
    private string iosPurchaseReceipt;


    public void Start()
    {
        Debug.Log("Start log in");
        // Values saved to Args by checkLogIn come back here when the screen is shown again.
        name.text = GetStringArg("name.text", string.Empty);
        password.text = GetStringArg("password.text", string.Empty);

        messageCanvas.SetActive(false);
    }

    public void ForgotPassword()
    {
        // Does nothing when no URL is set.
        if (!string.IsNullOrEmpty(forgotPasswordURL))
        {
            Application.OpenURL(forgotPasswordURL);
        }

    }
    public void checkLogIn()
    {
        Args["name.text"] = name.text;
        Args["password.text"] = password.text;

        Dictionary<string, object> data = new Dictionary<string, object>()
        {
            {"UserName", name.text },
            {"Password", password.text }
        };

        var www = loginCall.CreateWWW(data);
        WwwJsonScreen.PushScreen(navManager,"Login" ,"Logging in", www, (screen) =>   
        {
            LoginInfo.Instance.RecordLogin(screen.jsonResponse["UserName"].ToString(), screen.jsonResponse["Token"].ToString());
            //Cache purchased status
            var purchaseRepo = new PurchaseRepository();
            // Purchases is read as a JSON list of strings; the full version counts as bought only
            // if the list contains "fullversion", and a missing or null list clears the flag.
            if (screen.jsonResponse.ContainsKey("Purchases") && screen.jsonResponse["Purchases"] != null)
            {
                List<string> purchases = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string> >(screen.jsonResponse["Purchases"].ToString());
                purchaseRepo.SetPurchased(purchases.Contains("fullversion"));
            }
            else
            {
                purchaseRepo.SetPurchased(false);
            }

            screen.navManager.PopAndPushScreen("OnlineMainMenu", new System.Collections.Hashtable(),1);
        });
    }
}
