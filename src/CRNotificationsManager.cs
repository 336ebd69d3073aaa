/*
 * Sets up the notification manager once the user is logged in and shows incoming notifications on
 * screen. Start initializes at once if a login already exists; after that, each login either
 * initializes or logs the manager in again, and each logout logs it out. Initialization gives the
 * manager the mobile registration URL, a hook that tags each request with the user id, and a
 * function that builds the standalone socket URL. ShowNotification builds an alert from a prefab
 * and animates it on the canvas.
 */
using System;
using CthulhuRealmsCore;
using UnityEngine;
using UnityEngine.Networking;
using qualenia.notifications;

public class CRNotificationsManager : MonoBehaviour
{
    /// <summary>
    /// Keeps StandardInitialize from being called twice; later logins only call Login.
    /// </summary>
    private bool initialized = false;

    [SerializeField]
    private QualeniaNotificationManager notificationManager;

    [Header("Mobile register WWW")]
    [SerializeField]
    private WwwCallSettings wwwCallSettings;
    [SerializeField]
    private string endpointMobile;
    
    [Header("Standalone Socket connection")]
    [SerializeField]
    private WwwCallSettings websocketSettings;
    [SerializeField]
    private string endpointStandalone;
    [SerializeField]
    private string channelStandalone;

    [Header("Animation")] 
    [SerializeField]
    private GameObject notifyPrefab;
    [SerializeField]
    private QualeniaAnim animSeq;
    [SerializeField]
    private Canvas canvas;

    void Start()
    {
        if (!initialized && LoginInfo.Instance.IsLoggedIn)
        {
            InitializeNotifications();
        }

        LoginInfo.Instance.OnLogin += () =>
        {
            if (!initialized)
            {
                InitializeNotifications();
            }
            else
            {
                notificationManager.Login();
            }
        };
        LoginInfo.Instance.OnLogout += () =>
        {
            notificationManager.Logout();
        };
    }

    private void InitializeNotifications()
    {
        notificationManager.StandardInitialize(
            wwwCallSettings.GetServerUrl() + endpointMobile,
            request =>
            {
                // The header carries the user name in lower case, while the socket URL below uses
                // it as entered.
                request.SetRequestHeader("userid", LoginInfo.Instance.Username.ToLowerInvariant());
            },
            () =>
            {
                // A base URL with no '?' first gains "?channel=..." and then "&userid=...".
                string tmp = AddParamToUrl(websocketSettings.GetServerUrl() + endpointStandalone,
                    "channel=" + channelStandalone);
                return AddParamToUrl(tmp, "userid=" + LoginInfo.Instance.Username);
            }
        );
        
        initialized = true;
        notificationManager.Login();
    }

    public void ShowNotification(QualeniaNotification notify)
    {
        GameObject obj = Instantiate(notifyPrefab);

        QualeniaNotificationAlert alert = obj.GetComponent<QualeniaNotificationAlert>();
        alert.notification = notify;
        alert.text.text = notify.message;
        alert.manager = notificationManager;
        
        // Passing false keeps the prefab's local layout rather than its world position.
        obj.transform.SetParent(canvas.transform, false);
        
        animSeq.SetObjectParameter("target", obj);
        
        animSeq.PlayAnim();
        // Adds a step that destroys the alert object to the animation controller after the
        // sequence has been started.
        animSeq.controller.Add(new DelegateAnim(() =>
        {
            Destroy(obj);
        }, "Destroy notification"));
        
    }

    private string AddParamToUrl(string url, string param)
    {
        // A '?' at index 0 counts as no query, so only a '?' after the first character leads to
        // '&'.
        if (url.IndexOf('?') > 0)
        {
            url += "&";
        }
        else
        {
            url += "?";
        }

        url += param;
        return url;
    }
}
