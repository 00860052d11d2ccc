/*
 * Fetches the other users who shared rooms with the logged-in account over a chosen time span and
 * builds one scroll-list panel per user showing their permission state. functionGetRoomActivity
 * starts getRoomActivity. That coroutine posts the account ID and a date range, deserializes the
 * activity rows and collects the unique attendee IDs in first-seen order. It then starts
 * getPermissionsFromLongString, which clears and resizes scrollSubPanel, posts those IDs to fetch
 * relationship records, and instantiates a panel per attendee. Each panel gets that attendee's
 * activity rows, a relationship record, name and last-room text, and three button icons. Both
 * coroutines rebuild the children of scrollSubPanel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Jallator.LoginSystem
{
    public class LambdaBlockGuests : MonoBehaviour
    {
        public Scrollbar theScrollBar;
        public List<RoomsActivity> roomActivityList = new List<RoomsActivity>();
        public string result;
        /// <summary>
        /// Shown on a permission button in green when its block value is anything other than 2;
        /// denied is shown in red when the value is 2.
        /// </summary>
        public Sprite check;
        public Sprite denied;
        /// <summary>
        /// Instantiated once per unique attendee; it needs a BlockPanelData component plus the
        /// named text and button children looked up in getPermissionsFromLongString.
        /// </summary>
        public GameObject panelPrefab;
        public GameObject scrollSubPanel;
        /// <summary>
        /// The selected index picks how many days back the activity query reaches; the mapping is
        /// in getRoomActivity.
        /// </summary>
        public Dropdown daysBack;

        public string myStuffBlocked = "They Can't See My Stuff";
        public string thierStuffBlocked = "I Don't Want To See Their Stuff";

        public string myStuffEnabled = "They Can See My Public Stuff";
        public string thierStuffEnabled = "I Want To See Their Stuff";

        public string greetEnabled = "We Can Meet In A Room";
        public string greetBlocked = "No Need To Meet";

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Wraps the coroutine in a plain void method so a UI event can trigger the fetch.
        /// </summary>
        public void functionGetRoomActivity()
        {
            StartCoroutine(getRoomActivity());
        }

        public IEnumerator getRoomActivity()
        {

            WWWForm newForm = new WWWForm();
            // Index 0 maps to 2 days, 1 to 8, 2 to 32 and 3 to 2000; any other index leaves 0, so
            // the range starts at today.
            int daysBackValue = 0;
            if (daysBack.value == 0)
            {
                daysBackValue = 2;
            }
            else if (daysBack.value == 1)
            {
                daysBackValue = 8;
            }
            else if (daysBack.value == 2)
            {
                daysBackValue = 32;
            }
            else if (daysBack.value == 3)
            {
                daysBackValue = 2000;
            }
            Debug.Log(System.DateTime.Now.AddDays(-daysBackValue).Year.ToString() + "-" + System.DateTime.Now.AddDays(-daysBackValue).Month.ToString() + "-" + System.DateTime.Now.AddDays(-daysBackValue).Day.ToString());

            newForm.AddField("user_id", PlayerPrefs.GetInt(LoginSystem.Settings.accountID));
            // Dates are built as year-month-day with no zero padding, so month and day can be a
            // single digit; the end date is one day after now.
            newForm.AddField("startDate", System.DateTime.Now.AddDays(-daysBackValue).Year.ToString() + "-" + System.DateTime.Now.AddDays(-daysBackValue).Month.ToString() + "-" + System.DateTime.Now.AddDays(-daysBackValue).Day.ToString());
            newForm.AddField("endDate", System.DateTime.Now.AddDays(1).Year.ToString() + "-" + System.DateTime.Now.AddDays(1).Month.ToString() + "-" + System.DateTime.Now.AddDays(1).Day.ToString());
            WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.selectGuestsCoVisit, newForm);
            // Polls once per frame until the download finishes, so the frame loop is never
            // blocked.
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            // On a transport error the coroutine stops and leaves the existing rows on screen.
            if (w.error != null)
            {
                Debug.LogError(w.error);
                w.Dispose();
                yield break;
            }
            //if we get back a false response, we need to hide the list
            if (w.text == "false")
            {
                foreach (Transform row in scrollSubPanel.transform) Destroy(row.gameObject);
                // Destroy only takes effect at the end of the frame, so the rows are detached at
                // once to empty the hierarchy before anything is added.
                scrollSubPanel.transform.DetachChildren();
                Debug.Log(w.text);
                w.Dispose();
                yield break;
            }
            List<string> existingNames = new List<string>();
            List<int> existingIDs = new List<int>();
            string idList = string.Empty;
            Debug.Log(w.text);
            // Replaces the field with every activity row, duplicates included, because the whole
            // list is later passed on so each row can attach to its attendee's panel.
            roomActivityList = JsonConvert.DeserializeObject<List<RoomsActivity>>(w.text);
            foreach (RoomsActivity r in roomActivityList)
            {
                // A row is skipped if its ID was already seen, so each attendee gets one panel even
                // when two share a nickname.
                if (!existingIDs.Contains(r.AttendeeID))
                {

                    Debug.Log("Added ID : " + r.AttendeeID);
                    existingIDs.Add(r.AttendeeID);
                    // Builds a comma-and-space separated list in first-seen order; rows for
                    // attendees 7, 3, 7 give "7, 3".
                    if (idList == string.Empty)
                    {
                        idList += r.AttendeeID.ToString();
                    }
                    else
                    {
                        idList += ", " + r.AttendeeID.ToString();
                    }

                    // Kept in the same order as existingIDs, one name per unique ID.
                    existingNames.Add(r.NickNameThen);
                }
            }
            //create relationships in table if none exist
            StartCoroutine(getPermissionsFromLongString(roomActivityList, existingNames, idList, existingIDs));
            // Runs right after the second coroutine is started, not after it finishes; that
            // coroutine makes and disposes its own request.
            w.Dispose();

        }

        /// <summary>
        /// Takes the full activity rows, the unique nicknames, the comma-separated ID string sent
        /// to the server and the unique IDs that decide how many panels are built.
        /// </summary>
        public IEnumerator getPermissionsFromLongString(List<RoomsActivity> theFullActivityList, List<string> theNickNameList, string theIDList, List<int> theIntIDList)
        {
            //delete gameobjects and get rid of old ones
            Debug.Log("Stop 0");
            foreach (Transform row in scrollSubPanel.transform) Destroy(row.gameObject);
            scrollSubPanel.transform.DetachChildren();
            // Reserves 110 units of height per attendee plus one spare row; 3 attendees give 440.
            scrollSubPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(0, ((theIntIDList.Count + 1) * 110));
            WWWForm newForm = new WWWForm();
            newForm.AddField("user_id", PlayerPrefs.GetInt(LoginSystem.Settings.accountID));
            newForm.AddField("idList", theIDList);
            WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.selectPermissions, newForm);
            Debug.Log("stop 1");
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            Debug.Log("stop 2");
            Debug.Log(w.text);
            if (w.error != null)
            {
                Debug.LogError(w.error);
                w.Dispose();
                yield break;
            }
            // Stays empty when the response text contains "false" anywhere; every panel then gets
            // a default relationship instead.
            List<PlayerRelationships> playerRelationshipFromTable = new List<PlayerRelationships>();
            if (!w.text.Contains("false"))
            {
                Debug.Log("stop 3");
                playerRelationshipFromTable = JsonConvert.DeserializeObject<List<PlayerRelationships>>(w.text);
            }

            Debug.Log("stop 4");
            string rowPlayerName = string.Empty;
            int tempPlayersID = 0;
            string tempLastRoom = string.Empty;
            foreach (int id in theIntIDList)
            {

                GameObject newPanel = Instantiate(panelPrefab);
                Debug.Log("stop in :" + id);
                // Every row for this ID is added to the panel, and the name and last room shown
                // come from the last matching row in list order.
                foreach (RoomsActivity r in theFullActivityList)
                {
                    if (r.AttendeeID == id)
                    {
                        tempPlayersID = id;
                        //add list of room activity to each future relationship 
                        newPanel.GetComponent<BlockPanelData>().thisPanelActivity.Add(r);
                        rowPlayerName = r.NickNameThen;
                        tempLastRoom = r.RoomNameThen;
                    }

                }
                if (!w.text.Contains("false"))
                {   //find and add relationship if exists to the gameobject
                    Debug.Log("stop 5");
                    foreach (PlayerRelationships p in playerRelationshipFromTable)
                    {
                        // If several records share the same Player2, the last one in the response
                        // wins.
                        if (p.Player2 == tempPlayersID)
                        {
                            newPanel.GetComponent<BlockPanelData>().theRelationship = p;
                        }

                    }
                }
                else
                {   //else add relationship structure to the gameobject if it doesn't exits
                    Debug.Log(w.text);
                    // The default sets all three block values to 1, which the icon logic below
                    // shows as check in green.
                    newPanel.GetComponent<BlockPanelData>().theRelationship = new PlayerRelationships();
                    newPanel.GetComponent<BlockPanelData>().theRelationship.Player1 = PlayerPrefs.GetInt(LoginSystem.Settings.accountID);
                    newPanel.GetComponent<BlockPanelData>().theRelationship.Player2 = tempPlayersID;
                    newPanel.GetComponent<BlockPanelData>().theRelationship.BlockFromHostedRooms = 1;
                    newPanel.GetComponent<BlockPanelData>().theRelationship.BlockOnGreet = 1;
                    newPanel.GetComponent<BlockPanelData>().theRelationship.BlockFromOwnedRooms = 1;
                }
                Debug.Log("What is goin on here?");
                //set text on gameobject
                (newPanel.FindChild("PlayerNameText", true)).GetComponent<Text>().text = rowPlayerName;
                (newPanel.FindChild("LastRoomName", true)).GetComponent<Text>().text = "Last Visit In: " + tempLastRoom;
                newPanel.GetComponent<BlockPanelData>().lastRoomAttended = tempLastRoom;
                //instantiate and tranform rotation and position and scale into scrollbar subpanel
                newPanel.transform.SetParent(scrollSubPanel.transform);
                newPanel.transform.localScale = new Vector3(1, 1, 1);
                newPanel.transform.rotation = scrollSubPanel.transform.rotation;
                newPanel.transform.localPosition = new Vector3(newPanel.transform.localPosition.x, newPanel.transform.localPosition.y, 0);
                //set images on gameobject
                if (newPanel.GetComponent<BlockPanelData>().theRelationship != null)
                {
                    Debug.Log("stop 6");
                    // A value of 2 shows denied in red; any other value, including the default 1,
                    // shows check in green. The two permission buttons below follow the same rule.
                    if (newPanel.GetComponent<BlockPanelData>().theRelationship.BlockOnGreet == 2)
                    {
                        newPanel.FindChild("InRoomPrivelageButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().sprite = denied;
                        newPanel.FindChild("InRoomPrivelageButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().color = Color.red;

                    }
                    else
                    {
                        newPanel.FindChild("InRoomPrivelageButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().sprite = check;
                        newPanel.FindChild("InRoomPrivelageButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().color = Color.green;
                    }

                    if (newPanel.GetComponent<BlockPanelData>().theRelationship.BlockFromHostedRooms == 2)
                    {
                        newPanel.FindChild("Player1PermissionButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().sprite = denied;
                        newPanel.FindChild("Player1PermissionButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().color = Color.red;
                    }
                    else
                    {
                        newPanel.FindChild("Player1PermissionButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().sprite = check;
                        newPanel.FindChild("Player1PermissionButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().color = Color.green;
                    }
                    if (newPanel.GetComponent<BlockPanelData>().theRelationship.BlockFromOwnedRooms == 2)
                    {
                        newPanel.FindChild("Player2PermissionButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().sprite = denied;
                        newPanel.FindChild("Player2PermissionButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().color = Color.red;
                    }
                    else
                    {
                        newPanel.FindChild("Player2PermissionButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().sprite = check;
                        newPanel.FindChild("Player2PermissionButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().color = Color.green;
                    }

                    // Sets the scroll bar to 1 once for every panel that has a relationship.
                    theScrollBar.value = 1;
                }
            }
            // The request is only disposed after every panel has been built.
            w.Dispose();
        }


    }

    /// <summary>
    /// Plain data holder for an account's id, login, email and nickname.
    /// </summary>
    public class ME3Player
    {
        public int id;
        public string user;
        public string email;
        public string nickname;
    }

}
