/*
 * Lists players who visited the signed-in account's rooms within a chosen period and builds a
 * block-permission panel for each. getRoomActivity maps the dropdown to a day count, posts a date
 * range with the account ID and deserializes the RoomsActivity rows. It then keeps each attendee
 * ID once, leaving out the account's own, and starts getPermissionsFromLongString. That coroutine
 * clears the list and posts the joined IDs for relationship data. It creates one panel per ID
 * holding its activity rows, name, last room, relationship and three colored buttons.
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
	public class LambdaBlockGuestsWhoVisited : MonoBehaviour
	{
		/// <summary>
		/// Read from LoginSystem on each access, so the server address and endpoint names come from
		/// the shared settings.
		/// </summary>
		static LoginSettings Settings { get { return LoginSystem.Settings; } }
        public Scrollbar theScrollBar;
       
      
		public string result;
        public GameObject panelPrefab;
        public GameObject scrollSubPanel;
		 /// <summary>
		 /// Sprites for the permission buttons: denied, tinted red, when a flag equals 2; check,
		 /// tinted green, otherwise.
		 /// </summary>
		 public Sprite check;
        public Sprite denied;
        /// <summary>
        /// Its selected index, 0 to 3, chooses how far back the visit search reaches.
        /// </summary>
        public Dropdown daysBack;
        /// <summary>
        /// Replaced by each successful reply, then passed on to fill the panels.
        /// </summary>
        public  List<RoomsActivity> roomActivityList = new List<RoomsActivity>();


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

        public void functionGetRoomActivity()
        {
		
            StartCoroutine(getRoomActivity());
        }

        public IEnumerator getRoomActivity()
        {
            WWWForm newForm = new WWWForm();

           
			int daysBackValue = 0;
			// Index 0 gives 2 days, 1 gives 8, 2 gives 32 and 3 gives 2000. Any other index leaves
			// 0, so the start date is today.
			if(daysBack.value == 0){daysBackValue = 2;}
			else if(daysBack.value == 1){daysBackValue = 8;}
			else if(daysBack.value == 2){daysBackValue = 32;}
			else if(daysBack.value == 3){daysBackValue = 2000;}
			
			Debug.Log(System.DateTime.Now.AddDays(-daysBackValue).Year.ToString()+"-"+System.DateTime.Now.AddDays(-daysBackValue).Month.ToString()+"-"+System.DateTime.Now.AddDays(-daysBackValue).Day.ToString());

			newForm.AddField("user_id",PlayerPrefs.GetInt(Settings.accountID));
			// Dates are written as year-month-day without zero padding, so month 3 and day 5
			// appear as 3 and 5, not 03 and 05.
			newForm.AddField("startDate",System.DateTime.Now.AddDays(-daysBackValue).Year.ToString()+"-"+System.DateTime.Now.AddDays(-daysBackValue).Month.ToString()+"-"+System.DateTime.Now.AddDays(-daysBackValue).Day.ToString());
			newForm.AddField("endDate",System.DateTime.Now.Year.ToString()+"-"+System.DateTime.Now.Month.ToString()+"-"+System.DateTime.Now.Day.ToString());
            WWW w = new WWW(Settings.serverAddress + "/" + Settings.selectMyVisitors, newForm);
            // Checks once per frame until the request completes.
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (w.error != null)
            {
                Debug.LogError(w.error);
            }
            else if (w.text == "false")
            {
                // A reply of exactly "false" is only logged; the existing panels stay.
                Debug.Log(w.text);
            }
            else
            {

                List<string>theNickNameList = new List<string>();
                List<int> theIntIDList = new List<int>();
                string theIDList = string.Empty;
             
                Debug.Log(w.text);
                // The reply must be a JSON array of RoomsActivity rows; malformed JSON makes
                // DeserializeObject throw.
                roomActivityList = JsonConvert.DeserializeObject<List<RoomsActivity>>(w.text);
               
                foreach (RoomsActivity theRoomActivity in roomActivityList)
                {

                    // Each attendee ID is taken once, and the account's own ID stays out of the ID
                    // lists, so it gets no panel.
                    if (!theIntIDList.Contains(theRoomActivity.AttendeeID))
                    {
                        if ( theRoomActivity.AttendeeID != PlayerPrefs.GetInt(Settings.accountID))
                        {
                            Debug.Log("Added ID : " + theRoomActivity.AttendeeID);
                            theIntIDList.Add(theRoomActivity.AttendeeID);
                            if (theIDList == string.Empty)
                            {
                                theIDList += theRoomActivity.AttendeeID.ToString();

                            }
                            else
                            {
                                theIDList += ", " + theRoomActivity.AttendeeID.ToString();
                            }
                        }
                        theNickNameList.Add(theRoomActivity.NickNameThen);
                    }

                }
                // The panel build runs as its own coroutine with its own request, so disposing
                // this request below does not affect it.
                StartCoroutine(getPermissionsFromLongString(roomActivityList,theNickNameList, theIDList, theIntIDList));
            }
            // Frees the request on every path that reaches here, including the error path.
            w.Dispose();
        }
        /// <summary>
        /// Builds one panel per ID, using the full activity rows and a second request for the
        /// account's relationships with those IDs.
        /// </summary>
        public IEnumerator getPermissionsFromLongString( List<RoomsActivity>theFullActivityList, List<string>  theNickNameList, string theIDList,List<int> theIntIDList)
        {

			
            WWWForm newForm = new WWWForm();
          
			Debug.Log("Stop 0");
			 // DetachChildren takes the rows out at once, because Destroy only takes effect at the
			 // end of the frame.
			 foreach (Transform row in scrollSubPanel.transform) Destroy(row.gameObject);
			 scrollSubPanel.transform.DetachChildren();
			  // Sizes the content at 90 units per ID plus one extra row: 4 IDs give 450.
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
				if (w.error != null)
				{
					Debug.LogError(w.error);
				}
				else
				{


				  List<PlayerRelationships> playerRelationshipsIn = new List<PlayerRelationships>();
				
				  // Any reply that contains "false" leaves the list empty, so each panel takes the
				  // default path below.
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
						  
						GameObject aPanel = Instantiate(panelPrefab);
					    Debug.Log("stop in :" + theInt);
						  // Every activity row for this attendee goes into the panel's
						  // thisPanelActivity; the last matching row sets the shown name and room.
						  foreach (RoomsActivity roomActivityIn in theFullActivityList)
						  {
							  if (roomActivityIn.AttendeeID == theInt)
							  {
								  thePlayerID = theInt;
								  aPanel.GetComponent<BlockPanelData>().thisPanelActivity.Add(roomActivityIn);
								  thePlayerNickName = roomActivityIn.NickNameThen;
								  lastRoomAttended = roomActivityIn.RoomNameThen;
							  }
						  }
						  if (!w.text.Contains("false"))
						  {
							  

							  Debug.Log("stop 5");
							  foreach (PlayerRelationships prl in playerRelationshipsIn)
							  {
								  // Relationships are matched by Player2; if several match, the
								  // last one is kept.
								  if (prl.Player2 == thePlayerID)
								  {

									  aPanel.GetComponent<BlockPanelData>().theRelationship = prl;
								  }

							  }
						  }else
						  {
							  Debug.Log(w.text);
							  // A default relationship puts the account as Player1 and the
							  // attendee as Player2, with all three flags at 1, which shows as
							  // allowed.
							  aPanel.GetComponent<BlockPanelData>().theRelationship = new PlayerRelationships();
							  aPanel.GetComponent<BlockPanelData>().theRelationship.Player1 = PlayerPrefs.GetInt(Settings.accountID);

							  aPanel.GetComponent<BlockPanelData>().theRelationship.Player2 = thePlayerID;


							  aPanel.GetComponent<BlockPanelData>().theRelationship.BlockFromHostedRooms = 1;
							  aPanel.GetComponent<BlockPanelData>().theRelationship.BlockOnGreet = 1;
							  aPanel.GetComponent<BlockPanelData>().theRelationship.BlockFromOwnedRooms = 1;
						  }
						  Debug.Log("What is goin on here?");
						  UnityUtility.FindChild(aPanel, "PlayerNameText", true).GetComponent<Text>().text = thePlayerNickName;
						  // Shows the room from the last matching activity row, in the order the
						  // server returned the rows.
						  UnityUtility.FindChild(aPanel, "LastRoomName", true).GetComponent<Text>().text = "Last Visit In: " + lastRoomAttended;
						  aPanel.GetComponent<BlockPanelData>().lastRoomAttended = lastRoomAttended;
						  
					  // SetParent keeps the world position by default, so the scale and local z
					  // are reset after parenting.
					  aPanel.transform.SetParent(scrollSubPanel.transform);
					  aPanel.transform.localScale = new Vector3(1, 1, 1);
					  aPanel.transform.rotation = scrollSubPanel.transform.rotation;
					  aPanel.transform.localPosition = new Vector3(aPanel.transform.localPosition.x, aPanel.transform.localPosition.y, 0);
					  
					  if(w.text != "false")
					  {
					 
						Debug.Log("stop 6");
						// Each button shows one flag: 2 gives the red denied sprite and any other
						// value the green check.
						if(aPanel.GetComponent<BlockPanelData>().theRelationship.BlockOnGreet == 2){UnityUtility.FindChild(aPanel,"InRoomPrivelageButton",true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().sprite = denied;UnityUtility.FindChild(aPanel,"InRoomPrivelageButton",true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().color = Color.red;}
						else{UnityUtility.FindChild(aPanel,"InRoomPrivelageButton",true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().sprite = check;UnityUtility.FindChild(aPanel,"InRoomPrivelageButton",true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().color = Color.green;}

						if(aPanel.GetComponent<BlockPanelData>().theRelationship.BlockFromHostedRooms == 2){UnityUtility.FindChild(aPanel,"Player1PermissionButton",true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().sprite = denied;UnityUtility.FindChild(aPanel,"Player1PermissionButton",true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().color = Color.red;}
						else{UnityUtility.FindChild(aPanel,"Player1PermissionButton",true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().sprite = check;UnityUtility.FindChild(aPanel,"Player1PermissionButton",true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().color = Color.green;}

						if(aPanel.GetComponent<BlockPanelData>().theRelationship.BlockFromOwnedRooms == 2){UnityUtility.FindChild(aPanel,"Player2PermissionButton",true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().sprite = denied;UnityUtility.FindChild(aPanel,"Player2PermissionButton",true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().color = Color.red;}
						else{UnityUtility.FindChild(aPanel,"Player2PermissionButton",true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().sprite = check;UnityUtility.FindChild(aPanel,"Player2PermissionButton",true).GetComponent<Button>().gameObject.GetComponentInChildren<Image>().color = Color.green;}


						// Sets the scrollbar back to value 1 after each panel is placed.
						theScrollBar.value = 1;
					  }
					  
					  }
				  }
            // Frees the permission request whether or not it failed.
            w.Dispose();
        }

    }
}
