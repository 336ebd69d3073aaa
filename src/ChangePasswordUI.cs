/*
 * Change password form: checks the entered fields, keeps them in Args, then posts the old and new
 * password through changePasswordCall behind a WwwJsonScreen. Start fills the fields back in from
 * Args, so the values survive when this screen is shown again.
 */
using System.Collections.Generic;
using CthulhuRealmsCore;
using UnityEngine;
using UnityEngine.UI;

public class ChangePasswordUI : UiScreen
{
    public InputField currentPassword;
    public InputField newPassword1;
    public InputField newPassword2;
    public StatusText cpErrorMessage;
    public StatusText npErrorMessage;
    public GameObject messageCanvas;

    public ServerWwwCall changePasswordCall;

    public void Start()
    {
        currentPassword.text = GetStringArg("currentPassword.text", string.Empty);
        newPassword1.text = GetStringArg("newPassword1.text", string.Empty);
        newPassword2.text = GetStringArg("newPassword2.text", string.Empty);
        messageCanvas.SetActive(false);
    }


    public void DoChangePassword()
    { 
        if (string.IsNullOrEmpty(currentPassword.text))
        {
            cpErrorMessage.BracketText("Please enter your current password.", () => { });
            return;
        }
        

        // Rejects only when both new fields are empty; if just one is empty, the match check below
        // catches it.
        if (string.IsNullOrEmpty(newPassword1.text) && string.IsNullOrEmpty(newPassword2.text))
        {
            npErrorMessage.BracketText("Please enter new password.", () => { });
            return;
        }

        if (newPassword1.text != newPassword2.text)
        {
            npErrorMessage.BracketText("New password does not match the confirm password", () => { });
            return;
        }
        
        Args["currentPassword.text"] = currentPassword.text;
        Args["newPassword1.text"] = newPassword1.text;
        // The two new fields are equal at this point, so either value fills both.
        Args["newPassword2.text"] = newPassword1.text;

        Dictionary<string, object> data = new Dictionary<string, object>()
        {
            {"oldPassword", currentPassword.text },
            {"newPassword", newPassword1.text },
        };
        
        var www = changePasswordCall.CreateWWW(data);
        WwwJsonScreen.PushScreen(navManager, "Change Password", "Changing password...", www, (screen) =>
        {
            Debug.LogWarning(screen.www.text);
            // Logs the server reply, then pops two screens through the progress screen's
            // navigator.
            screen.navManager.PopScreen(2);
        });

    }
    
}
