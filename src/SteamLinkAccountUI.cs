/*
 * Links an existing account to the current Steam user. The name and password fields are restored
 * from screen args, and the remembered login name fills an empty name field. Submitting posts the
 * login, password and Steam ID through linkAccountCall. A successful response is recorded as the
 * login, the purchase flag is set from whether a "purchases" list contains "fullversion", and
 * OnlineMainMenu replaces the screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Newtonsoft.Json;
using Steamworks;

public class SteamLinkAccountUI : UiScreen
{
    public InputField name;
    public InputField password;
    public GameObject messageCanvas;

    public string LoginURL;
    public string forgotPasswordURL;
    public string deviceRegisterURL;

    public ServerWwwCall linkAccountCall;

    public void Start()
    {
        Debug.Log("Start log in");
        this.name.text = this.GetStringArg("name.text", string.Empty);
        this.password.text = this.GetStringArg("password.text", string.Empty);

        // The remembered username is used only when the args left the name field empty, so a name
        // typed earlier takes precedence.
        if (!string.IsNullOrEmpty(LoginInfo.Instance.Username) && string.IsNullOrEmpty(this.name.text))
        {
            this.name.text = LoginInfo.Instance.Username;
        }

        this.messageCanvas.SetActive(false);
    }


    public void ForgotPassword()
    {
        // With no URL configured, nothing opens.
        if(!string.IsNullOrEmpty(forgotPasswordURL))
        {
            Application.OpenURL(forgotPasswordURL);
        }
    }

    public void checkLogIn()
    {
        // The typed values are kept in Args under the keys that Start reads back with
        // GetStringArg.
        this.Args["name.text"] = this.name.text;
        this.Args["password.text"] = this.password.text;

        var form = new Dictionary<string, object>();
        form["Login"] = name.text;
        form["Password"] = password.text;
        form["SteamId"] = SteamUser.GetSteamID().ToString();


        var call = linkAccountCall.CreateWWW(form);

        Debug.Log("[SteamLinkAccountUI] REQUEST to " + call.url + " | SteamId = " + SteamUser.GetSteamID().ToString());

        WwwJsonScreen.PushScreen(navManager, "Login", "Logging in", call,
          (screen) =>
          {
              // This response uses lowercase "name", "token" and "purchases" keys.
              LoginInfo.Instance.RecordLogin(screen.jsonResponse["name"].ToString(), screen.jsonResponse["token"].ToString());
              PurchaseRepository repo = new PurchaseRepository();
              // A missing or null "purchases" entry counts as not purchased.
              if (screen.jsonResponse.ContainsKey("purchases") && screen.jsonResponse["purchases"] != null)
              {
                  List<String> purchases = JsonConvert.DeserializeObject<List<string>>(screen.jsonResponse["purchases"].ToString());
                  repo.SetPurchased(purchases.Contains("fullversion"));
              }
              else
              {
                  repo.SetPurchased(false);
              }

              screen.navManager.PopAndPushScreen("OnlineMainMenu", new Hashtable(), 1);

          });

    }
}
