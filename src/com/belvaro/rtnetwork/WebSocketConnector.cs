using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using qualenia.websockets;

namespace com.belvaro.rtnetwork
{
    /// <summary>
    /// This is just an example of how to use WebSocketUnity for RTNetwork project.
    /// </summary>
    public class WebSocketConnector : MonoBehaviour
    {
        #region Unity Inspector.
        public WebSocketUnity wsUnity;

        [Serializable]
        public class WebSocketUnityEvent : UnityEvent<string> { };
        public WebSocketUnityEvent onMessage;
        public UnityEvent onConnected;
        public UnityEvent onDisconnected;
        public UnityEvent onError;
        #endregion

        //------------------------------------------------------------------------------
        protected List<NetworkResponse> _messagesBuffer = new List<NetworkResponse>();

        //------------------------------------------------------------------------------
        protected QualeniaLog log = QualeniaLogger.GetLog("WebSocketConnector");

        //------------------------------------------------------------------------------
        private string _connectionUrl;

        #region Unity functions.
        private void Awake()
        {
            if (wsUnity == null)
            {
                log.LogWarning("[Awake] " + gameObject.name + " gameobject requires [WebSocketUnity] component.");
                return;
            }

            /// Listeners.
            wsUnity.onOpenEvent += OnWsOpen;
            wsUnity.onMessageEvent += OnWsMessage;
            wsUnity.onErrorEvent += OnWsError;
            wsUnity.onCloseEvent += OnWsClose;
        }

        private void OnDestroy()
        {
            if (wsUnity == null)
            {
                return;
            }

            wsUnity.onOpenEvent -= OnWsOpen;
            wsUnity.onMessageEvent -= OnWsMessage;
            wsUnity.onErrorEvent -= OnWsError;
            wsUnity.onCloseEvent -= OnWsClose;
        }
        #endregion

        public void Connect(string url)
        {
            _connectionUrl = url;
            StartConnection();
        }

        public void StopConnection()
        {
            wsUnity.OnDisable();
        }

        private void StartConnection()
        {
            wsUnity.Connect(_connectionUrl, isPoolWs: true);
        }

        #region Listeners for WebSocketUnity.
        /// <summary>
        /// Invokes every time a new connection opened.
        /// </summary>
        /// <param name="sender">Sender(object).</param>
        /// <param name="args">EventArgs.</param>
        private void OnWsOpen(System.Object sender, System.EventArgs args)
        {
            log.Log("[OnWsOpen] connection opened!");
            onConnected.Invoke();
        }

        /// <summary>
        /// Invokes when a message has been received for the established connection.
        /// </summary>
        /// <param name="sender">Sender(object).</param>
        /// <param name="e">MessageEventArgs.</param>
        private void OnWsMessage(System.Object sender, System.EventArgs e)
        {
            MessageEventArgs args = (MessageEventArgs)e;

            log.Log("[OnWsMessage] Message: " + args.Data);
            onMessage.Invoke(args.Data);
        }

        /// <summary>
        /// Invokes if an error occurs for the established connection.
        /// </summary>
        /// <param name="sender">Sender(object).</param>
        /// <param name="e">Error event args info.</param> 
        private void OnWsError(System.Object sender, System.EventArgs e)
        {
            var args = (ErrorEventArgs)e;

            if (args != null && args.Exception != null)
            {
                log.Log(args.Exception.Message + ":" + args.Message);
            }
            onError.Invoke();
        }

        /// <summary>
        /// Invokes every time a connection closed.
        /// </summary>
        /// <param name="sender">Sender(object).</param> 
        /// <param name="e">Close event args info.</param> 
        private void OnWsClose(System.Object sender, System.EventArgs e)
        {
            var args = (CloseEventArgs)e;
            log.Log(args.Reason + " Code: " + args.Code + " WasClean: " + args.WasClean);
            onDisconnected.Invoke();
        }
        #endregion
    }
}
