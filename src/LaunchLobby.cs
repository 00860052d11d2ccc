/*
 * Connects to Photon and joins the room whose key earlier UI stored in PlayerPrefs under
 * roomIDToJoin. Launcher starts the connection if needed, then runs two coroutines side by side.
 * One posts the join to a PHP endpoint and stores the returned row number; the other waits until
 * Photon is ready and calls JoinRoom. PUN then calls the On... methods by name: a failed join
 * creates a room under that key, a failed create retries the join with "1" appended, and a created
 * room loads the base room level. connectFailed and roomIn carry state between these calls and
 * callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.IO;
using Jallator.LoginSystem;
using Path = System.IO.Path;

public class LaunchLobby : MonoBehaviour {

	private string roomName = "myRoom";
	private Vector2 scrollPos = Vector2.zero;

	//for error handling
	private bool connectFailed = false;
	public Jallator.LoginSystem.UIPleaseWait waitWindow;
	private string errorDialog;
	private double timeToClearDialog;

	private string roomIn;
	public UIRoomZoom failRoomZoom;

	/// <summary>
	/// Setting a non-empty message stores Time.time plus 4 seconds in timeToClearDialog. Setting
	/// null or empty leaves the earlier time unchanged.
	/// </summary>
	public string ErrorDialog {
		get { return this.errorDialog; }
		private set {
			this.errorDialog = value;
			if (!string.IsNullOrEmpty(value)) {
				this.timeToClearDialog = Time.time + 4.0f;
			}
		}
	}

	/// <summary>
	/// automaticallySyncScene makes clients in a room follow the levels the master client loads
	/// with PhotonNetwork.LoadLevel, which OnCreatedRoom uses. The autoJoinLobby value set here is
	/// overridden to false by ConnectToPhoton and to true by ConnectToPhoton1.
	/// </summary>
	public void Awake() {
		PhotonNetwork.automaticallySyncScene = true;
		PhotonNetwork.autoJoinLobby = true;
	}

	/// <summary>
	/// Starts a connection only from the PeerCreated state, so calling it again while connecting or
	/// connected does not start another. The wait window is shown first and is not hidden here.
	/// </summary>
	public void ConnectToPhoton()
	{
		waitWindow.Show ();

		PhotonNetwork.logLevel = PhotonLogLevel.Full;
		PhotonNetwork.autoJoinLobby = false;
		if (PhotonNetwork.connectionStateDetailed == ClientState.PeerCreated) {
			PhotonNetwork.ConnectUsingSettings("0.9");
			PhotonNetwork.autoCleanUpPlayerObjects = false;

		}
		
		if (!PhotonNetwork.connected) {

			if (PhotonNetwork.connecting) {
				Debug.Log("Connecting to: " + PhotonNetwork.ServerAddress);
			} else {
				Debug.Log("Not connected. Check console output. Detailed connection state: " + PhotonNetwork.connectionStateDetailed + " Server: " + PhotonNetwork.ServerAddress);
			}

			// Set by OnFailedToConnectToPhoton, which arrives later, and cleared by
			// OnConnectedToPhoton. A call made right after ConnectUsingSettings does not see the failure yet.
			if (connectFailed) {
				Debug.Log("Connection failed. Check setup and use Setup Wizard to fix configuration.");
				Debug.Log(String.Format("Server: {0}", new object[] {PhotonNetwork.ServerAddress}));
				Debug.Log("AppId: " + PhotonNetwork.PhotonServerSettings.AppID.Substring(0, 8) + "****"); // only show/log first 8 characters
				StopAllCoroutines();
				// When failRoomZoom is not assigned, a GameObject named "LoginHolder" must exist.
				// Its first child is activated before its UIRoomZoom is looked up, because
				// GetComponentInChildren skips inactive objects.
				if (failRoomZoom == null) {
				
					GameObject loginHolder = GameObject.Find ("LoginHolder");

					loginHolder.transform.GetChild (0).gameObject.SetActive (true);

					loginHolder.GetComponentInChildren<UIRoomZoom> ().Show ();
				} else {
					failRoomZoom.Show ();
				}
			}
		}
	}

	/// <summary>
	/// Entry point for joining. It reads roomIDToJoin only after the connect step, and it starts
	/// both coroutines in the same frame, so the PHP request may finish before or after the Photon
	/// join.
	/// </summary>
	public void Launcher()
	{
		waitWindow.Show ();
		if (!PhotonNetwork.connectedAndReady) {

			ConnectToPhoton();
			// A failed connection has shown the room card again, so nothing is joined.
			if (connectFailed) {
				return;
			}
		}

		PlayerPrefs.SetString ("joining", "true");
		roomIn = PlayerPrefs.GetString(LoginSystem.Settings.roomIDToJoin);

		StartCoroutine (joinRoomPHPRoutine());
		Debug.Log ("Attempting join of roomIn = " + roomIn);

		StartCoroutine (JoinCoroutine ());
	}

	public IEnumerator JoinCoroutine()
	{
		waitWindow.Show ();
		// Polls once per frame with no timeout, so it keeps waiting for as long as Photon is not
		// connected and ready.
		while (!PhotonNetwork.connectedAndReady) {
			Debug.Log("Waiting for server to be ready");


			yield return null;
		}
		Debug.Log(PhotonNetwork.connectionStateDetailed.ToString());
		// Resets the per-content status keys and the disconnect flag before each join.
		PlayerPrefs.SetString ("Photos", "Not Started");
		PlayerPrefs.SetString ("Photos360", "Not Started");
		PlayerPrefs.SetString ("PDFs", "Not Started");
		PlayerPrefs.SetString ("OBJs", "Not Started");
		PlayerPrefs.SetString ("disconnect", "false");
		PhotonNetwork.JoinRoom (roomIn);
	}



	/// <summary>
	/// Same connection steps as ConnectToPhoton, but it keeps autoJoinLobby on and only logs a
	/// failure. It shows no wait window and does not show the room card again.
	/// </summary>
	public void ConnectToPhoton1()
	{
		

		PhotonNetwork.logLevel = PhotonLogLevel.Full;
		PhotonNetwork.autoJoinLobby = true;
		if (PhotonNetwork.connectionStateDetailed == ClientState.PeerCreated) {
			PhotonNetwork.ConnectUsingSettings("0.9");
			PhotonNetwork.autoCleanUpPlayerObjects = false;

		}
		
		if (!PhotonNetwork.connected) {
			if (PhotonNetwork.connecting) {
				Debug.Log("Connecting to: " + PhotonNetwork.ServerAddress);
			} else {
				Debug.Log("Not connected. Check console output. Detailed connection state: " + PhotonNetwork.connectionStateDetailed + " Server: " + PhotonNetwork.ServerAddress);
			}
			
			if (connectFailed) {
				Debug.Log("Connection failed. Check setup and use Setup Wizard to fix configuration.");
				Debug.Log(String.Format("Server: {0}", new object[] {PhotonNetwork.ServerAddress}));
				Debug.Log("AppId: " + PhotonNetwork.PhotonServerSettings.AppID.Substring(0, 8) + "****"); // only show/log first 8 characters
			}
		}
	}


	/// <summary>
	/// Joins roomIDToJoin at once, without waiting for connectedAndReady and without posting to the
	/// PHP endpoint, so it needs an existing, ready connection.
	/// </summary>
	public void LauncherReconnect()
	{
		roomIn = PlayerPrefs.GetString(LoginSystem.Settings.roomIDToJoin);
		Debug.Log ("Attempting join of THIS IS THE RECONNECT " + roomIn);
		PhotonNetwork.JoinRoom (roomIn);
	}
	
	public void OnJoinedRoom() {

		Debug.Log ("OnJoinedRoom");

	}


	/// <summary>
	/// Retries with a longer name: "7.42.Lab" becomes "7.42.Lab1" and is joined. If that join
	/// fails, OnPhotonJoinRoomFailed creates "7.42.Lab1", and a further create failure gives
	/// "7.42.Lab11". The cycle stops once the name is longer than 100 characters.
	/// </summary>
	public void OnPhotonCreateRoomFailed() {
		ErrorDialog = "Error: Can't create room (room name maybe already used).";
		Debug.Log("OnPhotonCreateRoomFailed got called. This can happen if the room exists (even if not visible). Try another room name.");



		roomIn = roomIn + "1";
		if (roomIn.Length > 100) {
			return;
		}

		PhotonNetwork.JoinRoom (roomIn);

	}

	/// <summary>
	/// A failed join, for example for a room that does not exist yet, turns into creating a room
	/// under the same name; MaxPlayers 0 means no player limit in Photon. cause[1] is read as the
	/// error message, so cause needs at least two entries.
	/// </summary>
	public void OnPhotonJoinRoomFailed(object[] cause) {
		RoomOptions options = new RoomOptions();
		options.MaxPlayers = 0;

		Debug.Log ("next line is create room!!!!!!!!!!!!!!!!!!!!!!!!!!:" + roomIn);
		if (roomIn == null) {

			Debug.Log ("Room Name was null!");

		} else {

			PhotonNetwork.CreateRoom (roomIn, options, null);

		}

		ErrorDialog = "Error: Can't join room (full or unknown room name). " + cause[1];

		Debug.Log("Error: Can't join room (full or unknown room name). " + cause[1]);

		Debug.Log("OnPhotonJoinRoomFailed got called. This can happen if the room is not existing or full or closed.");

	}


	public void OnPhotonRandomJoinFailed() {
		ErrorDialog = "Error: Can't join random room (none found).";
		Debug.Log("OnPhotonRandomJoinFailed got called. Happens if no room is available (or all full or invisible or closed). JoinrRandom filter-options can limit available rooms.");
	}



	/// <summary>
	/// Runs only on the client that created the room. It loads the level named by PlayerPrefs
	/// baseRoom, which LambdaButtons.ButtonClicked stores.
	/// </summary>
	public void OnCreatedRoom()
	{
		Debug.Log("OnCreatedRoom");
		PhotonNetwork.LoadLevel(PlayerPrefs.GetString(LoginSystem.Settings.baseRoom));
		Debug.Log ("Hello World");

	}



	public void OnDisconnectedFromPhoton() {
		Debug.Log("Disconnected from Photon.");
	}

	public void OnConnectedToPhoton() {
		connectFailed = false;
	}

	public void OnFailedToConnectToPhoton(object parameters) {
		connectFailed = true;
		Debug.Log("OnFailedToConnectToPhoton. StatusCode: " + parameters + " ServerAddress: " + PhotonNetwork.ServerAddress);
	}

	/// <summary>
	/// Posts hostID, roomID, userID, roomName, nickName and roomIn to joinRoomPHP under
	/// serverAddress, then polls at the end of each frame until the request is done. An error is
	/// logged, but the reply text is still checked.
	/// </summary>
	IEnumerator joinRoomPHPRoutine()
	{
		waitWindow.Show ();
		Debug.Log ("In Routine joinRoomPHP");
		WWWForm newForm = new WWWForm(); 
		
		newForm.AddField("hostID", PlayerPrefs.GetInt(LoginSystem.Settings.hostID));
		Debug.Log("host ID : " + PlayerPrefs.GetInt(LoginSystem.Settings.hostID));
		newForm.AddField("roomID", PlayerPrefs.GetInt(LoginSystem.Settings.roomID));
		newForm.AddField("userID", PlayerPrefs.GetInt(LoginSystem.Settings.accountID));
		newForm.AddField("roomName", PlayerPrefs.GetString (LoginSystem.Settings.roomName));
		newForm.AddField ("nickName", PlayerPrefs.GetString(LoginSystem.Settings.nickName));
		newForm.AddField ("roomIn", roomIn);
		
		string filename = Path.Combine(LoginSystem.Settings.serverAddress+"/", LoginSystem.Settings.joinRoomPHP);
		Debug.Log ("filereach " + filename + PlayerPrefs.GetInt(LoginSystem.Settings.hostID) + 
			PlayerPrefs.GetInt(LoginSystem.Settings.accountID) + 
			PlayerPrefs.GetInt(LoginSystem.Settings.roomID)+
			PlayerPrefs.GetString(LoginSystem.Settings.roomName)+ 
			PlayerPrefs.GetString(LoginSystem.Settings.nickName));
		
		WWW w = new WWW(filename, newForm);
		
		
		
		while (!w.isDone) {
			yield return new WaitForEndOfFrame ();
			
		}
		Debug.Log ("The big try "+w.text);
		if (w.error != null)
		{
			Debug.LogError(w.error);
		}
		
		
		Debug.Log(w.text);
		
		// A reply containing "true" counts as success, and the text from index 4 onward is parsed
		// as the join row. The reply is therefore expected to be "true" followed by digits:
		// "true17" stores 17 in myJoinRow. Anything else there, such as "true" alone, makes
		// Convert.ToInt32 throw a FormatException.
		bool res = w.text.Contains ("true");
		if (res) {
			Debug.Log(Convert.ToInt32(w.text.Substring(4)));
			PlayerPrefs.SetInt (LoginSystem.Settings.myJoinRow, Convert.ToInt32 (w.text.Substring (4)));
			LoginSystem.logger.LogInfo ("[Launcher] JoinRoom was successfull!" + w.text);
		} else {
			LoginSystem.logger.LogInfo ("[Launcher] Failed to JoinPHP. Result: " + w.text);
		}
		
	}



}
