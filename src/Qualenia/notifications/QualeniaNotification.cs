using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using qualenia.websockets;

namespace qualenia.notifications
{
    [Serializable]
    public class QualeniaNotification
    {
        public string message;
        public bool ShowAlert;
        public IDictionary userData;
    }

    [Serializable]
    public class QualeniaNotificationEvent : UnityEvent<QualeniaNotification> { }

    /// <summary>
    /// Receives the notifications while a user is logged in: on this platform through the standalone socket,
    /// whose URL is asked at each log-in. A received notification goes to the enabled handlers and, when
    /// it asks for it, to the alert (onShowAlert); a click on it to onClick.
    /// </summary>
    public class QualeniaNotificationManager : MonoBehaviour
    {
        public QualeniaNotificationEvent onShowAlert;
        public QualeniaNotificationEvent onClick;

        private Func<string> _standaloneSocketUrl;
        private WebSocketUnity _socket;

        public void StandardInitialize(string mobileRegisterUrl, Action<UnityWebRequest> setupRequest, Func<string> standaloneSocketUrl)
        {
            // mobileRegisterUrl and setupRequest register the device with a mobile push service, which this platform has not
            _standaloneSocketUrl = standaloneSocketUrl;
            if (_socket == null)
            {
                _socket = gameObject.AddComponent<WebSocketUnity>();
                _socket.onMessageEvent += OnSocketMessage;
            }
        }

        public void Login()
        {
            if (_socket != null)
            {
                _socket.Connect(_standaloneSocketUrl(), true);
            }
        }

        public void Logout()
        {
            if (_socket != null)
            {
                _socket.OnDisable();
            }
        }

        public void ReceiveNotification(QualeniaNotification notification)
        {
            foreach (QualeniaNotificationHandler handler in QualeniaNotificationHandler.Enabled.ToArray())
            {
                handler.onNotification.Invoke(notification);
            }
            if (notification.ShowAlert)
            {
                onShowAlert.Invoke(notification);
            }
        }

        public void ClickNotification(QualeniaNotification notification)
        {
            onClick.Invoke(notification);
        }

        private void OnSocketMessage(object sender, EventArgs e)
        {
            ReceiveNotification(JsonConvert.DeserializeObject<QualeniaNotification>(((MessageEventArgs) e).Data));
        }
    }

    /// <summary>
    /// A part of a scene that takes the notifications received while it is enabled.
    /// </summary>
    public class QualeniaNotificationHandler : MonoBehaviour
    {
        internal static readonly List<QualeniaNotificationHandler> Enabled = new List<QualeniaNotificationHandler>();

        public QualeniaNotificationEvent onNotification;

        void OnEnable()
        {
            Enabled.Add(this);
        }

        void OnDisable()
        {
            Enabled.Remove(this);
        }
    }
}
