/*
 * Runs the account and room requests. Most entry points start a coroutine on current that posts a
 * form to serverAddress plus "/" plus a script name from Settings. The coroutine waits frame by
 * frame for the reply, saves what comes back in PlayerPrefs, and raises a named event through
 * EventHandler for the windows. Awake must run first, because it fills the static current and
 * Settings that every request uses; only LoginAccount checks for that. The parameterless Login...
 * methods send nothing and only raise window events.
 */
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Jallator.LoginSystem
{
	/// <summary>
	/// Scene object that talks to the account and room scripts of the server and tells the windows
	/// the outcome through EventHandler.
	/// </summary>
	public class LoginSystem : MonoBehaviour
	{
		/// <summary>
		/// Both are static so that windows can reach the instance and its settings without holding
		/// a reference; the last instance to wake replaces both.
		/// </summary>
		public static LoginSystem current;
		public static LoginSettings Settings;
		public static DebugFilter logger = new DebugFilter(DebugFilter.FilterLevel.Info, "[Login System]");

		public LoginSettings settings = new LoginSettings();

		void Awake()
		{
			current = this;
			Settings = settings;
		}

		/// <summary>
		/// The request starts as soon as the WWW is built; callers poll isDone each frame until the
		/// reply arrives.
		/// </summary>
		static WWW Post(string script, WWWForm form)
		{
			return new WWW(Settings.serverAddress + "/" + script, form);
		}

		public static bool ValidateEmail(string email)
		{
			return email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
		}

		public static void LoginAccount(string user, string password)
		{
			// With no awake LoginSystem, this raises the same event as a bad password instead of
			// starting anything.
			if (Settings == null || current == null) {
				EventHandler.Execute("OnFailedToLogin");
				return;
			}
			current.StartCoroutine(LoginInternal(user, password));
		}

		static IEnumerator LoginInternal(string user, string password)
		{
			WWWForm form = new WWWForm();
			form.AddField("name", user);
			form.AddField("password", password);
			WWW w = Post(Settings.loginPHP, form);
			while (!w.isDone) {
				yield return new WaitForEndOfFrame();
			}
			// A successful login answers "true::<accountID>::<nickname>".
			string[] reply = w.text.Split(new string[] { "::" }, 3, System.StringSplitOptions.None);
			// Splitting into at most three parts keeps any further "::" inside the nickname. For
			// example, "true::42::Ann::B" gives id "42" and nickname "Ann::B". A plain "false", or
			// any network error, goes to OnFailedToLogin.
			if (w.error != null || reply.Length < 3 || reply[0] != "true") {
				logger.LogInfo("[LoginAccount] Login failed for " + user + ": " + w.text);
				EventHandler.Execute("OnFailedToLogin");
				yield break;
			}
			// Everything is saved before OnLogin fires, so handlers of that event can already read
			// the account id and nickname.
			PlayerPrefs.SetString(Settings.accountKey, user);
			PlayerPrefs.SetString(Settings.password, password);
			PlayerPrefs.SetInt(Settings.accountID, int.Parse(reply[1]));
			PlayerPrefs.SetString(Settings.nickName, reply[2]);
			logger.LogInfo("[LoginAccount] Login was successfull!");
			EventHandler.Execute("OnLogin");
		}

		public static void CreateAccount(string email, string password, string nickname)
		{
			current.StartCoroutine(CreateAccountInternal(email, password, nickname));
		}

		static IEnumerator CreateAccountInternal(string email, string password, string nickname)
		{
			WWWForm form = new WWWForm();
			// The e-mail goes in as both the login name and the e-mail field.
			form.AddField("name", email);
			form.AddField("password", password);
			form.AddField("email", email);
			form.AddField("nickname", nickname);
			WWW w = Post(Settings.createAccountPHP, form);
			while (!w.isDone) {
				yield return new WaitForEndOfFrame();
			}
			// The reply is compared exactly: any text other than "true" or "exists", including an
			// error reply, raises OnFailedToCreateAccount.
			if (w.text == "true") {
				EventHandler.Execute("OnAccountCreated");
			} else if (w.text == "exists") {
				EventHandler.Execute("OnAccountExists");
			} else {
				EventHandler.Execute("OnFailedToCreateAccount");
			}
		}

		public void CreateRoom(string name, string description, int accountID, string publicPrivate, string baseRoom)
		{
			StartCoroutine(CreateRoomInternal(name, description, accountID, publicPrivate, baseRoom));
		}

		IEnumerator CreateRoomInternal(string name, string description, int accountID, string publicPrivate, string baseRoom)
		{
			WWWForm form = new WWWForm();
			form.AddField("name", name);
			form.AddField("description", description);
			form.AddField("accountID", accountID);
			form.AddField("publicPrivate", publicPrivate);
			form.AddField("baseRoom", baseRoom);
			WWW w = Post(Settings.createRoomPHP, form);
			while (!w.isDone) {
				yield return new WaitForEndOfFrame();
			}
			// The new room's id comes back as "true::<roomID>".
			if (w.error != null || !w.text.StartsWith("true::")) {
				EventHandler.Execute("OnFailedToCreateRoom");
				yield break;
			}
			// Substring(6) drops the six characters of "true::", so "true::57" gives room 57.
			int roomID = int.Parse(w.text.Substring(6));
			PlayerPrefs.SetInt(Settings.roomID, roomID);
			PlayerPrefs.SetString(Settings.roomName, name);
			PlayerPrefs.SetString(Settings.currentKeywords, description);
			// "Public" is stored as 3; any other value is stored as 2.
			PlayerPrefs.SetInt(Settings.publicPrivate, publicPrivate == "Public" ? 3 : 2);
			PlayerPrefs.SetString(Settings.roomPermission, "Owner");
			PlayerPrefs.SetInt(Settings.hostID, accountID);
			PlayerPrefs.SetInt(Settings.ownerID, accountID);
			// The host name is the nickname that login saved.
			PlayerPrefs.SetString(Settings.hostName, PlayerPrefs.GetString(Settings.nickName));
			// Account, room and name are joined by dots: account 7, room 57 and "Demo" give
			// "7.57.Demo".
			PlayerPrefs.SetString(Settings.roomIDToJoin, accountID + "." + roomID + "." + name);
			PlayerPrefs.SetString(Settings.thumb1, string.Empty);
			EventHandler.Execute("OnRoomCreated");
		}

		/// <summary>
		/// Returns the iterator without starting it, so the caller must run it as a coroutine. The
		/// reply is only logged and no event is raised.
		/// </summary>
		public static IEnumerator DeleteRoom(int roomID)
		{
			WWWForm form = new WWWForm();
			form.AddField("roomID", roomID);
			form.AddField("accountID", PlayerPrefs.GetInt(Settings.accountID));
			WWW w = Post(Settings.deleteRoomPHP, form);
			while (!w.isDone) {
				yield return new WaitForEndOfFrame();
			}
			logger.LogInfo("[DeleteRoom] " + roomID + ": " + w.text);
		}

		public static void UpdatePassword(string newPassword)
		{
			current.StartCoroutine(UpdatePasswordInternal(newPassword));
		}

		static IEnumerator UpdatePasswordInternal(string newPassword)
		{
			WWWForm form = new WWWForm();
			form.AddField("accountID", PlayerPrefs.GetInt(Settings.accountID));
			form.AddField("password", newPassword);
			WWW w = Post(Settings.updatePasswordPHP, form);
			while (!w.isDone) {
				yield return new WaitForEndOfFrame();
			}
			// The stored password changes only on an exact "true" reply.
			if (w.text == "true") {
				PlayerPrefs.SetString(Settings.password, newPassword);
				EventHandler.Execute("OnPasswordUpdated");
			} else {
				EventHandler.Execute("OnFailedToUpdatePassword");
			}
		}

		public static void updateAccount(string nickname)
		{
			current.StartCoroutine(UpdateAccountInternal(nickname));
		}

		static IEnumerator UpdateAccountInternal(string nickname)
		{
			WWWForm form = new WWWForm();
			form.AddField("accountID", PlayerPrefs.GetInt(Settings.accountID));
			form.AddField("nickname", nickname);
			WWW w = Post(Settings.updateNickNamePHP, form);
			while (!w.isDone) {
				yield return new WaitForEndOfFrame();
			}
			// The saved nickname changes only on an exact "true" reply, and before
			// OnAccountUpdated fires.
			if (w.text == "true") {
				PlayerPrefs.SetString(Settings.nickName, nickname);
				EventHandler.Execute("OnAccountUpdated");
			} else {
				EventHandler.Execute("OnFailedToUpdateAccount");
			}
		}

		public static void LoginSystemEditRoom()
		{
			EventHandler.Execute("OnEditRoom");
		}

		public static void LoginSystemToStartHosting()
		{
			EventHandler.Execute("OnStartHosting");
		}

		public static void LoginOpenInviteWindow()
		{
			EventHandler.Execute("OnInviteButtonClick");
		}

		public static void LoginSystemToCreateRoom()
		{
			EventHandler.Execute("OnCreateRoom");
		}

		public static void LoginSystemCancelGuest()
		{
			EventHandler.Execute("OnCancelGuest");
		}

		public static void LoginUpdateOptions()
		{
			EventHandler.Execute("GoToUpdateOptions");
		}

		public static void LoginUpdatePassword()
		{
			EventHandler.Execute("GoToUpdatePassword");
		}
	}
}
