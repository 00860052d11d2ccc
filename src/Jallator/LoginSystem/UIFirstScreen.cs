using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Jallator.UIWidgets;
using Photon;
using System;

namespace Jallator.LoginSystem
{
    /// <summary>
    /// This spawns when a player hasnt logged on before. Basically the first email box
    /// </summary>
	public class UIFirstScreen : UIWidget
	{
		[Header("Reference")]
		[SerializeField] UIPassword passwordWindow;
		[SerializeField] UIRegistration registrationWindow;
		[SerializeField] UIFinishInvite finishInviteWindow;
		[SerializeField] InputField username;
		[SerializeField] Text termsText;
		[SerializeField] Button login;
		[SerializeField] Toggle termsAccepted;
		bool connectFailed;
		MessageBox messageBox;

		[SerializeField] private UIChooseRoom chooseRoomWindow;
		public UIPleaseWait holdOnWindow;
        /// <summary>
        /// Window that opens when client has no connection to server
        /// </summary>
		public GameObject noConnection;

		protected override void OnStart ()
		{
			Screen.fullScreen = false;
			base.OnStart ();
			
            //registers events.
            EventHandler.Register("OnLogin", passwordWindow.OnLogin);
			EventHandler.Register("OnFailedToLogin", passwordWindow.OnFailedToLogin);

			Debug.Log ("Setting To False!!!!!!!!!!!!!!!!!!!!!!!");
			PlayerPrefs.SetString("disconnect",                 "false");
			PlayerPrefs.SetInt("character", -1);
			PlayerPrefs.SetString("view", "firstperson");
            //deletes the password saved on the computer if there is one.
            if (Application.platform == RuntimePlatform.OSXEditor ||
			    Application.platform == RuntimePlatform.OSXPlayer)
			{
				PlayerPrefs.SetString(LoginSystem.Settings.password, string.Empty);
			}

			login.onClick.AddListener (LoginUsingFields);
			#if !UNITY_WEBPLAYER
			//if you are credited with your login refresh. Not that you shouldn't be by now.
			if(PhotonNetwork.connected){
				PhotonNetwork.Disconnect ();
			}
			#endif

			Debug.Log(PlayerPrefs.GetString(LoginSystem.Settings.accountKey));
			if (!string.IsNullOrEmpty (PlayerPrefs.GetString (LoginSystem.Settings.accountKey)) && !string.IsNullOrEmpty (PlayerPrefs.GetString (LoginSystem.Settings.password))) {
				LoginSystem.LoginAccount (PlayerPrefs.GetString (LoginSystem.Settings.accountKey), PlayerPrefs.GetString (LoginSystem.Settings.password));
			} else {
				Show ();
				if (LoginSystem.Settings == null) {
					return;
				}
				if (username == null || login == null) {
					LoginSystem.logger.LogError ("[UILogin] Please assign all fields in the inspector.(Required: Username, Password, Login)");
					return;
				}
				messageBox = UIUtility.Find<MessageBox> (LoginSystem.Settings.messageBoxWindow);
				if (messageBox == null) {
					LoginSystem.logger.LogError ("[UILogin] No message box found with name " + LoginSystem.Settings.messageBoxWindow + "!");
					return;
				}
				termsAccepted.isOn = false;
			}
		}
        /// <summary>
        /// clears the username field and shows this panel.
        /// </summary>
		public override void Show ()
		{
			base.Show ();
			username.text = string.Empty;
			termsText.enabled = false;
		}
        /// <summary>
        /// Tells the server to check this users username.
        /// </summary>
		public void LoginUsingFields ()
		{
			if (termsAccepted.isOn) {
				StartCoroutine (CheckUserName (username.text));
			} else {
				termsText.text = "Please accept terms of use to continue.";
				termsText.enabled = true;
			}
		}
        /// <summary>
        /// sees if the username exists
        /// </summary>
		IEnumerator CheckUserName (string username)
		{
			if (LoginSystem.Settings == null || username == null || username == string.Empty) {
				yield break;
			}
			LoginSystem.logger.LogInfo ("[UI First Screen] Trying to login using username: " + username);
			
			WWWForm newForm = new WWWForm ();
			newForm.AddField ("name", username);
			string filename = System.IO.Path.Combine (LoginSystem.Settings.serverAddress + "/", LoginSystem.Settings.checkUserNamePHP);
			Debug.Log ("filereach " + filename);
			WWW w = new WWW (filename, newForm); 
			while (!w.isDone) {
				yield return new WaitForEndOfFrame();
			}
			Debug.Log ("The big try " + w.text);
			if (w.error != null) {
                noConnection.SetActive(true);
				yield break;
			}
			//if username is new. starts the begining of the sign-up process
			if (w.text.Contains ("new user")) {
				PlayerPrefs.SetString (LoginSystem.Settings.accountKey, username);
				Debug.Log(w.text);
				string id = w.text.Substring(8).Trim ();
				PlayerPrefs.SetInt(LoginSystem.Settings.accountID,int.Parse(id));
				Debug.Log("My Int is :"+ int.Parse(id));
				finishInviteWindow.Show ();
				Close ();
			}
            //checks to see if the username exists and they verified their email already, continues to the password menu
			else if (w.text.Contains("true1::"))
			{
				PlayerPrefs.SetString (LoginSystem.Settings.accountKey, username);
				string accountIdText = w.text.Substring( w.text.LastIndexOf("::") + 2).Trim();
				PlayerPrefs.SetInt(LoginSystem.Settings.accountID, int.Parse(accountIdText));
				LoginSystem.logger.LogInfo ("[LoginAccount] Login was successfull!");
				passwordWindow.Show();
				Close();
			}
            //checks to see if the username exists but they didn't verified their email already,
            //shows the password menu but greys out the password and changes the text to reflect that they should look to their email.
			else if (w.text.Contains("true2::"))
			{
				PlayerPrefs.SetString (LoginSystem.Settings.accountKey, username);
				passwordWindow.Show();
				passwordWindow.passwordIncorrect.enabled = true;
				passwordWindow.passwordIncorrect.text = "Please confirm password via email from ME 3, and then continue.";
				passwordWindow.backButton.SetActive(true);
				passwordWindow.lostPassword.gameObject.SetActive(true);
				Close();
				Debug.Log("you need to confirm your email");
			}
            //else, just go to the registration menu.
			else {
				Close ();
				PlayerPrefs.SetString(LoginSystem.Settings.accountKey, username);
				registrationWindow.Show();
			}
		}
	}
}
