/*
 * Edits the permission of one group member and sends it to the server. Show fills the name field,
 * the permission dropdown and the group label from values stored in PlayerPrefs, so those keys
 * must be written before the window opens. The OK button starts a coroutine that posts the chosen
 * permission together with an ID read from PlayerPrefs. When the reply has no error, the coroutine
 * closes this window and shows the group edit window. Cancel closes this window and sets the group
 * edit window's CanvasGroup alpha back to 1. AddButton and AddButtonInvite build contact rows from
 * a prefab, and clicking a row stores that row and its contact as the current selection.
 */
using Jallator.UIWidgets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Jallator.LoginSystem
{
    /// <summary>
    /// A UI widget/window which updates the permission of a group member
    /// </summary>
    public class UIUpdateGroupMember : UIWidget
    {
        /// <summary>
        /// The prefab's first child must hold three Text children in the order name, role, email,
        /// because the row builders read them by index 0, 1 and 2.
        /// </summary>
        public GameObject prefabButton; //button that gets copied for display
        public RectTransform ParentPanel;
        public Text contactNameText;
        public Text emailText;
        public RectTransform ButtonPanel;
        string failString;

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
        private string nickNameLabel = string.Empty;
        private string permissionLabel = string.Empty;
        GameObject currentButton;
        ContactClass currentGuest;

        List<ContactClass> deleteGuestList;
        int onStart;

        public UIGroupEdit chooseGuestWindow;
        public UIWidget holdonWindow;
        public ScrollRect contactRect;
        public MessageBox messagebox;

        private void Start()
        {

            // Listeners are added once here rather than in Show, so they stay attached while the
            // window is closed and reopened.
            okButton.onClick.AddListener(updateGuest);
            cancelButton.onClick.AddListener(CancelGuestListSave);

            // Both buttons are already wired when this check runs, so a missing reference is only
            // logged and nothing is held back.
            if (chooseGuestWindow == null)
            {
                LoginSystem.logger.LogError("[UI Add Guest] No chooseGuest window found - edit in unity to make sure reference is there!");
                return;
            }
        }

        public void AddButton(ContactClass contactToAdd)
        {
            GameObject goButton = Instantiate(prefabButton);
            Text buttonText = goButton.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>();
            Text roleText = goButton.transform.GetChild(0).transform.GetChild(1).GetComponent<Text>();
            Text emailButtonText = goButton.transform.GetChild(0).transform.GetChild(2).GetComponent<Text>();
            Button tempButton = goButton.GetComponent<Button>();
            goButton.gameObject.tag = "Temporary Contact Button";
            // Passing false keeps the prefab's local layout relative to ParentPanel instead of its
            // world position, and the scale is then forced back to 1.
            goButton.transform.SetParent(ParentPanel, false);
            goButton.transform.localScale = new Vector3(1f, 1f, 1f);
            // A nickname containing ".com" is not written, so the name Text keeps whatever the
            // prefab holds and the row shows only the email and role.
            if (!contactToAdd.nickname.Contains(".com"))
            {
                buttonText.text = nickNameLabel + contactToAdd.nickname;
            }
            emailButtonText.text = contactToAdd.email;
            // Both label prefixes start empty and nothing in this class changes them, so the texts
            // show the raw nickname and permission.
            roleText.text = permissionLabel + contactToAdd.Permission;
            // The lambda captures this call's contact and row, so each row reports its own contact
            // when clicked.
            tempButton.onClick.AddListener(() => ButtonClicked(contactToAdd, goButton));

            tempButton.tag = "Temporary Contact Button";
        }

        /// <summary>
        /// Same row layout as AddButton, except that the nickname is always written, even when it
        /// contains ".com".
        /// </summary>
        public void AddButtonInvite(ContactClass contactToAdd)
        {
            GameObject goButton = Instantiate(prefabButton);
            Text buttonText = goButton.transform.GetChild(0).transform.GetChild(0).GetComponent<Text>();
            Text roleText = goButton.transform.GetChild(0).transform.GetChild(1).GetComponent<Text>();
            Text emailButtonText = goButton.transform.GetChild(0).transform.GetChild(2).GetComponent<Text>();
            Button tempButton = goButton.GetComponent<Button>();
            goButton.gameObject.tag = "Temporary Contact Button";
            goButton.transform.SetParent(ParentPanel, false);
            goButton.transform.localScale = new Vector3(1f, 1f, 1f);
            buttonText.text = nickNameLabel + contactToAdd.nickname;
            emailButtonText.text = contactToAdd.email;
            roleText.text = permissionLabel + contactToAdd.Permission;
            tempButton.onClick.AddListener(() => ButtonClicked(contactToAdd, goButton));
            // The Button sits on goButton itself, so this replaces the tag set above, and rows
            // built here end up tagged as invited.
            tempButton.tag = "Invited Contact Button";

        }

        /// <summary>
        /// Only records the selection; nothing is sent until OK runs the update.
        /// </summary>
        public void ButtonClicked(ContactClass contactIn, GameObject buttonClicked)
        {
            Debug.Log(contactIn.id);
            Debug.Log(contactIn.ID);
            currentButton = buttonClicked;
            currentGuest = contactIn;
        }

        public void updateGuest()
        {
            StartCoroutine(UpdateInternal());
        }
        System.Collections.IEnumerator UpdateInternal()
        {
            // create a new form

            WWWForm newForm = new WWWForm();
            // add the fields to the form
            newForm.AddField("guestID", PlayerPrefs.GetInt(LoginSystem.Settings.groupContactGroupID));
            // Sends the dropdown's visible label text, not its index.
            newForm.AddField("permission", guestClass.captionText.text);

            Debug.Log(PlayerPrefs.GetInt(LoginSystem.Settings.groupContactGroupID));
            Debug.Log(PlayerPrefs.GetString(LoginSystem.Settings.groupContactPermission));
            // create the object to send it

            WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.updateGroupMemberPHP, newForm);


            // wait for a reply from the server
            while (!w.isDone)
            {
                // Checks the request once per frame until it has finished.
                yield return new WaitForEndOfFrame();
            }
            // On an error the window stays open, so the change is not shown as made.
            if (w.error != null)
            {
                Debug.LogError(w.error); //  errors have an error property
                w.Dispose();
                yield break;
            }

            Debug.Log(w.text.ToString());


            // destory the web object
            w.Dispose();

            // Reached only when the reply came back without an error.
            Close();
            chooseGuestWindow.Show();
        }

        public override void Show()
        {
            base.Show();
            emailToAdd.text = PlayerPrefs.GetString(LoginSystem.Settings.groupContactMemberNickName);
            // Any value other than exactly "Attendee" selects index 1, including a missing key,
            // for which PlayerPrefs returns an empty string.
            if (PlayerPrefs.GetString(LoginSystem.Settings.groupContactPermission) == "Attendee")
            {
                guestClass.value = 0;
            }
            else
            {
                guestClass.value = 1;
            }
            roomNameLabel.text = "Group:  " + PlayerPrefs.GetString(LoginSystem.Settings.currentGroupName);
        }


        public void CancelGuestListSave()
        {
            Close();
            // Cancel does not call Show on the group edit window; it only restores that window's
            // CanvasGroup alpha to 1.
            this.chooseGuestWindow.gameObject.GetComponent<CanvasGroup>().alpha = 1;
        }


    }
}
