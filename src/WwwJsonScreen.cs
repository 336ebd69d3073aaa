using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The wait screen of a JSON server call: shows the request's error, or the server's Message when
/// its Result is not OK; otherwise keeps the reply in jsonResponse and calls back.
/// </summary>
public class WwwJsonScreen : WwwWaitScreen
{
    public Dictionary<string, object> jsonResponse;

    public static void PushScreen(UiNavManager navManager, string header, string label, WWW www, Action<WwwJsonScreen> onSuccess)
    {
        navManager.PushScreen("WwwJsonScreen", PrepareArgs(header, label, www, onSuccess));
    }

    public static void PopAndPushScreen(UiNavManager navManager, string header, string label, WWW www, Action<WwwJsonScreen> onSuccess)
    {
        navManager.PopAndPushScreen("WwwJsonScreen", PrepareArgs(header, label, www, onSuccess));
    }

    private static Hashtable PrepareArgs(string header, string label, WWW www, Action<WwwJsonScreen> onSuccess)
    {
        return WwwWaitScreen.PrepareArgs(header, label, www, screen =>
        {
            var jsonScreen = (WwwJsonScreen) screen;
            jsonScreen.jsonResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(www.text);
            if (!"OK".Equals(jsonScreen.jsonResponse["Result"]))
            {
                jsonScreen.label.text = jsonScreen.jsonResponse.ContainsKey("Message")
                    ? jsonScreen.jsonResponse["Message"].ToString()
                    : www.text;
                return;
            }
            onSuccess(jsonScreen);
        });
    }
}
