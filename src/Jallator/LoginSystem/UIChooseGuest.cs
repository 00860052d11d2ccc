using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jallator.UIWidgets;
using Jallator.LoginSystem;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Jallator.LoginSystem
{
    /// <summary>
    /// Lists the current room's invited guests and groups, lets one be picked for edit or delete,
    /// and adds new invitees locally; the room comes from the roomID stored in PlayerPrefs.
    /// </summary>
    public class UIChooseGuest : Jallator.UIWidgets.UIWidget
    {
        /// Reference to prefab to instantiate in the panel when added
        public GameObject prefabButton;

        /// Reference to prefab to instantiate in the panel when adding roomspecific!
        public GameObject prefabGroupButton;

        /// Reference to the panel to display the list in
        public RectTransform ParentPanel;

        /// Reference to the ContactName text box
        public Text contactNameText;

        /// Reference to the Email text box
        public Text emailText;
        
        /// Reference to the ButtonPanel
        public RectTransform ButtonPanel;
        
        /// Reference to the Edit Guest Window
        public UIUpdateGuest guestWindow;
        
        /// Reference to the Group Edit Window
        public UIGroupEdit groupEditWindow;
       
        /// <summary>
        /// Set by onLoadFailed but never read in this class.
        /// </summary>
        private string failString;

        [Header("Join or Host Reference")]
        [SerializeField]
        private Button okButton;
        [SerializeField]
        private Button cancelButton;
        [SerializeField]
        private Button addButton;
        [SerializeField]
        private Text roomNameLabel;
        [SerializeField]
        private Button deleteButton;
        [SerializeField]
        private Dropdown guestClass;
        
        public InputField emailToAdd;
        private GameObject currentButton;
        private ContactClass currentGuest;

        /// <summary>
        /// Never read or changed in this class.
        /// </summary>
        private int onStart = 0;
        /// Reference to the room zoom window
        public UIRoomZoom roomZoomWindow;
        
        /// Reference to the hold on window
        public UIWidget holdonWindow;
        
        /// Reference to the contact scroll rect
        public ScrollRect contactRect;
        
        /// Reference to whether or not delete button is used for contact or group
        private bool contactNotGroup;

        public MessageBox messagebox;

        /// Reference to label text
        private string nickNameLabel = string.Empty;

        /// Reference to label text
        private string permissionLabel = string.Empty;

        // Use this for initialization
        private void Start()
        {
            EventHandler.Register("OnCancelGuest", LoginOKGuest);
            if (roomZoomWindow == null)
            {
                LoginSystem.logger.LogError("[UI Choose Guest] No roomZoom window found - edit in unity to make sure reference is there!");
                return;
            }
            
        }

        // Add all of the constituants to the roomlist
        public void GetGroups (List<GroupClass> roomGroupsInvited) {
            
           // Buttons are appended after any contact buttons already under ParentPanel, so groups
           // list below contacts.
           foreach (GroupClass group in roomGroupsInvited)
                {
                    AddGroupButton (group);
                } 
            // Height counts every child of the panel, contacts and groups alike, at 150 units
            // each; 4 contacts and 2 groups give 900.
            ParentPanel.sizeDelta = new Vector2 (0, ParentPanel.transform.childCount * 150);
        }

        // Add all of the constituants to the roomlist
        public void GetContacts (List<ContactClass> roomContactsInvited) {
            
           foreach (ContactClass contact in roomContactsInvited)
                {
                    AddButton (contact);
                }    
            ParentPanel.sizeDelta = new Vector2 (0, ParentPanel.transform.childCount * 150);
            // Closing the hold-on window here also happens when GetGroupsInvited ends; the contact
            // step runs only when the reply is not "false".
            holdonWindow.Close ();
        }

        public void AddButton (ContactClass contactToAdd) {
            GameObject goButton = Instantiate (prefabButton);
            // The prefab must have children named ContactName, Permission and Email somewhere in
            // its hierarchy, or the lookup yields nothing and the text assignment below throws.
            Text nameLabel = goButton.transform.FindDeepChild ("ContactName").gameObject.GetComponent<Text> ();
			Text permissionLabel = goButton.transform.FindDeepChild ("Permission").gameObject.GetComponent<Text> ();
            Text emailLabel = goButton.transform.FindDeepChild ("Email").gameObject.GetComponent<Text> ();
            Button myButton = goButton.GetComponent<Button> ();
            // The tag lets deleteLastList find and destroy this button on the next Show.
            goButton.gameObject.tag = "Temporary Contact Button";
            goButton.transform.SetParent (ParentPanel, false);
            goButton.transform.localScale = new Vector3 (1, 1, 1);

            // nickNameLabel and permissionLabel are empty prefixes unless set elsewhere, so the
            // labels show the bare values.
            nameLabel.text = nickNameLabel + contactToAdd.nickname;
			emailLabel.text = contactToAdd.email;
			permissionLabel.text = this.permissionLabel + contactToAdd.Permission;
            // The lambda captures this contact and button, so each row reports its own contact
            // when clicked.
            myButton.onClick.AddListener (() => {
                ButtonClicked (contactToAdd, goButton);
            });
            myButton.tag = "Temporary Contact Button";
        }
        
        public void AddGroupButton (GroupClass groupToAdd) {
            GameObject goButton = Instantiate(prefabGroupButton);
            Text nameLabel = goButton.transform.FindDeepChild ("GroupName").gameObject.GetComponent<Text> ();
            // The group prefab must carry a ButtonGroup component; the group is stored on it for
            // other scripts to read.
            var myGroup = goButton.GetComponent<ButtonGroup> ();
            nameLabel.text = groupToAdd.GroupName;
            myGroup.myGroup = groupToAdd;
            Button myButton = goButton.GetComponent<Button> ();
            // Group buttons get no tag; deleteLastList destroys them with the rest of the panel.
            myButton.onClick.AddListener (() => {
                    SetGroup (groupToAdd);
                });
            goButton.transform.SetParent (ParentPanel, false);
            goButton.transform.localScale = new Vector3(1, 1, 1);
        }

        /// <summary>
        /// Stores the chosen group in PlayerPrefs, where deleteGroup later reads the group ID, and
        /// switches edit and delete to group mode.
        /// </summary>
        public void SetGroup (GroupClass theGroup) {
            Debug.Log (theGroup.GroupID);
            PlayerPrefs.SetString (LoginSystem.Settings.currentGroupName, theGroup.GroupName);
            PlayerPrefs.SetInt(LoginSystem.Settings.currentGroupID, theGroup.GroupID);
            contactNotGroup = false;
        }

        /// <summary>
        /// Same as AddButton, but finds the labels by child position: first child's children 0, 1
        /// and 2 must be name, permission and email in that order.
        /// </summary>
        public void AddButtonInvite (ContactClass contactToAdd) {
            GameObject goButton = Instantiate (prefabButton);
            Text nameLabel = goButton.transform.GetChild (0).transform.GetChild (0).GetComponent<Text> ();
			Text permissionLabel = goButton.transform.GetChild (0).transform.GetChild (1).GetComponent<Text> ();
            Text emailLabel = goButton.transform.GetChild (0).transform.GetChild (2).GetComponent<Text> ();
            Button myButton = goButton.GetComponent<Button> ();
            // The GameObject tag is overwritten below on the same object, so invited buttons end
            // up tagged "Invited Contact Button".
            goButton.gameObject.tag = "Temporary Contact Button";
            goButton.transform.SetParent (ParentPanel, false);
            goButton.transform.localScale = new Vector3 (1, 1, 1);

            nameLabel.text = nickNameLabel + contactToAdd.nickname;
			emailLabel.text = contactToAdd.email;
			permissionLabel.text = this.permissionLabel + contactToAdd.Permission;
            myButton.onClick.AddListener (() => {
                ButtonClicked (contactToAdd, goButton);
            });
            myButton.tag = "Invited Contact Button";
        }

        /// <summary>
        /// Remembers the chosen contact and row, and switches edit and delete to contact mode.
        /// </summary>
        public void ButtonClicked (ContactClass contactIn, GameObject buttonClicked) {
            Debug.Log(contactIn.id);
            Debug.Log(contactIn.ID);
            currentButton = buttonClicked;
            currentGuest = contactIn;
            contactNotGroup = true;
        }

        /// <summary>
        /// Adds a local invite row only; nothing is sent to the server here. The typed email
        /// doubles as the nickname.
        /// </summary>
        public void inviteGuest () {
            ContactClass myContact = new ContactClass();
            myContact.email = emailToAdd.text;
            myContact.nickname = emailToAdd.text;
            // The dropdown caption must contain " -"; the text before it becomes the permission,
            // e.g. "Editor - can edit" gives "Editor". Without " -" IndexOf returns -1 and
            // Substring throws.
            myContact.Permission = guestClass.captionText.text.Substring(0, guestClass.captionText.text.IndexOf(" -"));
            // ID 0 marks a guest not yet stored on the server.
            myContact.ID = 0;
            AddButtonInvite(myContact);
            ParentPanel.sizeDelta = new Vector2 (0, ParentPanel.transform.childCount * 150);
            emailToAdd.text = string.Empty;
        }

        void onLoadFailed (string reason) {
            failString = reason;
        }

        /// <summary>
        /// Destroy runs at frame end, so DetachChildren also empties ParentPanel at once; without
        /// it the childCount used for sizing would still count the old rows.
        /// </summary>
        public void deleteLastList () {
            GameObject[] gos = GameObject.FindGameObjectsWithTag ("Temporary Contact Button");
                if (gos.Length > 0) {
                    foreach (GameObject file in gos) {
                        Destroy (file);
                    }
                }
            GameObject[] go = GameObject.FindGameObjectsWithTag ("Invited Contact Button");
                if (go.Length > 0)
                {
                    foreach (GameObject file in go)
                    {
                        Destroy(file);
                    }
                }
            foreach (Transform row in ParentPanel) {
                Destroy (row.gameObject);
            }
            ParentPanel.DetachChildren ();
        }

        /// <summary>
        /// Contact mode needs a selected guest, else nothing happens; group mode opens the group
        /// editor with no selection check.
        /// </summary>
        public void EditGuestOrRoom () {
			if (contactNotGroup) {
            if (currentGuest != null) {
				Debug.Log (currentGuest.nickname);
                guestWindow.Show(currentGuest);
                Close ();
            }
			} else {
				groupEditWindow.Show();
				Close ();
			}
        }

        /// <summary>
        /// Group mode deletes whatever group ID is stored in PlayerPrefs, even when no group was
        /// clicked on this screen.
        /// </summary>
        public void deleteGuestOrRoom () {
			if (contactNotGroup) {
				if (currentGuest != null) {
               		deleteGuestClick ();
				}
			} else {
				deleteGroupClick ();
			}
        }
        
        public void deleteGuestClick () {
            StartCoroutine(deleteContact(currentGuest));
        }

        /// <summary>
        /// Hides this screen during the request, then Show reloads the whole list from the server
        /// so the deleted row disappears.
        /// </summary>
        public IEnumerator deleteContact(ContactClass contactToDelete) {
            holdonWindow.Show();
            GetComponent<CanvasGroup>().alpha = 0;
            WWWForm newForm = new WWWForm();
            // Sends the contact's ID; a locally invited contact has ID 0.
            newForm.AddField("RoomsUsersID", contactToDelete.ID);
            // Load the request stopping this coroutine until the download is complete (!important so you can run this after)
            WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.deleteGuestsPHP, newForm);

            //// Wait until the download is done (coroutine)
            while (!w.isDone)
                yield return new WaitForEndOfFrame();
			// The server reply and any error are not checked; the list is reloaded either way.
			holdonWindow.Close();
            Show();

            // Release the memory for the WWW object
            w.Dispose();
        }

            public void deleteGroupClick () {
            StartCoroutine(deleteGroup());
        }

        /// <summary>
        /// Deletes the room-group link for the room and group held in PlayerPrefs, then reloads
        /// through Show.
        /// </summary>
        public IEnumerator deleteGroup() {
            holdonWindow.Show();
            GetComponent<CanvasGroup>().alpha = 0;
            WWWForm newForm = new WWWForm();
            newForm.AddField("RoomID", PlayerPrefs.GetInt (LoginSystem.Settings.roomID));
            newForm.AddField("GroupID", PlayerPrefs.GetInt (LoginSystem.Settings.currentGroupID));
            // Load the request stopping this coroutine until the download is complete (!important so you can run this after)
            WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.deleteGroupRoomPHP, newForm);

            //// Wait until the download is done (coroutine)
            while (!w.isDone)
                yield return new WaitForEndOfFrame();
            
                        Debug.Log("SD:FLKSDJF:LDSKJF" + w.text);
            
            //// Done
            holdonWindow.Close();
            Show ();
            
            //// Release the memory for the WWW object
            w.Dispose();
        }
 
        // Job web service to receive the roomsInvited
        public IEnumerator GetContactsInvited() {
            // Loads invited contacts, then chains GetGroupsInvited, which closes the hold-on
            // window and shows the screen again at the end.
            holdonWindow.Show();
            GetComponent<CanvasGroup>().alpha = 0;
            WWWForm newForm = new WWWForm ();

            int account = PlayerPrefs.GetInt (LoginSystem.Settings.accountID);
            int room = PlayerPrefs.GetInt (LoginSystem.Settings.roomID);
            newForm.AddField("accountID", account);
			newForm.AddField("roomID", room);
			// The room ID is sent under both "roomID" and "RoomID".
			newForm.AddField("RoomID", room);

			WWW w = new WWW (LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.roomInviteContactsPHP, newForm);
            // Load the request stopping this coroutine until the download is complete (!important so you can run this after)
            while (!w.isDone) {
                yield return new WaitForEndOfFrame ();
            }
            
            // An error is only logged, and nothing is listed.
            if (w.error != null)
			{
				Debug.LogError (w.error);

			}

			Debug.Log (w.text);
            // The server answers the literal "false" when there is nothing to list; any other text
            // must be a JSON array of contacts or deserialization throws.
            if (w.error == null && w.text != "false") {
            List<ContactClass> roomInvitesGot = JsonConvert.DeserializeObject<List<ContactClass>>(w.text);
            GetContacts(roomInvitesGot);
            }
            GetComponent<CanvasGroup>().alpha = 1;

            // Release the memory for the WWW object
            w.Dispose ();
            // Started last so group buttons are added after the contact buttons.
            StartCoroutine(GetGroupsInvited());
        }
        
        // Job web service to receive the roomsInvited
        public IEnumerator GetGroupsInvited() {
            GetComponent<CanvasGroup>().alpha = 0;
            WWWForm newForm = new WWWForm ();
            int room = PlayerPrefs.GetInt (LoginSystem.Settings.roomID);
			newForm.AddField("RoomID", room);

			WWW w = new WWW (LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.getRoomsGroupsPHP, newForm);
            // Load the request stopping this co-routine until the download is complete (!important so you can run this after)
            while (!w.isDone) {
                yield return new WaitForEndOfFrame ();
            }
            
            if (w.error != null)
			{
				Debug.LogError (w.error);
			}

            // Like the contact list, "false" or an error means no groups; anything else must be a
            // JSON array.
            if (w.error == null && w.text != "false") {
                List<GroupClass> roomGroupsInvited = JsonConvert.DeserializeObject<List<GroupClass>>(w.text);
                GetGroups(roomGroupsInvited);
            }
            holdonWindow.Close();
            GetComponent<CanvasGroup>().alpha = 1;

            // Release the memory for the WWW object
            w.Dispose ();
        }
        
        // Job web service to receive the roomsInvited
        public IEnumerator IsRoomPublic() {
            // The reply is not read, so this only shows, logs and hides; it also shows the hold-on
            // window, which is closed by the contact or group load.
            GetComponent<CanvasGroup>().alpha = 0;
            holdonWindow.Show();
            WWWForm newForm = new WWWForm ();

            int account = PlayerPrefs.GetInt (LoginSystem.Settings.accountID);
            int room = PlayerPrefs.GetInt (LoginSystem.Settings.roomID);
            newForm.AddField("userID", account);
			newForm.AddField("roomID", room);

            Debug.Log("Made it into Routine!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            WWW w = new WWW (LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.checkIfRoomPublic, newForm);

            // Load the request stopping this co-routine until the download is complete (!important so you can run this after)
            while (!w.isDone) {
                yield return new WaitForEndOfFrame ();
            }
            
            if (w.error != null)
			{
				Debug.LogError (w.error);

			}

            GetComponent<CanvasGroup>().alpha = 1;

            // Release the memory for the WWW object
            w.Dispose ();
        }

        /// <summary>
        /// Hides the base Show; it clears the old rows, resets the selection to contact mode and
        /// reloads the room's data. The PlayerPrefs key tells the group editor which screen to
        /// return to.
        /// </summary>
        public override void Show () {
			deleteLastList ();
            base.Show();
            PlayerPrefs.SetString (LoginSystem.Settings.returnWindowEditGroup, "roomspecific");
            currentGuest = null;
            contactNotGroup = true;
            roomNameLabel.text = PlayerPrefs.GetString (LoginSystem.Settings.roomName);
            // Both coroutines run at once and each toggles this screen's alpha, so the final
            // visibility depends on which finishes last.
            StartCoroutine(IsRoomPublic ());
            StartCoroutine(GetContactsInvited());
			
        }

        public void LoginOKGuest()
        {
            Close();
            roomZoomWindow.Show();
        }

        public void LoginCancelGuest()
        {
            LoginSystem.LoginSystemCancelGuest();
        }

        /// <summary>
        /// Makes the room zoom window visible again by restoring its alpha rather than calling its
        /// Show.
        /// </summary>
        public void CancelGuestListSave () {
            Close ();
            roomZoomWindow.gameObject.GetComponent<CanvasGroup> ().alpha = 1;
        }
    }
}
