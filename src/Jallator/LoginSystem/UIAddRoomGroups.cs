/*
 * Lists the account's groups and links a chosen one to the current room. Show clears the list
 * panel and starts GetGroups, which posts the owner account ID, parses the JSON group list and
 * builds one button per group. Clicking a button stores that group's name and ID in PlayerPrefs
 * through SetGroup. InsertGroup then posts the stored room ID and group ID, and DeleteGroup
 * deletes the stored group and reloads the list on success.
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
    public class UIAddRoomGroups : UIWidget
    {

        public RectTransform mainPanel;
        public Button cancelButton;
        public Button addGroup;
        public Button deleteGroup;
        public Button openGroup;
        public UIGroupEdit groupEditWindow;
        public GameObject prefabButton;
 
        /// <summary>
        /// Reloads the group list.
        /// </summary>
        public override void Show()
        {
            base.Show();
            // Destroy takes effect at the end of the frame, so DetachChildren unparents the old
            // rows at once and the child count used for sizing covers only the new buttons.
            foreach (Transform row in mainPanel)
            {
                Destroy(row.gameObject);
            }
            mainPanel.DetachChildren();
            StartCoroutine(GetGroups());
        }

        public IEnumerator GetGroups()
        {
            WWWForm newForm = new WWWForm();
            newForm.AddField("OwnerID", PlayerPrefs.GetInt(LoginSystem.Settings.accountID));
            WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.getGroupsPHP, newForm);
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (w.error != null)
            {
                UnityEngine.Debug.LogError(w.error);
            }
            // A reply of false means no groups; any other text from a successful request is parsed
            // as a JSON list of groups.
            if (w.error == null && w.text != "false")
            {
                List<GroupClass> ret_list = JsonConvert.DeserializeObject<List<GroupClass>>(w.text);
                int index = 0;
                foreach (GroupClass group in ret_list)
                {

                    GameObject roomButton = Instantiate(prefabButton);  
                    roomButton.transform.FindDeepChild("GroupName").gameObject.GetComponent<Text>().text = group.GroupName;

                    roomButton.GetComponent<ButtonGroup>().myGroup = group;

                    // foreach gives each iteration its own group variable, so each button's
                    // listener selects the group it was built for.
                    roomButton.GetComponent<Button>().onClick.AddListener(() => { SetGroup(group); });
                    // Passing false keeps the prefab's local layout values instead of its world
                    // position, and the scale is then forced back to 1.
                    roomButton.transform.SetParent(mainPanel, false);
                    roomButton.transform.localScale = new UnityEngine.Vector3(1, 1, 1);
                    roomButton.transform.SetSiblingIndex(index);

                    index++;


                    UnityEngine.Debug.Log(group.GroupName);
                    UnityEngine.Debug.Log(group.GroupID);
                    UnityEngine.Debug.Log(group.OwnerID);
                }

                // Height is 75 units per row, for example four groups give a 300-unit panel; the
                // width delta stays 0.
                mainPanel.sizeDelta = new UnityEngine.Vector2(0, mainPanel.transform.childCount * 75);
            }

            UnityEngine.Debug.Log(w.text);

            w.Dispose();
        }

        /// <summary>
        /// Only records the selection; nothing is sent until InsertGroup or DeleteGroup reads these
        /// PlayerPrefs keys.
        /// </summary>
        public void SetGroup(GroupClass theGroup)
        {
            
            UnityEngine.Debug.Log(theGroup.GroupID);
            PlayerPrefs.SetString(LoginSystem.Settings.currentGroupName, theGroup.GroupName);
            PlayerPrefs.SetInt(LoginSystem.Settings.currentGroupID, theGroup.GroupID);
        }

        public void InsertGroup()
        {

            StartCoroutine(InsertGroupInternal());
        }

        /// <summary>
        /// Sends whichever group ID is currently stored, so SetGroup must run first for the request
        /// to refer to the clicked group.
        /// </summary>
        public IEnumerator InsertGroupInternal()
        {
            WWWForm newForm = new WWWForm();
            newForm.AddField("RoomID", PlayerPrefs.GetInt(LoginSystem.Settings.roomID));
            newForm.AddField("GroupID", PlayerPrefs.GetInt(LoginSystem.Settings.currentGroupID));

            WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.insertRoomGroupPHP, newForm);
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (w.error != null)
            {
                UnityEngine.Debug.LogError(w.error);
            }
            if (w.text != "false")
            {
            }

            w.Dispose();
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

            // On success the window closes and reopens, and Show clears and refetches the list.
            if (w.text == "true")
            {
                Close();
                Show();
                UnityEngine.Debug.Log("Deleted");
            }

            w.Dispose();
        }

    }
}
