/*
 * Searches players by nickname and builds a scrollable list of block-permission panels for them.
 * functionGetRoomActivity starts getRoomActivity, which posts the search text and deserializes the
 * returned players. It keeps each ID once, joins the IDs into a string and starts
 * getPermissionsFromLongString. That coroutine clears the list and posts the joined IDs with the
 * signed-in account ID. It then creates one panel for each ID other than the account's own. Each
 * panel gets a PlayerRelationships record, either matched from the reply or built as a default,
 * and three buttons colored from that record's flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using System;
using System.Net.Mail;

namespace Jallator.LoginSystem
{
	public class LambdaBlockAnyone : MonoBehaviour
	{
		/// <summary>
		/// Read from LoginSystem on each access, so the server address and endpoint names always
		/// come from the shared settings.
		/// </summary>
		static LoginSettings Settings { get { return LoginSystem.Settings; } }
        public Scrollbar theScrollBar;
       
      
		public string result;
        /// <summary>
        /// Sprites for the permission buttons: denied, tinted red, when a flag equals 2; check,
        /// tinted green, for any other value.
        /// </summary>
        public Sprite check;
        public Sprite denied;
        public GameObject panelPrefab;
        public GameObject scrollSubPanel;
        public InputField searchString;
        /// <summary>
        /// Replaced as a whole by each successful search reply.
        /// </summary>
        public List<ME3Player> playerList = new List<ME3Player>();


        public string myStuffBlocked = "They Can't See My Stuff";
        public string thierStuffBlocked = "I Don't Want To See Their Stuff";
        public string myStuffEnabled = "They Can See My Public Stuff";
        public string thierStuffEnabled = "I Want To See Their Stuff";

        public string greetEnabled = "We Can Meet In A Room";
        public string greetBlocked = "No Need To Meet";

		// Update is called once per frame
		void Update ()
		{
			
		}

        /// <summary>
        /// Starts the search on this component; it then runs across frames until both requests
        /// finish.
        /// </summary>
        public void functionGetRoomActivity()
        {
            StartCoroutine(getRoomActivity());
        }

        public IEnumerator getRoomActivity()
        {
            // An empty or null search text sends no request; it clears the current panels and logs
            // instead.
            if (searchString.text != null && searchString.text != string.Empty)
            {
               
                WWWForm newForm = new WWWForm();

                newForm.AddField("nickname",searchString.text);

               
                WWW w = new WWW(Settings.serverAddress + "/" + Settings.selectAnyNickName, newForm);
                // Checks once per frame until the request completes, so the game keeps running
                // while it waits.
                while (!w.isDone)
                {
                    yield return new WaitForEndOfFrame();
                }
                if (w.error != null)
                {
                    // On a network error the existing panels are left as they are.
                    Debug.LogError(w.error);
                }
                else if (w.text == "false")
                {
                    // A reply of exactly "false" clears the panels. DetachChildren is needed
                    // because Destroy only takes effect at the end of the frame, so without it the
                    // old rows would still count as children.
                    Debug.Log(w.text);
                    foreach (Transform row in scrollSubPanel.transform) Destroy(row.gameObject);
                    scrollSubPanel.transform.DetachChildren();
                }
                else
                {

                    List<string> theNickNameList = new List<string>();
                    List<int> theIntIDList = new List<int>();
                    string theIDList = string.Empty;
                   
                    Debug.Log(w.text);
                    // The reply must be a JSON array of ME3Player objects; malformed JSON makes
                    // DeserializeObject throw, which ends this coroutine.
                    playerList = JsonConvert.DeserializeObject<List<ME3Player>>(w.text);

                    foreach (ME3Player thePlayer in playerList)
                    {

                        // Keeps the first occurrence of each ID. For example, IDs 5, 9, 5 give
                        // theIDList "5, 9", two entries in theIntIDList and two nicknames.
                        if (!theIntIDList.Contains(thePlayer.id))
                        {
                            Debug.Log("Added ID : " + thePlayer.id);
                            theIntIDList.Add(thePlayer.id);
                            if (theIDList == string.Empty)
                            {
                                theIDList += thePlayer.id.ToString();

                            }
                            else
                            {
                                theIDList += ", " + thePlayer.id.ToString();
                            }
                            theNickNameList.Add(thePlayer.nickname);


                        }

                    }

                    // The permission lookup runs as its own coroutine; this one ends once it is
                    // started.
                    StartCoroutine(getPermissionsFromLongString(playerList,theNickNameList, theIDList, theIntIDList));
                }
            }
            else { foreach (Transform row in scrollSubPanel.transform) Destroy(row.gameObject); scrollSubPanel.transform.DetachChildren(); Debug.Log("NO USER FOUND"); }
        }
        /// <summary>
        /// Rebuilds the panel list for the given IDs from a second request for relationships
        /// between the signed-in account and those IDs.
        /// </summary>
        public IEnumerator getPermissionsFromLongString(List<ME3Player> playerListIn,List<string> theNickNameList, string theIDList,List<int> theIntIDList)
        {

            WWWForm newForm = new WWWForm();
            Debug.Log("Stop 0");
            // Old rows are cleared before the request is sent, so the list stays empty while the
            // request is in flight.
            foreach (Transform row in scrollSubPanel.transform) Destroy(row.gameObject);
            scrollSubPanel.transform.DetachChildren();
            // Sizes the scroll content at 90 units per ID plus one extra row: 3 IDs give a height
            // of 360.
            scrollSubPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, (theIntIDList.Count+1) * 90);
            newForm.AddField("user_id", PlayerPrefs.GetInt(Settings.accountID));
            newForm.AddField("idList", theIDList);


            WWW w = new WWW(Settings.serverAddress + "/" + Settings.selectPermissions, newForm);
            Debug.Log("stop 1");
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            Debug.Log("stop 2");
            Debug.Log(w.text);
            // On an error no panels are built, so the list stays empty after the clear above.
            if (w.error != null)
            {
                Debug.LogError(w.error);
            }
            else
            {


                List<PlayerRelationships> playerRelationshipsIn = new List<PlayerRelationships>();

                // Any reply that contains "false" leaves the relationship list empty, and each
                // panel then takes the default-relationship path below.
                if (!w.text.Contains("false"))
                {
                    Debug.Log("stop 3");
                    playerRelationshipsIn = JsonConvert.DeserializeObject<List<PlayerRelationships>>(w.text);

                    
                }
                Debug.Log("stop 4");
                string thePlayerNickName = string.Empty;
                string lastRoomAttended = string.Empty;

                int  thePlayerID = 0;
                foreach (int theInt in theIntIDList)
                {
                    // The signed-in account's own ID never gets a panel.
                    if (theInt != PlayerPrefs.GetInt(Settings.accountID))
                    {

                        GameObject aPanel = Instantiate(panelPrefab);
                        Debug.Log("stop in :" + theInt);
                        // Scans all search results for this ID; the last match sets the shown
                        // name.
                        foreach (ME3Player thePlayer in playerListIn)
                        {
                            Debug.Log(thePlayer.nickname + thePlayer.id);
                            if (thePlayer.id == theInt)
                            {
                                thePlayerID = theInt;
                                thePlayerNickName = thePlayer.nickname;
                            }
                        }
                        if (!w.text.Contains("false"))
                        {


                            Debug.Log("stop 5");
                            foreach (PlayerRelationships prl in playerRelationshipsIn)
                            {
                                // Relationships are matched by Player2 against this player; if
                                // several match, the last one is kept.
                                if (prl.Player2 == thePlayerID)
                                {

                                    aPanel.GetComponent<BlockPanelData>().theRelationship = prl;
                                }

                            }
                        }
                        else
                        {
                          
                            Debug.Log(w.text);
                            // A default relationship puts the account as Player1 and this player
                            // as Player2, with all three flags at 1, which shows as allowed.
                            aPanel.GetComponent<BlockPanelData>().theRelationship = new PlayerRelationships();
                            aPanel.GetComponent<BlockPanelData>().theRelationship.Player1 = PlayerPrefs.GetInt(Settings.accountID);

                            aPanel.GetComponent<BlockPanelData>().theRelationship.Player2 = thePlayerID;


                            aPanel.GetComponent<BlockPanelData>().theRelationship.BlockFromHostedRooms = 1;
                            aPanel.GetComponent<BlockPanelData>().theRelationship.BlockOnGreet = 1;
                            aPanel.GetComponent<BlockPanelData>().theRelationship.BlockFromOwnedRooms = 1;

                            

                        }

                        // A Player1 of 0 is treated as no relationship having been assigned, so
                        // the same default is built from the loop's own ID.
                        if(aPanel.GetComponent<BlockPanelData>().theRelationship.Player1 == 0)
                        {
                            aPanel.GetComponent<BlockPanelData>().theRelationship = new PlayerRelationships();
                            aPanel.GetComponent<BlockPanelData>().theRelationship.Player1 = PlayerPrefs.GetInt(Settings.accountID);

                            aPanel.GetComponent<BlockPanelData>().theRelationship.Player2 = theInt;


                            aPanel.GetComponent<BlockPanelData>().theRelationship.BlockFromHostedRooms = 1;
                            aPanel.GetComponent<BlockPanelData>().theRelationship.BlockOnGreet = 1;
                            aPanel.GetComponent<BlockPanelData>().theRelationship.BlockFromOwnedRooms = 1;
                        }
                        
                        Debug.Log("What is goin on here?");
                        Debug.Log(w.text);
                        Debug.Log("Hoo Haa: " +aPanel.GetComponent<BlockPanelData>().theRelationship.Player1);
                        // panelPrefab needs children named PlayerNameText, InRoomPrivelageButton,
                        // Player1PermissionButton and Player2PermissionButton for these lookups.
                        UnityUtility.FindChild(aPanel, "PlayerNameText", true).GetComponent<Text>().text = thePlayerNickName;

                        // SetParent keeps the world position by default, so the scale is reset to
                        // 1 and the local z to 0 after parenting.
                        aPanel.transform.SetParent(scrollSubPanel.transform);
                        aPanel.transform.localScale = new Vector3(1, 1, 1);
                        aPanel.transform.rotation = scrollSubPanel.transform.rotation;
                        aPanel.transform.localPosition = new Vector3(aPanel.transform.localPosition.x, aPanel.transform.localPosition.y, 0);

                        if (w.text != "false")
                        {

                            Debug.Log("stop 6");
                            // Each button's first Image, on the button or its children, shows one
                            // flag: BlockOnGreet here, BlockFromHostedRooms and
                            // BlockFromOwnedRooms below.
                            if (aPanel.GetComponent<BlockPanelData>().theRelationship.BlockOnGreet == 2) { UnityUtility.FindChild(aPanel, "InRoomPrivelageButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().sprite = denied; UnityUtility.FindChild(aPanel, "InRoomPrivelageButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().color = Color.red; }
                            else { UnityUtility.FindChild(aPanel, "InRoomPrivelageButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().sprite = check; UnityUtility.FindChild(aPanel, "InRoomPrivelageButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().color = Color.green; }

                            if (aPanel.GetComponent<BlockPanelData>().theRelationship.BlockFromHostedRooms == 2) { UnityUtility.FindChild(aPanel, "Player1PermissionButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().sprite = denied; UnityUtility.FindChild(aPanel, "Player1PermissionButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().color = Color.red; }
                            else { UnityUtility.FindChild(aPanel, "Player1PermissionButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().sprite = check; UnityUtility.FindChild(aPanel, "Player1PermissionButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().color = Color.green; }

                            if (aPanel.GetComponent<BlockPanelData>().theRelationship.BlockFromOwnedRooms == 2) { UnityUtility.FindChild(aPanel, "Player2PermissionButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().sprite = denied; UnityUtility.FindChild(aPanel, "Player2PermissionButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().color = Color.red; }
                            else { UnityUtility.FindChild(aPanel, "Player2PermissionButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().sprite = check; UnityUtility.FindChild(aPanel, "Player2PermissionButton", true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().color = Color.green; }


                            // Sets the scrollbar back to value 1 after each panel is placed.
                            theScrollBar.value = 1;
                        }

                    }
                }
            }
        }

    }
}
