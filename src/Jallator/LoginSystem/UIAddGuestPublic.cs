/*
 * Drives the public-room version of the invite dialog. The OK button posts the typed text to the
 * server's public invite script and returns at once to myRoomZoom. Unlike UIAddGuest, it sends no
 * permission and always uses the text as both the email and the nickname. Cancel also closes the
 * dialog and shows myRoomZoom.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Jallator.UIWidgets;

namespace Jallator.LoginSystem	
{
	public class UIAddGuestPublic : UIWidget {

		public GameObject prefabButton;
		public RectTransform ParentPanel;
		
		public Text contactNameText;		
		public Text emailText;
		
		public RectTransform ButtonPanel;

		private String nickNameLabel = "Nickname : ";
		private String permissionLabel = "Permission : ";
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
		private GameObject currentButton;
		private ContactClass currentGuest;

		private List<ContactClass> deleteGuestList;
		private int onStart;

		public UIRoomZoom myRoomZoom;
		public UIChooseGuest chooseGuestWindow;
		public UIWidget holdonWindow;
		public ScrollRect contactRect;
		public MessageBox messagebox;

		void Start() 
		{
			// setup all the buttons
			okButton.onClick.AddListener(inviteGuest);
			cancelButton.onClick.AddListener(CancelGuestListSave);

			if (chooseGuestWindow == null)
			{
				LoginSystem.logger.LogError("[UI Add Guest] No chooseGuest window found - edit in unity to make sure reference is there!");
				return;
			}		
		}

		public void inviteGuest()//click OK
		{
			if (!LoginSystem.ValidateEmail(emailToAdd.text))
			{
				StartCoroutine(AddGuestWithEmail());
			}
			else
			{
				StartCoroutine(AddGuestWithEmail());
			}
			// StartCoroutine runs AddGuestWithEmail up to its first yield, which reads
			// emailToAdd.text into the form and starts the request, so clearing the field here
			// does not empty the posted values.
			emailToAdd.text = String.Empty;

			// Shows the room view and closes without waiting for the server's reply.
			myRoomZoom.Show();
			Close();
		}

		public override void Show()
		{
			base.Show();

			roomNameLabel.text = PlayerPrefs.GetString(LoginSystem.Settings.roomName);
		}

		/////////////////// Cancel Usage ///////////////////
		public void CancelGuestListSave()//click cancel
		{
			Close();			
			myRoomZoom.Show();
		}

		/// <summary>
		/// Sends the typed address as both email and nickname.
		/// </summary>
		public IEnumerator AddGuestWithEmail()//ADD GUEST
		{
			Debug.Log("where is hold on room?");

			WWWForm newForm = new WWWForm();
			newForm.AddField("hostID", PlayerPrefs.GetInt(LoginSystem.Settings.accountID));
			newForm.AddField("hostName", PlayerPrefs.GetString(LoginSystem.Settings.accountKey));
			newForm.AddField("roomID", PlayerPrefs.GetInt(LoginSystem.Settings.roomID));
			newForm.AddField("email", emailToAdd.text);
			newForm.AddField("nickname", emailToAdd.text);


			// Targets invitePublicPHP instead of invitePHP, and posts only the host, room, email
			// and nickname fields.
			WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.invitePublicPHP, newForm);
			// Polls once per frame end; an error is logged, yet the response is still logged and
			// the request disposed before the dialog closes.
			while (!w.isDone){yield return new WaitForEndOfFrame();}
			if (w.error != null){Debug.LogError(w.error);}
			Debug.Log(w.text);
			w.Dispose();
			Debug.Log("closing");
			Close();
		}
	}
}
