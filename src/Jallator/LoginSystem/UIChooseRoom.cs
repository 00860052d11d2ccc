/*
 * Lists the rooms the account can use in a scrollable panel and sends the user from it to the
 * create, edit, invite and hosting windows. refreshRooms starts the GetRooms coroutine. GetRooms
 * posts the account, the public-room flag and the search text to the server, merges reply rows
 * that share a room ID into one button each through LambdaButtons, and sets the panel height from
 * the counts. While a request runs, the widget is hidden by its CanvasGroup alpha and a hold-on
 * window is shown. Show resets network and rendering state before the list appears, and the
 * public-rooms flag and scroll position are kept in PlayerPrefs between visits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Jallator.UIWidgets;
using Jallator.LoginSystem;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Photon;
using System.Linq;

namespace Jallator.LoginSystem {
    public class UIChooseRoom : UIWidget {
        [Header ("Join or Host Reference")]
        [SerializeField]
        private Button createNewRoomButton;
        [SerializeField]
        private Scrollbar rectScroll;
        [SerializeField]
        private ScrollRect panelScrollRect;
        [SerializeField]
        private Toggle includePublicHosts;
		[SerializeField]
        private InputField searchText;
        /// <summary>
        /// Owns the ParentPanel the room buttons go into and builds each button through AddButton
        /// with a room, its row index and a mode number.
        /// </summary>
        public LambdaButtons myLambdas;
        private int onStart = 0;
        public Scrollbar myScrollBar;
        public UIRoom createRoomWindow;
        
        /// Reference to the hold on window
        public UIWidget holdonWindow;
        
        /// Reference to the hold on window for load room
        public UIWidget holdonWindowLoadRoom;
        
        public UIEditRoomMenu editWindow;

        /// <summary>
        /// Counts GetRooms runs; the count is only written to the log.
        /// </summary>
        private int getroomscount = 0;
            
        /// Object shown when no rooms are found
        public GameObject noResults;

        public bool tryMyStuff = false;

        /// <summary>
        /// Set by SetSearch and cleared by Search, so an unchanged search does not send the request
        /// again.
        /// </summary>
        public bool newSearch = false;
        private int refreshRoomsCount = 0;
        
        /// <summary>
        /// Wires the dropdown, the create button and the OnCreateRoom event. Each session starts
        /// with public rooms excluded from hosting in PlayerPrefs, until setPublicToggle overwrites
        /// that flag with the toggle state.
        /// </summary>
        private void Start () {
            editOrGuests.onValueChanged.AddListener(delegate {
                myDropdownValueChangedHandler(editOrGuests);
            });
            Debug.Log("hosting added!!!!!!!!!!!!!!!!!!!");
            createNewRoomButton.onClick.AddListener (LoginCreateNewRoom);
            EventHandler.Register ("OnCreateRoom", GoToCreateNewRoom);
            PlayerPrefs.SetString (LoginSystem.Settings.includePublicRoomsForHosting, "False");
            tryMyStuff = true;
            Debug.Log ("Hello????????");
        } 

        /// <summary>
        /// A hold-on window is closed only when its CanvasGroup is fully visible, so an interrupted
        /// GetRooms does not leave one covering the list; the search box is emptied on every
        /// enable.
        /// </summary>
        private void OnEnable () {
            if (holdonWindow.GetComponent<CanvasGroup>().alpha == 1) {
                holdonWindow.Close ();
            }
             if (holdonWindowLoadRoom.GetComponent<CanvasGroup>().alpha == 1) {
                 holdonWindowLoadRoom.Close ();
            }
            searchText.text = string.Empty;
        }

        #region Roompane - Edit and Guests dropdown

        [SerializeField]
        private Dropdown editOrGuests;

        /// <summary>
        /// Dropdown value 0 opens the room editor; any other value opens the invite window.
        /// </summary>
        void myDropdownValueChangedHandler (Dropdown target) {
           
           if (target.value == 0) {
                LoginEditRoom ();
           } else {
               LoginInviteWindow ();
           }
        }

        #endregion

        // Get all the rooms
        public IEnumerator GetRooms (bool includePublicRooms, string searchString) {
            // DetachChildren only unparents the old buttons and does not destroy them;
            // refreshRooms destroys objects tagged Temporary Button before it starts this
            // coroutine.
            getroomscount++;
            Debug.Log ("Get Rooms Count" + getroomscount);
            myLambdas.ParentPanel.DetachChildren ();
            holdonWindow.Show ();
            // The list is hidden by alpha rather than deactivated, because deactivating the
            // GameObject would stop this coroutine while the request is out.
            GetComponent<CanvasGroup>().alpha = 0;
            Debug.Log ("where is hold on room?");
            WWWForm newForm = new WWWForm ();

            int account = PlayerPrefs.GetInt (LoginSystem.Settings.accountID);
            newForm.AddField("accountID", account);
            // The server receives the flag as the text true or false; refreshRooms takes it from
            // includePublicHosts.
            if (includePublicRooms) {
                newForm.AddField("includePublic", "true");
            } else {
                newForm.AddField ("includePublic", "false");
			}
			newForm.AddField ("searchString", searchString);

            WWW w = new WWW (LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.getRooms, newForm);
            // Load the request stopping this co-routine until the download is complete (!important so you can run this after)
            int framesWaited = 0;
            while (!w.isDone) {
                framesWaited++;
                // Stops waiting after 100000 frames and goes on to read the reply.
                if (framesWaited > 100000) { Debug.Log("Break in Getrooms"); break; }
                yield return new WaitForEndOfFrame ();
            }
            
            if (w.error != null)
			{
				Debug.LogError (w.error);

			}
            Debug.Log (w.text);

            // Rooms are shown for any non-empty reply other than "false"; an empty reply or a
            // failed request shows the no-results object.
            if (w.error == null && ((w.text != "false" && w.text.Length > 0) || w.text == null)) {
                noResults.SetActive(false);
            // The reply is read as a JSON array of rooms, in which the same room can appear in
            // several rows with different permissions.
            List<RoomsClass> roomGotten = JsonConvert.DeserializeObject<List<RoomsClass>>(w.text);
            Debug.Log (roomGotten.ToString ());

            // Looping through all of the rooms to instantiate prefab room buttons.
            int index = 0;
            // usedUp holds the IDs that already got a button. skipCount counts every row passed
            // over, both repeats of a used ID and rows whose permission is not the chosen one.
            List<int> usedUp = new List<int> ();
            int skipCount = 0;
            foreach (RoomsClass room in roomGotten)
            {
                if (room != null) {
                    Debug.Log(room.RoomName + " sibling " + index);
                    Debug.Log (room.Permission);
                    Debug.Log ("RoomID" + room.ID);
                  if (usedUp.Contains (room.ID)) {
                      Debug.Log ("Skipping");
                      skipCount++;
                  } else {
                       
                        // All rows with this room's ID, the current row included.
                        List<RoomsClass> hello = roomGotten.FindAll(delegate(RoomsClass mmm) {
                            return mmm.ID == room.ID;
                        });

                        // For a room listed more than once, the strongest permission wins in the
                        // order Owner, Editor, Attendee, Public; if none of these appears, the
                        // choice stays Public.
                        if (hello.Count > 1)
                        {
                            var myPermission = "Public";
                            Debug.Log("Starting");
                            if (hello.FindAll(delegate(RoomsClass mmm){
                                return mmm.Permission == "Owner";
                            } ).Count > 0) {
                                myPermission = "Owner";
                            } else if (hello.FindAll(delegate(RoomsClass mmm){
                                return mmm.Permission == "Editor";
                            } ).Count > 0) {
                                myPermission = "Editor";
                            } else if (hello.FindAll(delegate(RoomsClass mmm){
                                return mmm.Permission == "Attendee";
                            } ).Count > 0) {
                                myPermission = "Attendee";
                            } else if (hello.FindAll(delegate(RoomsClass mmm){
                                return mmm.Permission == "Public";
                            } ).Count > 0) {
                                myPermission = "Public";
                            }

                            // True when any row for the room is Public, even if a stronger
                            // permission was chosen.
                            var isMyPermissionPublic = false;
                            if (hello.FindAll(delegate(RoomsClass mmm){
                                return mmm.Permission == "Public";
                            } ).Count > 0) {
                                isMyPermissionPublic = true;
                            } else {
                                isMyPermissionPublic = false;
                            }

                            var CanThisRoomShowHostButton = false;
                            if (myPermission == "Owner" || myPermission == "Editor" || myPermission == "Attendee") {
                                CanThisRoomShowHostButton = true; 
                            }

                            // Only the row that carries the chosen permission gets a button: mode
                            // 1 for public without host rights, 3 for public with host rights, 2
                            // for host rights only. Example: rows for ID 7 as Attendee, Public,
                            // Editor choose Editor, skip the first two rows and add mode 3 for the
                            // third.
                            if (room.Permission == myPermission)
                            {
                                if (isMyPermissionPublic && !CanThisRoomShowHostButton) {
                                    myLambdas.AddButton (room, index, 1);
                                    } else if (isMyPermissionPublic && CanThisRoomShowHostButton) {
                                        myLambdas.AddButton (room, index, 3);
                                    } else if (!isMyPermissionPublic && CanThisRoomShowHostButton) {
                                        myLambdas.AddButton (room, index, 2);
                                    }
                                    // Recording the ID here makes any later row with the same
                                    // chosen permission for this room skip at the usedUp check.
                                    usedUp.Add(room.ID);
                            } else
                            {
                                 Debug.Log("Skipping");
                                 skipCount++;
                            }
                            
                        } else if (room.Permission == "Public") {
                            // A room listed once gets mode 1 if it is Public and mode 2 for any
                            // other permission.
                            myLambdas.AddButton (room, index, 1);
                        } else {
                            myLambdas.AddButton (room, index, 2);
                        }
                  }
                }
                // index is the row's position in the reply, so skipped and null rows still advance
                // it.
                index++;
            }

            Debug.Log (myLambdas.ParentPanel.transform.childCount);

            // Both orientations use the same rule: the height is 700 per reply row, less the
            // larger of skipCount and usedUp.Count. Example: 3 rows for one room give (3 - 2) *
            // 700 = 700; 4 rooms listed once each give 4 * 700 = 2800.
            if (Screen.orientation == ScreenOrientation.LandscapeLeft) {
                if (skipCount > usedUp.Count) {
                    myLambdas.ParentPanel.sizeDelta = new Vector2 (0, (roomGotten.Count - skipCount) * 700);
                } else {
                    myLambdas.ParentPanel.sizeDelta = new Vector2 (0, (roomGotten.Count - usedUp.Count) * 700);
                }
            } else {
                Debug.Log ("RoomData: " + roomGotten.Count + "Added" + usedUp.Count);
                if (skipCount > usedUp.Count) {
                    myLambdas.ParentPanel.sizeDelta = new Vector2 (0, (roomGotten.Count - skipCount) * 700);
                } else {
                    myLambdas.ParentPanel.sizeDelta = new Vector2 (0, (roomGotten.Count - usedUp.Count) * 700);
                }
            }
            } else {
                // Only this branch shows noResults; the branch above hides it again on the next
                // successful list.
                myLambdas.ParentPanel.DetachChildren ();
                noResults.SetActive (true);
            }

            // Release the memory for the WWW object
            w.Dispose ();
            // Restores the scroll position saved under mainscroll; Search stores 1 there before a
            // new search, and this line reads it once the request has finished.
            myScrollBar.value = PlayerPrefs.GetFloat ("mainscroll");
            Debug.Log ("bar value" + myScrollBar.value);
            GetComponent<CanvasGroup>().alpha = 1;
            holdonWindow.Close ();
            includePublicHosts.interactable = true;
        }

        public void SetSearch() {
            newSearch = true;
        }

        /// <summary>
        /// Does nothing unless SetSearch ran since the last search. Otherwise it reloads the list
        /// and clears the flag.
        /// </summary>
        public void Search() {
            if (newSearch) {
                refreshRooms ();
                PlayerPrefs.SetFloat ("mainscroll", 1f);
                newSearch = false;
            }
        }

        public override void Show () {
            // Before showing, removes Temporary File Button objects, drops to quality level 2 at
            // 30 frames per second, leaves the Photon connection, unloads unused assets and clears
            // the joining flag.
            GameObject[] gos = GameObject.FindGameObjectsWithTag ("Temporary File Button");
                if (gos.Length > 0) {
                    foreach (GameObject file in gos) {
                        Destroy (file);
                    }
                }
            QualitySettings.SetQualityLevel (2);
            Application.targetFrameRate = 30;
            PhotonNetwork.Disconnect ();
            Resources.UnloadUnusedAssets ();
            PlayerPrefs.SetString ("joining", "false");
            gameObject.SetActive(true);
            // Records this window as the current one, then closes the room zoom and registration
            // windows if any are in the scene.
            PlayerPrefs.SetString (LoginSystem.Settings.windowName, LoginSystem.Settings.chooseRoomWindow);
            var roomZoom = FindObjectOfType<UIRoomZoom>();
            if (roomZoom != null) {
                roomZoom.Close();
            }
            var registration = FindObjectOfType<UIRegistration>();
            if (registration != null) {
                registration.Close();
            }

            base.Show();
            onStart++;
        }

        public void refreshRooms () {
            // Destroys existing Temporary Button objects, then requests the list with the current
            // toggle state and search text.
            GameObject[] gos = GameObject.FindGameObjectsWithTag("Temporary Button");
                if (gos.Length > 0) {
                    foreach (GameObject file in gos) {
                        Destroy (file);
                    }
                }
            refreshRoomsCount++;
            Debug.Log ("We just refreshed rooms again!!!   : " + refreshRoomsCount);
            StartCoroutine (GetRooms (includePublicHosts.isOn, searchText.text));
        }

        
        //Invoked when the edit mode is clicked for any individual list object
        public void LoginEditRoom () {
            LoginSystem.LoginSystemEditRoom ();
        }
        //Invoked when the host mode is clicked for any individual list object

        public void LoginStartHosting () {
            LoginSystem.LoginSystemToStartHosting ();
        }

        //Iinvoked when the create new room link is clicked

        public void LoginCreateNewRoom () {
            LoginSystem.LoginSystemToCreateRoom ();
        }

        //loads edit window

        public void GoToEditRoomWindow () {
            editWindow.Show ();
            Close ();
        }

        //loads InviteWindow

        public void LoginInviteWindow () {
            LoginSystem.LoginOpenInviteWindow ();
        }

        //loads create window

        public void GoToCreateNewRoom () {
            createRoomWindow.Show ();
            Close ();
        }

        public void setPublicToggle () {
            // Stores the toggle as True or False, the same text form Start writes.
            PlayerPrefs.SetString (LoginSystem.Settings.includePublicRoomsForHosting, includePublicHosts.isOn.ToString ());
        }
    }
}
