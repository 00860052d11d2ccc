/*
 * Edits one group: its name, its contact list and the selected contact. Show clears the contact
 * selection, fills the name field from PlayerPrefs and starts GetContacts, which builds one button
 * per contact and starts a GetNickName lookup per button to label it or remove it. Clicking a
 * contact stores it through SetContact so that DeleteGroupContact and updateMember can act on it.
 * The OK button runs UpdateGroup, which deletes the group when the stored name is empty. Otherwise
 * it waits for a pending rename to finish and then returns to the window named by
 * returnWindowEditGroup.
 */
using UnityEngine;
using UnityEngine.UI;
using Jallator.UIWidgets;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace Jallator.LoginSystem
{
    public class UIGroupEdit : UIWidget
    {
        public InputField groupNameInput;
        public Button OKButton;
        public UIGroups groupWindow;
        public GameObject prefabButton;
        public RectTransform mainPanel;
        public UIUpdateGroupMember updateWindow;
        public UIChooseGuest roomSpecificWindow;


        /// <summary>
        /// UpdateGroupName sets this and its request clears it; CloseOut waits on it so the window
        /// does not close while a rename is still being sent.
        /// </summary>
        private bool updating;

        public void Start()
        {
            // The listener is added once in Start, so each OK click runs UpdateGroup.
            OKButton.onClick.AddListener(UpdateGroup);
        }

        /// <summary>
        /// Reloads the group's contact list.
        /// </summary>
        public override void Show()
        {
            base.Show();
            // Passing null zeroes the stored contact keys, so DeleteGroupContact and updateMember
            // do nothing until a contact in the new list is clicked.
            SetContact(null, null); 
            mainPanel.DetachChildren();
            if (PlayerPrefs.GetString(LoginSystem.Settings.currentGroupName) == null)
            {
                groupNameInput.text = string.Empty;
            }
            else
            {
                
                groupNameInput.text = PlayerPrefs.GetString(LoginSystem.Settings.currentGroupName);
                StartCoroutine(GetContacts());

            }
        }
        public void UpdateGroup()
        {
            string name = PlayerPrefs.GetString(LoginSystem.Settings.currentGroupName);
            // A group whose stored name is empty is deleted on the server when OK is pressed,
            // instead of being kept.
            if (name == null || name == string.Empty)
            {
                DeleteGroup();
            }
            else
            {
                StartCoroutine(CloseOut());
            }
        }

       

        public IEnumerator GetContacts()
        {
            WWWForm newForm = new WWWForm();
            newForm.AddField("GroupID", PlayerPrefs.GetInt(LoginSystem.Settings.currentGroupID));
            WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.getGroupContactsPHP, newForm);
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (w.error != null)
            {
                UnityEngine.Debug.LogError(w.error);
            }
            // A reply of false means the group has no contacts.
            if (w.error == null && w.text != "false")
            {
                int index = 0;
                List<GroupContactClass> allContacts = JsonConvert.DeserializeObject<List<GroupContactClass>>(w.text);
                List<GameObject> _goButtons = new List<GameObject>();
                mainPanel.DetachChildren();
                foreach (GroupContactClass contact in allContacts)
                {
                   
                    GameObject goButton = Instantiate(prefabButton);
                    // The nickname lookups run as separate coroutines and finish on later frames,
                    // so each label is filled, or its button destroyed, after this loop has ended.
                    StartCoroutine(GetNickName(goButton, contact.MemberID));
                    goButton.transform.FindDeepChild("Permission").gameObject.GetComponent<Text>().text = contact.Permission;
                    goButton.GetComponent<ButtonGroupContact>().myContact = contact;
                    // The handler reads the label when clicked, so it passes whatever nickname
                    // GetNickName has written by then.
                    goButton.GetComponent<Button>().onClick.AddListener(() => { SetContact(contact, goButton.transform.FindDeepChild("ContactName").gameObject.GetComponent<Text>().text); });
                    goButton.transform.SetSiblingIndex(index);
                    goButton.transform.SetParent(mainPanel, false);
                    index++;
                    UnityEngine.Debug.Log(contact.MemberID);
                    UnityEngine.Debug.Log(contact.Permission);
                    _goButtons.Add(goButton);
                }

                // Height is 120 units per row, for example three contacts give 360; the count is
                // taken before any nickname lookup has finished.
                mainPanel.sizeDelta = new UnityEngine.Vector2(0, mainPanel.transform.childCount * 120);
                foreach (GameObject g in _goButtons)
                {

                    UnityEngine.Debug.Log ( "TRANSFORM" + g.GetComponent<RectTransform>().localScale.ToString());
                    // Runs after every button is parented: scale is forced to 1 and z to 0, with x
                    // and y taken from the world position.
                    g.transform.localPosition = new UnityEngine.Vector3(g.transform.position.x, g.transform.position.y, 0);
                    g.transform.localScale = new UnityEngine.Vector3(1, 1, 1);
                    g.GetComponent<RectTransform>().localScale = new UnityEngine.Vector3(1, 1, 1);
                    g.GetComponent<RectTransform>().localPosition = new UnityEngine.Vector3(g.GetComponent<RectTransform>().position.x, g.GetComponent<RectTransform>().position.y, 0);
                }
                
            }

            UnityEngine.Debug.Log(w.text);

            w.Dispose();
        }


        public IEnumerator GetNickName(GameObject buttonIn, int accountID)
        {
            // Without settings the login-failure event fires, and the button keeps the prefab's
            // label text.
            if (LoginSystem.Settings == null)
            {
                EventHandler.Execute("OnFailedToLogin");
                yield break;
            }

            WWWForm newForm = new WWWForm();
            newForm.AddField("accountID", accountID);

            WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.getNickNamePHP, newForm);
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (w.error != null)
            {
                UnityEngine.Debug.LogError(w.error);
            }
            // An empty reply removes the contact's button, so contacts with no nickname on the
            // server are not listed.
            if (w.text != null && w.text != string.Empty)
            {
                buttonIn.transform.FindDeepChild("ContactName").gameObject.GetComponent<Text>().text = w.text;

            }
            else
            {
                Destroy(buttonIn);
              
            }

        }


        /// <summary>
        /// The contact's GroupContactID is stored under the groupContactGroupID key, which
        /// DeleteGroupContact and updateMember read. The null branch zeroes that key and
        /// groupContactID, and leaves the stored nickname unchanged.
        /// </summary>
        public void SetContact(GroupContactClass myGroupContact, string nickName)
        {
            if (myGroupContact != null)
            {
                PlayerPrefs.SetInt(LoginSystem.Settings.groupContactGroupID, myGroupContact.GroupContactID);
                UnityEngine.Debug.Log("Set to " + myGroupContact.GroupContactID);
                PlayerPrefs.SetString(LoginSystem.Settings.groupContactPermission, myGroupContact.Permission);
                PlayerPrefs.SetInt(LoginSystem.Settings.groupContactMemerID, myGroupContact.MemberID);
                UnityEngine.Debug.Log(nickName);
                PlayerPrefs.SetString(LoginSystem.Settings.groupContactMemberNickName, nickName);
            }
            else
            {
                PlayerPrefs.SetInt(LoginSystem.Settings.groupContactID, 0);
                PlayerPrefs.SetInt(LoginSystem.Settings.groupContactGroupID, 0);
                PlayerPrefs.SetString(LoginSystem.Settings.groupContactPermission, string.Empty);
                PlayerPrefs.SetInt(LoginSystem.Settings.groupContactMemerID, 0);
            }

        }
        public void DeleteGroup()
        {
            StartCoroutine(DeleteGroupInternal());
        }

        public IEnumerator DeleteGroupInternal()
        {
            WWWForm newForm = new WWWForm();
            newForm.AddField("GroupID", PlayerPrefs.GetInt(LoginSystem.Settings.currentGroupID));
            UnityEngine.Debug.Log("Deleting " + PlayerPrefs.GetInt(LoginSystem.Settings.currentGroupID));
            WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.deleteGroupPHP, newForm);
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (w.error != null)
            {
                UnityEngine.Debug.LogError(w.error);
            }

            if (w.text == "true")
            {
                Close();
                groupWindow.Show();
                UnityEngine.Debug.Log("Deleted");
            }

            w.Dispose();
        }


        public void DeleteGroupContact()
        {
            // 0 means no contact is selected, since SetContact with null writes 0.
            if (PlayerPrefs.GetInt( LoginSystem.Settings.groupContactGroupID) != 0)
            {
                StartCoroutine(DeleteGroupContactInternal());
            }
           
           
        }
        public IEnumerator DeleteGroupContactInternal()
        {
            WWWForm newForm = new WWWForm();
            newForm.AddField("ContactGroupID", PlayerPrefs.GetInt(LoginSystem.Settings.groupContactGroupID));
            UnityEngine.Debug.Log("Deleting " + PlayerPrefs.GetInt(LoginSystem.Settings.groupContactGroupID));
            WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.deleteGroupContactPHP, newForm);
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (w.error != null)
            {
                UnityEngine.Debug.LogError(w.error);
            }

            // Close then Show reloads the contact list and clears the selection.
            if (w.text == "true")
            {
                Close();
                Show();
                UnityEngine.Debug.Log("Deleted");
            }

            w.Dispose();
        }


        public IEnumerator CloseOut()
        {
            // Polls at each frame end until the rename coroutine clears updating, then switches
            // windows.
            while (updating)
            {
                UnityEngine.Debug.Log("Waiting");
                yield return new WaitForEndOfFrame();
            }

            if (groupWindow.isActiveAndEnabled)
            {
                groupWindow.Close();
            }
          
            // The value roomspecific returns to the guest chooser. Any other value, such as groups
            // written by UIGroups.Show, returns to the group list, which reloads when shown.
            if (PlayerPrefs.GetString( LoginSystem.Settings.returnWindowEditGroup) == "roomspecific")
            {
                roomSpecificWindow.Show();
            }
            else
            {
                groupWindow.Show();
            }
            // This window closes only after the next window has been shown.
            Close();
        }


        public void UpdateGroupName()
        {
            // An empty name is ignored: nothing is stored or sent, and updating keeps its value.
            if (groupNameInput.text == null || groupNameInput.text == string.Empty)
            {
                
            }else
            {
                // The name is stored before the request, so UpdateGroup treats the group as named
                // even if the server call fails.
                PlayerPrefs.SetString(LoginSystem.Settings.currentGroupName, groupNameInput.text);
                updating = true;
                StartCoroutine(UpdateGroupNameInternal());
                
            }
        }

        public IEnumerator UpdateGroupNameInternal()
        {
            WWWForm newForm = new WWWForm();
            newForm.AddField("GroupID", PlayerPrefs.GetInt(LoginSystem.Settings.currentGroupID));
            newForm.AddField("GroupName", groupNameInput.text);
            UnityEngine.Debug.Log("Updating " + PlayerPrefs.GetInt(LoginSystem.Settings.currentGroupID));
            WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.updateGroupName, newForm);
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (w.error != null)
            {
                UnityEngine.Debug.LogError(w.error);
            }

            if (w.text == "true")
            {
            }

            w.Dispose();
            // Cleared whatever the result, so CloseOut continues even after a failed request.
            updating = false;
        }

        public void updateMember()
        {
            // Opens the member editor only when a contact has been clicked since the last Show.
            if (PlayerPrefs.GetInt(LoginSystem.Settings.groupContactGroupID) != 0)
            {
                updateWindow.Show();
            }
           
        }
    }
}
