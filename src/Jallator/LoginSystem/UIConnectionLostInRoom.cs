/*
 * Retries the Photon connection several times before showing itself with reconnect and exit
 * buttons. Show counts attempts and calls OnReconnect until maxAttempts is reached. OnReconnect
 * connects again and starts WaitForConnect, which hands off to the lobby launcher and resets the
 * count once Photon is ready.
 */
using System;
using System.Collections;
using UnityEngine;
using Jallator.UIWidgets;
using Jallator.LoginSystem;
using UnityEngine.UI;

using Photon;

namespace Jallator.LoginSystem
{
    public class UIConnectionLostInRoom : UIWidget
    {
        [Header("Join or Host Reference")]
        [SerializeField]
        private Button reconnectButton;

        [SerializeField]
        private Button exitButton;

        public bool timeout;

        public LaunchLobby myLobbyLauncher;

        private int frame;
        private int attempts;

        private string roomIn;

        public int maxAttempts = 5;

        // Use this for initialization
        private void Start()
        {
           reconnectButton.onClick.AddListener(OnReconnect);
           exitButton.onClick.AddListener (OnExit);
        }

        /// Retries the connection, showing the widget once the attempts run out
        public override void Show()
        {
            PlayerPrefs.SetString ("disconnect", "true");
            // With maxAttempts at 5, calls one to four retry without showing; the fifth call shows
            // the widget and resets the count to 0.
            attempts++;
            // Open please-wait widgets are closed so they do not stay over this one.
            foreach (UIPleaseWait file in UnityEngine.Object.FindObjectsOfType<UIPleaseWait> ()) {
                file.Close ();
            }
            if (attempts < maxAttempts) {
                OnReconnect ();
            } else {
                base.Show ();
                attempts = 0;
            }
        }

        public void OnReconnect () {
            if (PhotonNetwork.connected) {
                PhotonNetwork.Disconnect ();
            }
            Debug.Log ("reconnecting!");
            // Only a connect call that starts successfully schedules the wait; StopAllCoroutines
            // keeps a single WaitForConnect running across retries.
            if (PhotonNetwork.ConnectUsingSettings ("0.9")) {
                roomIn = PlayerPrefs.GetString (LoginSystem.Settings.roomIDToJoin);
                frame = 0;
                Debug.Log ("About to try to enter room");
                StopAllCoroutines ();
                StartCoroutine (WaitForConnect ());
            }
        }

        public void OnExit () {
            Application.Quit();
        }

        public IEnumerator WaitForConnect () {
            // Waits with no time limit until Photon reports it is connected and ready.
            yield return new WaitUntil (() => PhotonNetwork.connectedAndReady);
            myLobbyLauncher.LauncherReconnect ();
            attempts = 0;
            Debug.Log ("hello World");
            Close ();
        }
    }
}
