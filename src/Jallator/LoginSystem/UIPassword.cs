/*
 * Runs the password step of login. OnStart checks the inspector references and hooks the login
 * button to LoginUsingFields, which sends the account key saved in PlayerPrefs and the typed
 * password to LoginSystem.LoginAccount. The result comes back through the "OnLogin" and
 * "OnFailedToLogin" events, which UIFirstScreen registers to OnLogin and OnFailedToLogin. OnLogin
 * opens the choose-room window and hides the account buttons. OnFailedToLogin shows the error
 * text. ResendActiveCode posts the saved account data to the server and logs the reply.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Jallator.UIWidgets;

namespace Jallator.LoginSystem{
	/// <summary>
	/// password window shown after the username was checked
	/// </summary>
	public class UIPassword : UIWidget {
		[Header("Reference")]
		public InputField password;
 		public Text userName;
 		public Text passwordIncorrect;
		[SerializeField] Button login;
		[SerializeField] Button createAccount;
		[SerializeField] public Button lostPassword;
		public GameObject backButton;
		public GameObject resendVerification;
		bool connectFailed;
		MessageBox messageBox;
		[SerializeField] private UIChooseRoom chooseRoomWindow;
		public UIPleaseWait holdOnWindow;
        public UIFirstScreen firstWindow;
        /// <summary>
        /// Sets the defaults, for when the script is first alive! and when going back
        /// </summary>
        protected override void OnStart ()
		{
			
			base.OnStart ();
			// The wait window covers this setup and is closed at the end, once the login listener
			// has been added.
			holdOnWindow.Show();
			if (LoginSystem.Settings == null) {
				return;
			}
			if (password == null || login == null) {
				LoginSystem.logger.LogError ("[UILogin] Please assign all fields in the inspector.(Required: Username, Password, Login)");
				return;
			}
			messageBox = UIUtility.Find<MessageBox> (LoginSystem.Settings.messageBoxWindow);
			if (messageBox == null) {
				LoginSystem.logger.LogError ("[UILogin] No message box found with name " + LoginSystem.Settings.messageBoxWindow + "!");
				return;
			}
			login.onClick.AddListener (LoginUsingFields);
			holdOnWindow.Close();
		}
        /// <summary>
        /// If the widget is disabled for some reason, enables it!
        /// </summary>
		public override void Show ()
		{
			// A null createAccount makes Show run OnStart first. OnLogin later fills createAccount
			// by looking up the object named "Create Account".
			if (createAccount == null) {
				OnStart();
			}
			base.Show ();
			// Shows the account key that the first screen's username check saved in PlayerPrefs.
			userName.text = PlayerPrefs.GetString (LoginSystem.Settings.accountKey);
			passwordIncorrect.enabled = false;
			password.text = string.Empty;
		}
        /// <summary>
        /// Restores the email form back to normal
        /// </summary>
		public override void Close ()
		{
			// Makes lostPassword and backButton visible and hides resendVerification, so the next
			// Show starts from the default layout even after the first screen's unverified-email
			// branch changed it.
			lostPassword.gameObject.SetActive(true);
			backButton.SetActive(true);
			resendVerification.SetActive(false);
			base.Close ();
		}
		public void LoginUsingFields ()
		{
			// The name comes from PlayerPrefs, not from a field on this panel. Success or failure
			// arrives later through OnLogin or OnFailedToLogin.
			LoginSystem.LoginAccount (PlayerPrefs.GetString(LoginSystem.Settings.accountKey), password.text);
		}
        /// <summary>
        /// event based code that spawns the choose room menu.
        /// </summary>
		public void OnLogin ()
		{
			// The choose-room window is found once by the name in Settings and then cached. If it
			// can't be found, the method returns without closing this panel.
			if (chooseRoomWindow == null) {
				chooseRoomWindow= UIUtility.Find<UIChooseRoom> (LoginSystem.Settings.chooseRoomWindow);
				if (chooseRoomWindow == null) {
					LoginSystem.logger.LogError ("[UILogin] No choose room found with name " + LoginSystem.Settings.chooseRoomWindow + "!");
					return;
				}
			}
			chooseRoomWindow.Show ();
			chooseRoomWindow.setPublicToggle();
			chooseRoomWindow.refreshRooms();
			chooseRoomWindow.myScrollBar.value = 1;
			if (createAccount == null) {
				createAccount = GameObject.Find ("Create Account").GetComponent<Button>();
			}
			if (lostPassword == null) {
				lostPassword = GameObject.Find ("Recover Password").GetComponent<Button>();
			}
			// Both account buttons are hidden after a successful login. If they are unassigned,
			// they are first looked up by their object names.
			createAccount.gameObject.SetActive(false);
			lostPassword.gameObject.SetActive(false);
			Close ();
		}
        /// <summary>
        /// if login failed, stay at this menu and display failed message.
        /// </summary>
		public void OnFailedToLogin ()
		{
			// Alpha 0 means this panel is hidden. That happens when UIFirstScreen logs in with
			// saved credentials without showing it, so the first screen is opened to let the user
			// enter a username.
			if(canvasGroup.alpha == 0){
				firstWindow.Show();
			}
			passwordIncorrect.enabled = true;
		}
        //old test code for connecting to photon.
		public void ConnectToPhoton(){
			PhotonNetwork.logLevel = PhotonLogLevel.Full;
			PhotonNetwork.autoJoinLobby = true;
			// A connection is started only from the PeerCreated state, with "0.9" passed as the
			// version argument. The wait window is closed right after the call returns.
			if( PhotonNetwork.connectionStateDetailed == ClientState.PeerCreated) {
				holdOnWindow.Show();
				PhotonNetwork.ConnectUsingSettings("0.9");
				PhotonNetwork.autoCleanUpPlayerObjects = false;
				holdOnWindow.Close();
			}
			if( !PhotonNetwork.connected) {
				if (PhotonNetwork.connecting){
					Debug.Log("Connecting to: " + PhotonNetwork.ServerAddress);
				}else{
					Debug.Log("Not connected. Check console output. Detailed connection state: " +
						PhotonNetwork.connectionStateDetailed + " Server: " + PhotonNetwork.ServerAddress);
				}
				
				if( connectFailed){
					Debug.Log ("Connection failed. Check setup and use Setup Wizard to fix configuration.");
					Debug.Log( string.Format( "Server: {0}", new object[] {PhotonNetwork.ServerAddress}));
					Debug.Log( "AppId: " + PhotonNetwork.PhotonServerSettings.AppID.Substring(0, 8) + "****"); // only show/log first 8 characters.
				}
			}else{
				holdOnWindow.Close();
			}	
		}
        /// <summary>
        /// Global function that adds a coroutine that resends the activation code email to the currently loaded email address
        /// </summary>
        public void ResendActiveCode()
        {
            if (LoginSystem.current != null)
            {
                // The coroutine runs on LoginSystem.current, not on this component. Nothing
                // happens if current is null.
                LoginSystem.current.StartCoroutine(ResendActiveCodeInternal());
            }
        }
        /// <summary>
        /// tells the server to resend the activation email
        /// </summary>
        IEnumerator ResendActiveCodeInternal()
        {
            if (LoginSystem.Settings == null)
            {
                EventHandler.Execute("OnFailedToCreateAccount");
                yield break;
            }
            LoginSystem.logger.LogInfo("[CreateAccount]: Trying to resend a activation for username: " + PlayerPrefs.GetString(LoginSystem.Settings.accountKey) + "!");
            WWWForm newForm = new WWWForm();
            newForm.AddField("name", PlayerPrefs.GetString(LoginSystem.Settings.accountKey));
            newForm.AddField("password", PlayerPrefs.GetString(LoginSystem.Settings.password));
            // The account key is sent as both the name field and the email field.
            newForm.AddField("email", PlayerPrefs.GetString(LoginSystem.Settings.accountKey));
            newForm.AddField("nickname", PlayerPrefs.GetString(LoginSystem.Settings.nickName)); 
            WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.reSendActiveCodePHP, newForm);
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            // An error is logged, but processing still goes on. Success is judged only by whether
            // the reply text contains "true".
            if (w.error != null)
            {
                Debug.LogError(w.error);
            }
            Debug.Log(w.text);
            bool res = w.text.Contains("true");
            if (res)
            {
                LoginSystem.logger.LogInfo("[UIPassword] Code resent!");
            }
            else
            {              
                LoginSystem.logger.LogInfo("[CreateAccount] Failed to resend. Result: " + w.text);
            }
        }
    }
}
