using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Purchasing;
#if UNITY_ANDROID
using UnityEngine.Purchasing.Security;
#endif
using Newtonsoft.Json;


using CthulhuRealmsCore;


public class Signup : UiScreen
{
    public GameObject Eula;
    public GameObject Form;
    public InputField email;
    public InputField name;
    public InputField password;
    public StatusText emailTip;
    public Text emailLabel;
    public ServerWwwCall wwwCallRegister;
    public ServerWwwCall wwwCallLogin;

    string iosPurchaseReceipt;

    public void Start()
    {
        this.name.text = GetStringArg("name.text", string.Empty);
        this.email.text = this.GetStringArg("email.text", string.Empty);
        this.password.text = this.GetStringArg("password.text", string.Empty);
    }

    public void OnContinueClicked()
    {
        Form.SetActive(true);
        Eula.SetActive(false);
    }

    public void OnEmailTipClick()
    {
        emailTip.SetText("Email is an optional field that is used for password recovery");
        Invoke("HideEmailTip", 2.1f);
    }

    void HideEmailTip()
    {
        emailTip.SetText(string.Empty);
    }

    public void checkSignUp()
    {
        this.Args["name.text"] = this.name.text;
        this.Args["password.text"] = this.password.text;
        this.Args["email.text"] = this.email.text;

        var form = new Dictionary<string, object>();
        form["UserName"] = name.text;
        form["Password"] = password.text;
        form["Email"] = email.text;
        form["Platform"] = "";

        var call = wwwCallRegister.CreateWWW(form);

        WwwJsonScreen.PushScreen(navManager, "Sign Up", "Signing up...", call,
            (screen) =>
            {
                screen.OverrideCancel("Account created!", "OK", ()=> 
                {
                    if (SteamInterface.IsSteamBuild)
                    {
                        navManager.PopScreen(2);
                    }
                    else
                    {
                        AutoLogin(form["UserName"].ToString(), form["Password"].ToString());
                    }
                });
            });
    }

    void AutoLogin(string userName, string userPassword)
    {
        var form = new Dictionary<string, object>();
        form["UserName"] = userName;
        form["Password"] = userPassword;

        var call = wwwCallLogin.CreateWWW(form);

        WwwJsonScreen.PopAndPushScreen(navManager, "Login", "Logging in", call,
            (screen)=>
            {
                LoginInfo.Instance.RecordLogin(screen.jsonResponse["UserName"].ToString(), screen.jsonResponse["Token"].ToString());
                PurchaseRepository repo = new PurchaseRepository();

                if (screen.jsonResponse.ContainsKey("Purchases") && screen.jsonResponse["Purchases"] != null)
                {
					List<String> purchases = JsonConvert.DeserializeObject<List<string>>(screen.jsonResponse["Purchases"].ToString());

					repo.SetPurchased(purchases.Contains("fullversion"));
				}
				else
				{
                    repo.SetPurchased(false);
				}

				navManager.PopScreen(3);
            });
    }
}
