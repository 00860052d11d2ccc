using System.Collections;
using System.Collections.Generic;
using Jallator.UIWidgets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Jallator.LoginSystem
{
	/// <summary>
	/// A widget that retries a lost connection and offers to reconnect or exit the application.
	/// </summary>
	public class UIConnectionLostOutOfRoom : UIWidget
	{
		static LoginSettings Settings { get { return LoginSystem.Settings; } }
		[Header("Join or Host Reference")]
		[SerializeField]
		private Button reconnectButton;
		[SerializeField]
		private Button exitButton;
		private int attempts = 0;
		public int maxAttempts=5;


		private void Start()
		{
			reconnectButton.onClick.AddListener(OnReconnect);
			exitButton.onClick.AddListener(OnExit);

		}
		public IEnumerator JoinCoroutine()
		{
			// Polls once per frame; JoinRoom is only issued after the connection reports ready.
			while(PhotonNetwork.connectedAndReady==false){
				Debug.Log("Waiting for server to be ready");
				yield return null;
			}
			Debug.Log(PhotonNetwork.connectionStateDetailed.ToString());
			PhotonNetwork.JoinRoom(PlayerPrefs.GetString(Settings.roomIDToJoin));
		}
		/// <summary>
		/// Called when widget is going to be displayed.
		/// </summary>
		/// 

		public override void Show()
		{
			if (PhotonNetwork.connectedAndReady) {
				CancelInvoke ();
				return;
			}

			// Each call while disconnected counts one attempt. The widget only appears once
			// attempts reach maxAttempts, and then the counter resets to 0. With maxAttempts 5,
			// four silent retries come before it shows.
			attempts++;
			//have to do this because it stalls.
			UIPleaseWait [] pw = GameObject.FindObjectsOfType<UIPleaseWait> ();
			foreach (UIPleaseWait p in pw) {
				p.Close ();
			}

			if (attempts < maxAttempts) {
				Debug.Log ("reconnecting!");
                Debug.Log("Joining is : " + PlayerPrefs.GetString("joining"));
				if (PhotonNetwork.ConnectUsingSettings("0.9"))
                {
                    // The stored flag must equal the exact string "true"; any other value skips
                    // rejoining the room.
                    if (PlayerPrefs.GetString("joining")=="true"){
                        StartCoroutine(JoinCoroutine());
                    }

                    PhotonNetwork.autoCleanUpPlayerObjects = false;
					Debug.Log("Cancelling Invokes");
					CancelInvoke ();
					Close ();
				}
			} 
			else {
				base.Show ();
				attempts = 0;
			}
		}
		public void OnShow()
		{
			// Refocuses the widget every 3 seconds, first after 0.1 seconds, until LookAtMe sees
			// the connection ready.
			InvokeRepeating ("LookAtMe", .1f, 3);
		}
		public void LookAtMe ()
		{
			if (PhotonNetwork.connectedAndReady) {
				CancelInvoke ();
				return;
			}
			Debug.Log ("I'm showing!!");
			Focus ();
		}
		/// <summary>
		/// Will disconnect and reconnect the player.
		/// </summary>
		public void OnReconnect()
		{
			Debug.Log ("reconnecting!");
			//This should attempt to reconnect
			if(PhotonNetwork.ConnectUsingSettings("0.9"))
			{
				// Closes only when the connect request is accepted; otherwise the widget stays
				// open for another try.
				Close ();
				CancelInvoke ();
			}
            PhotonNetwork.autoCleanUpPlayerObjects = false;
        }
		/// <summary>
		/// Will exit the game.
		/// </summary>
		public void OnExit()
		{
			Application.Quit();
		}
	}
}
