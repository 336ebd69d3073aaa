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
        public float reconnectSecs = 5f;

        private Func<string> _standaloneSocketUrl;
        private WebSocketUnity _socket;
        private bool _loggedIn;

        public void StandardInitialize(string mobileRegisterUrl, Action<UnityWebRequest> setupRequest, Func<string> standaloneSocketUrl)
        {
            // mobileRegisterUrl and setupRequest register the device with a mobile push service, which this platform has not
            _standaloneSocketUrl = standaloneSocketUrl;
            if (_socket == null)
            {
                _socket = gameObject.AddComponent<WebSocketUnity>();
                _socket.onMessageEvent += OnSocketMessage;
                _socket.onCloseEvent += OnSocketClose;
            }
        }

        public void Login()
        {
            _loggedIn = true;
            Connect();
        }

        public void Logout()
        {
            _loggedIn = false;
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

        private void Connect()
        {
            if (_loggedIn && _socket != null)
            {
                _socket.Connect(_standaloneSocketUrl(), true);
            }
        }

        private void OnSocketMessage(object sender, EventArgs e)
        {
            string data = ((MessageEventArgs) e).Data;
            QualeniaNotification notification;
            try
            {
                notification = JsonConvert.DeserializeObject<QualeniaNotification>(data);
            }
            catch (JsonException ex)
            {
                Debug.LogWarning("[QualeniaNotificationManager] cannot parse " + data + ": " + ex.Message);
                return;
            }
            if (notification == null || string.IsNullOrEmpty(notification.message))
            {
                return;
            }
            ReceiveNotification(notification);
        }

        private void OnSocketClose(object sender, EventArgs e)
        {
            if (_loggedIn)
            {
                Invoke("Connect", reconnectSecs);
            }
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
