/*
 * Edits the permission of one guest and sends it to the server. Show(ContactClass) stores the
 * guest as current and fills the name field, the permission dropdown and the room label. Clicking
 * a row made by AddButton or AddButtonInvite also replaces the current guest. The OK button starts
 * a coroutine that posts the current guest's ID with the chosen permission, then closes this
 * window and shows the guest chooser when the reply has no error. Cancel or the OnCancelGuest
 * event closes the window; Cancel also sets the chooser's CanvasGroup alpha back to 1.
 */
using Jallator.UIWidgets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Jallator.LoginSystem
{
    /// <summary>
    /// A UI widget/window which updates the permission of a guest
    /// </summary>
    public class UIUpdateGuest : UIWidget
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

        public UIChooseGuest chooseGuestWindow;
        public UIWidget holdonWindow;
        public ScrollRect contactRect;
        public MessageBox messagebox;

        private void Start()
        {
            // Closing on the OnCancelGuest event means a cancel raised elsewhere also dismisses
            // this window.
            EventHandler.Register("OnCancelGuest", Close);

            // Listeners are added once here rather than in Show, so they stay attached while the
            // window is closed and reopened.
            okButton.onClick.AddListener(updateGuest);
            cancelButton.onClick.AddListener(CancelGuestListSave);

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
            roleText.text = permissionLabel + contactToAdd.Permission;
            // The lambda captures this call's contact and row, so each row reports its own contact
            // when clicked.
            tempButton.onClick.AddListener(() => ButtonClicked(contactToAdd, goButton));

            tempButton.tag = "Temporary Contact Button";
        }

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
        /// Overwrites the guest set by Show, so the next OK updates the clicked contact instead.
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
        /// <summary>
        /// Reads currentGuest.ID, so Show(ContactClass) or a row click must have set currentGuest
        /// before OK is pressed.
        /// </summary>
        System.Collections.IEnumerator UpdateInternal()
        {
            // create a new form
            
            WWWForm newForm = new WWWForm();
            // add the fields to the form
            newForm.AddField("guestID", currentGuest.ID);
            // Sends the dropdown's visible label text, not its index.
            newForm.AddField("permission", guestClass.captionText.text);
            // create the object to send it

            WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.updateGuestPHP, newForm);
            
            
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

        /// <summary>
        /// Opening the window through this overload sets the guest and fills the fields before the
        /// user can press OK.
        /// </summary>
        public void Show(ContactClass theClass)
        {
            base.Show();
            currentGuest = theClass;
            Debug.Log(theClass.nickname);
            emailToAdd.text = theClass.nickname;
            // This is an exact, case-sensitive match, so "Attendee" selects index 0, while
            // "attendee" or any other value selects index 1.
            if (theClass.Permission == "Attendee")
            {
                guestClass.value = 0;
            }
            else
            {
                guestClass.value = 1;
            }
            // The label shows the stored room name as it is, without a prefix.
            roomNameLabel.text = PlayerPrefs.GetString(LoginSystem.Settings.roomName);
        }

        /// <summary>
        /// Button event wrapper that cancels the guest setup.
        /// </summary>
        public void LoginCancelGuest()
        {
            // Forwards the cancel to LoginSystem; this window itself is closed through the
            // OnCancelGuest handler registered in Start.
            LoginSystem.LoginSystemCancelGuest();
        }

        public void CancelGuestListSave()
        {
            Close();
            // Cancel does not call Show on the guest chooser; it only restores that window's
            // CanvasGroup alpha to 1.
            this.chooseGuestWindow.gameObject.GetComponent<CanvasGroup>().alpha = 1;
        }

        
    }
}
