/*
 * Drives a Unity dialog that invites one guest to the room whose ID is stored in PlayerPrefs. The
 * OK button reads the typed text and the dropdown caption, chooses whether to send the text as the
 * email or as the nickname, and starts a coroutine that posts a form to the server's invite
 * script. When the request ends, the dialog closes and chooseGuestWindow is shown. AddButton and
 * AddButtonInvite build contact rows under ParentPanel from a prefab, and clicking a row records
 * it as the current selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.UI;
using Jallator.UIWidgets;
using UnityEngine;
using System.Collections;


namespace Jallator.LoginSystem	
{
	public class UIAddGuest : UIWidget {

		public GameObject prefabButton;
		public RectTransform ParentPanel;
		
		public Text contactNameText;		
		public Text emailText;
		
		public RectTransform ButtonPanel;

		/// <summary>
		/// Prefixes written before the nickname and the permission on each contact row.
		/// </summary>
		private String nickNameLabel = String.Empty;
		private String permissionLabel = String.Empty;
		private string failString;
		[SerializeField]
		private Button okButton;
		[SerializeField]
		private Button cancelButton;
		[SerializeField]
		private Button addButton; // to add from contact list
		[SerializeField]
		private Text roomNameLabel;
		[SerializeField]
		private Button deleteButton;
		[SerializeField]
		private Dropdown guestClass;
		public InputField emailToAdd; // add manually from email (invite)
		/// <summary>
		/// Set by ButtonClicked to the row that was clicked last.
		/// </summary>
		private GameObject currentButton;
		private ContactClass currentGuest;

		private List<ContactClass> deleteGuestList;
		private int onStart;

		public UIChooseGuest chooseGuestWindow;
		public UIWidget holdonWindow;
		public ScrollRect contactRect;
		public MessageBox messagebox;
		void Start() 
		{
			// Any sender of "OnCancelGuest" through EventHandler closes this dialog.
			EventHandler.Register("OnCancelGuest", Close);
			okButton.onClick.AddListener(inviteGuest);
			cancelButton.onClick.AddListener(CancelGuestListSave);

			// Only logs, because the listeners above are already attached; a null window would
			// throw later, when Invite or CancelGuestListSave calls into it.
			if (chooseGuestWindow == null)
			{
				LoginSystem.logger.LogError("[UI Add Guest] No chooseGuest window found - edit in unity to make sure reference is there!");
				return;
			}		
		}

		public void AddButton(ContactClass contactToAdd) // add contact
		{
			GameObject goButton = Instantiate(prefabButton);
			// Assumes the prefab's first child holds the name, permission and email Text objects
			// as its children 0, 1 and 2, in that order; any other layout picks the wrong Text or
			// throws.
			Text tempText = goButton.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>();
			Text permissionText = goButton.transform.GetChild(0).transform.GetChild(1).GetComponent<Text>();
			Text emailText = goButton.transform.GetChild(0).transform.GetChild(2).GetComponent<Text>();
			Button tempButton = goButton.GetComponent<Button>();

			goButton.gameObject.tag = "Temporary Contact Button";
			goButton.transform.SetParent(ParentPanel, false);
			goButton.transform.localScale = new Vector3(1, 1, 1);

			// A nickname containing ".com", such as one copied from an email address, is not
			// written, so the name Text keeps the prefab's default.
			if (!contactToAdd.nickname.Contains(".com"))
			{
				tempText.text = nickNameLabel + contactToAdd.nickname;
			}

			emailText.text = contactToAdd.email;
			permissionText.text = permissionLabel + contactToAdd.Permission;

			// The lambda captures this row's own contact and GameObject, so each row reports
			// itself to ButtonClicked.
			tempButton.onClick.AddListener(() => { ButtonClicked(contactToAdd, goButton); });
			tempButton.tag = "Temporary Contact Button";		
		}

		public void AddButtonInvite(ContactClass contactToAdd) // add contact
		{
			GameObject goButton = Instantiate(prefabButton);
			Text tempText = goButton.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>();
			Text permissionText = goButton.transform.GetChild(0).transform.GetChild(1).GetComponent<Text>();
			Text emailText = goButton.transform.GetChild(0).transform.GetChild(2).GetComponent<Text>();
			Button tempButton = goButton.GetComponent<Button>();

			goButton.gameObject.tag = "Temporary Contact Button";
			goButton.transform.SetParent(ParentPanel, false);
			goButton.transform.localScale = new Vector3(1, 1, 1);

			tempText.text = nickNameLabel + contactToAdd.nickname;
			emailText.text = contactToAdd.email;
			permissionText.text = permissionLabel + contactToAdd.Permission;

			tempButton.onClick.AddListener(() => { ButtonClicked(contactToAdd, goButton); });
			// tempButton is a component on goButton, so this overwrites the tag set above, and
			// invited rows end up tagged "Invited Contact Button".
			tempButton.tag = "Invited Contact Button";
		}

		public void ButtonClicked(ContactClass contactIn, GameObject buttonClicked)
		{
			Debug.Log(contactIn.id);
			// Replaces any earlier selection, so only one contact is current at a time.
			currentButton = buttonClicked;
			currentGuest = contactIn;							
		}

		public void inviteGuest()//click OK
		{
			// Text that fails email validation is sent as the nickname with an empty email, and
			// valid text is sent as the email with an empty nickname. In both cases the dropdown's
			// visible caption is sent as the permission.
			if (!LoginSystem.ValidateEmail(emailToAdd.text))
			{
				StartCoroutine(Invite(PlayerPrefs.GetInt(LoginSystem.Settings.accountID),
				PlayerPrefs.GetString(LoginSystem.Settings.accountKey), PlayerPrefs.GetInt(LoginSystem.Settings.roomID),
				string.Empty, emailToAdd.text, guestClass.captionText.text));
			}
			else
			{
				StartCoroutine(Invite(PlayerPrefs.GetInt(LoginSystem.Settings.accountID),
				PlayerPrefs.GetString(LoginSystem.Settings.accountKey), PlayerPrefs.GetInt(LoginSystem.Settings.roomID),
				emailToAdd.text, string.Empty, guestClass.captionText.text));
			}
			ContactClass tempGuest = new ContactClass();
			tempGuest.email = emailToAdd.text;
			tempGuest.nickname = emailToAdd.text;
			tempGuest.Permission = guestClass.captionText.text;
		}
		/// <summary>
		/// Posts the invite form and waits for it by polling isDone at each frame end. An error is
		/// only logged. The response is then logged, the request disposed and the dialog swapped
		/// back to chooseGuestWindow, whatever the outcome.
		/// </summary>
		private IEnumerator Invite(int hostID, string hostName, int roomID, string email, string nickName, string permission)
		{
			WWWForm newForm = new WWWForm();
			newForm.AddField("hostID", hostID);
			newForm.AddField("hostName", hostName);
			newForm.AddField("roomID", roomID);
			newForm.AddField("email", email);
			newForm.AddField("nickname", nickName);
			newForm.AddField("accountID", PlayerPrefs.GetString(LoginSystem.Settings.accountKey));
			newForm.AddField("Permission", permission);
			WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.invitePHP, newForm);
			while (!w.isDone){yield return new WaitForEndOfFrame();}
			if (w.error != null){Debug.LogError(w.error);}
			Debug.Log(w.text);
			w.Dispose();
			Close();
			chooseGuestWindow.Show();
		}


		public override void Show()
		{
			base.Show();
			// Reloads the room name from PlayerPrefs on every show, so it reflects the room last
			// saved there.
			roomNameLabel.text = PlayerPrefs.GetString(LoginSystem.Settings.roomName);
		}

		//Login Guest//
		public void LoginCancelGuest()
		{
			LoginSystem.LoginSystemCancelGuest();
		}

		public void CancelGuestListSave()//click cancel
		{
			Close();
			// Assumes chooseGuestWindow has a CanvasGroup; setting alpha to 1 makes it fully
			// visible again.
			chooseGuestWindow.gameObject.GetComponent<CanvasGroup>().alpha = 1;
		}

	}
}
