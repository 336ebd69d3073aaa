/*
 * Forwards a click on this alert to its manager, passing along the notification it shows.
 */
using UnityEngine;
using TMPro;
using qualenia.notifications;

public class QualeniaNotificationAlert : MonoBehaviour
{
    public TextMeshProUGUI text;
    public QualeniaNotification notification;
    public QualeniaNotificationManager manager;

    public void OnClick()
    {
        this.manager.ClickNotification(notification);
    }
}
