/*
 * Shows one selected room's details panel and fills it with a button per file stored for that
 * room. Show reads the room's name, host, description, visibility level and permission from
 * PlayerPrefs to pick which labels, panels and edit controls appear, then clears the file list and
 * starts getThumbnailsSQL. That coroutine resets four PlayerPrefs status keys, starts the four zip
 * download coroutines that advance those keys, and waits for each key to leave the Not Started and
 * Downloading states. It then asks the server for the room's file list, fetches missing thumbnails
 * over FTP, calls AddButton for each file and sizes the panels with ResizePanel. Each file row
 * sends description edits through EditMade and EditDone, which share three fields, and deletes
 * through deleteFile, which removes the thumbnail and the database row and then calls Show again
 * to rebuild the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Jallator.UIWidgets;
using Jallator.LoginSystem;
using ImageAndVideoPicker;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using UnityEngine.EventSystems;

namespace Jallator.LoginSystem
{
    /// <summary>
    /// Derives from UIWidget, so visibility comes from the base Show and Close; Show is overridden
    /// so the content is refreshed every time the panel opens.
    /// </summary>
    public class UIRoomZoom : UIWidget
    {
        /// <summary>
        /// Height is set by ResizePanel from the number of rows in ParentPanel plus extra space for
        /// the description and labels.
        /// </summary>
        [Header("Join or Host Reference")]
        [SerializeField]
        RectTransform mainSubPanel;
        /// <summary>
        /// Shown only when the room's first thumbnail exists on disk; whether it is active also
        /// selects which height formula ResizePanel uses.
        /// </summary>
        [SerializeField]
        Image screenShot1;
        [SerializeField]
        Text roomNameText;
        [SerializeField]
        Text hostNameText;
        [SerializeField]
        Button backButton;
        [SerializeField]
        Button editRoomButton;
        [SerializeField]
        Button startHostingPublicButton;
        [SerializeField]
        Button startHostingPrivateButton;
        /// <summary>
        /// Shown when the file-list request returns usable text and hidden when the request fails
        /// or returns 'false' or an empty body.
        /// </summary>
        [SerializeField]
        GameObject ContentLabel;
        [SerializeField]
        GameObject PublicPanel;
        [SerializeField]
        GameObject PrivatePanel;
        /// <summary>
        /// When this and PrivateLabel are both active, ResizePanel adds 100 to the outer panel
        /// height.
        /// </summary>
        [SerializeField]
        GameObject PublicLabel;
        [SerializeField]
        GameObject PrivateLabel;
        [SerializeField]
        GameObject PublicDivider;
        [SerializeField]
        GameObject PrivateDivider;
        /// <summary>
        /// Holds the per-file rows and addFileButton; its child count drives ResizePanel, and Show
        /// detaches all of its children before each rebuild.
        /// </summary>
        public RectTransform ParentPanel;
        /// <summary>
        /// Row template for each file; AddButton expects a fixed child layout inside it, described
        /// there.
        /// </summary>
        public GameObject prefabButton;

        [SerializeField]
        Button invitePublicButton;
        [SerializeField]
        Button invitePrivateButton;
        /// <summary>
        /// Hidden when the stored keywords are empty; when visible, ResizePanel adds 100 to the
        /// outer panel height.
        /// </summary>
        [SerializeField]
        Text roomDescription;
        [SerializeField]
        Scrollbar rectScroll;
        [SerializeField]
        ScrollRect panelScrollRect;
        [SerializeField]
        Toggle includePublicHosts;
        [SerializeField]
        InputField searchText;
        /// <summary>
        /// Index 0 opens room editing and any other index opens the invite window, through
        /// myDropdownValueChangedHandler.
        /// </summary>
        [SerializeField]
        Dropdown editOrGuests;
        [SerializeField]
        Dropdown baseRoom;
        [SerializeField]
        GameObject warningText;

        public LambdaButtons myLambdas;

        /// <summary>
        /// Counts how many times Show has run; it is only incremented.
        /// </summary>
        int onStart = 0;

        public Scrollbar myScrollBar;

        public UIRoom createRoomWindow;
        public UIWidget holdonWindow;
        public UIWidget holdonWindowLoadRoom;
        public UIChooseGuest chooseGuestWindow;
        public UIChooseRoom chooseRoomWindow;
        public UIEditRoomMenu editWindow;
        /// <summary>
        /// Visible only to Owner or Editor permissions in visibility levels 3 and 2, and moved to
        /// the end of ParentPanel after every rebuild so it follows the file rows.
        /// </summary>
        public GameObject addFileButton;
        public Toggle publicToggle;
        public GameObject chooseFileType;

        int getroomscount = 0;

        public bool tryMyStuff;

        public bool newSearch;

        int refreshRoomsCount = 0;

        public LaunchLobby launch;
        int comfailure = 0;
        /// <summary>
        /// These three fields are written by EditMade on every change in any row's description
        /// field and read by EditDone and UpdateDescriptionInternal; only the latest edit's file ID
        /// and text are kept.
        /// </summary>
        public bool editMade = false;
        int currentFileID = 0;
        string currentDescriptionText = "";

        /// <summary>
        /// Wires event names and UI controls to the navigation methods; the scrollbar is set to 1,
        /// the same value each rebuild restores.
        /// </summary>
        void Start()
        {
            EventHandler.Register("OnEditRoom", GoToEditRoomWindow);
            EventHandler.Register("OnStartHosting", GoToHostWindow);
            EventHandler.Register("OnInviteButtonClick", GoToInviteWindow);
            // The handler reads the dropdown's value when it changes, so choosing the
            // already-selected entry does nothing.
            editOrGuests.onValueChanged.AddListener(delegate
            {
                myDropdownValueChangedHandler(editOrGuests);
            });


            Debug.Log("hosting added!!!!!!!!!!!!!!!!!!!");
            startHostingPublicButton.onClick.AddListener(LoginStartHostingPublic);
            startHostingPrivateButton.onClick.AddListener(LoginStartHostingPrivate);
            invitePrivateButton.onClick.AddListener(LoginInviteWindow);

            Debug.Log("Hello????????");
            myScrollBar.value = 1;
        }
        /// <summary>
        /// A hold-on window that is still fully opaque (alpha exactly 1) is closed whenever this
        /// panel is enabled; windows at any other alpha are left as they are.
        /// </summary>
        void OnEnable()
        {
            if (holdonWindow.GetComponent<CanvasGroup>().alpha == 1)
            {
                holdonWindow.Close();
            }
            if (holdonWindowLoadRoom.GetComponent<CanvasGroup>().alpha == 1)
            {
                holdonWindowLoadRoom.Close();
            }
        }

        void myDropdownValueChangedHandler(Dropdown target)
        {
            if (target.value==0)
            {
                LoginEditRoom();
            }
            else
            {
                LoginInviteWindow();
            }
        }


        public void SetSearch()
        {
            newSearch = true;
        }


        /// <summary>
        /// Runs on every open: hides the room chooser by zeroing its alpha, fills the header texts
        /// from PlayerPrefs, picks the visible sections from the stored visibility level and
        /// permission, loads the header thumbnail, then clears the file list and starts rebuilding
        /// it asynchronously.
        /// </summary>
        public override void Show()
        {
            base.Show(); chooseRoomWindow.gameObject.GetComponent<CanvasGroup>().alpha = 0f;

            roomNameText.text = PlayerPrefs.GetString(LoginSystem.Settings.roomName);

            hostNameText.text = "Hosted by " + PlayerPrefs.GetString(LoginSystem.Settings.hostName);
            chooseFileType.SetActive(false);
            roomDescription.text = PlayerPrefs.GetString(LoginSystem.Settings.currentKeywords);
            
            if (roomDescription.text == string.Empty)
            {
                roomDescription.gameObject.SetActive(false);
            }
            else
            {
                roomDescription.gameObject.SetActive(true);
            }

            // Three values are handled: 3 shows both public and private sections, 2 only the
            // private one and 1 only the public one; any other value only logs and leaves every
            // section in the state it had before.
            int publicRoom = PlayerPrefs.GetInt(LoginSystem.Settings.publicPrivate);

            if (publicRoom == 3)
            {
                PublicLabel.SetActive(true);
                PublicPanel.SetActive(true);
                PublicDivider.SetActive(true);
                PrivateDivider.SetActive(true);
                // Permission is matched by substring, so any stored text containing 'Owner' or
                // 'Editor' unlocks inviting, editing and adding files.
                if (PlayerPrefs.GetString(LoginSystem.Settings.roomPermission).Contains("Owner") ||
                    PlayerPrefs.GetString(LoginSystem.Settings.roomPermission).Contains("Editor"))
                {

                    PrivateLabel.SetActive(true);
                    PrivatePanel.SetActive(true);
                    invitePrivateButton.gameObject.SetActive(true);
                    editRoomButton.gameObject.SetActive(true);
                    addFileButton.SetActive(true);
                    addFileButton.transform.position = new Vector3(addFileButton.transform.position.x, addFileButton.transform.position.y , 0);
                }
                else if (PlayerPrefs.GetString(LoginSystem.Settings.roomPermission).Contains("Attendee"))
                {
                    // Attendees see the private section but none of the inviting, editing or
                    // adding controls.
                    PrivateLabel.SetActive(true);
                    PrivatePanel.SetActive(true);
                    editRoomButton.gameObject.SetActive(false);
                    addFileButton.SetActive(false);
                    invitePrivateButton.gameObject.SetActive(false);
                    editRoomButton.gameObject.SetActive(false);
                    addFileButton.SetActive(false);
                }
                else
                {
                    // Any other permission text only hides the edit and add buttons; the private
                    // label, private panel and invite button keep whatever state they had.
                    editRoomButton.gameObject.SetActive(false);
                    addFileButton.SetActive(false);
                }
                // The label shows the raw permission string on its second line, for example
                // 'Private Room' followed by a line with 'Editor'.
                PrivateLabel.GetComponent<Text>().text = "Private Room\n"+PlayerPrefs.GetString(LoginSystem.Settings.roomPermission); 
				publicToggle.isOn = true;
			}
            else if (publicRoom == 2)
            {
                // Level 2 turns the public toggle off and hides the public section and its
                // divider.
                publicToggle.isOn = false;
                PublicPanel.SetActive(false);
                PublicLabel.SetActive(false);
                if (PlayerPrefs.GetString(LoginSystem.Settings.roomPermission).Contains("Owner")||
                    PlayerPrefs.GetString(LoginSystem.Settings.roomPermission).Contains("Editor"))
                {
                    PrivateLabel.SetActive(true);
                    PrivatePanel.SetActive(true);
                    invitePrivateButton.gameObject.SetActive(true);
                    editRoomButton.gameObject.SetActive(true);

					addFileButton.transform.position = new Vector3(addFileButton.transform.position.x, addFileButton.transform.position.y, 0);
					addFileButton.SetActive(true);
                }
                else if (PlayerPrefs.GetString(LoginSystem.Settings.roomPermission).Contains("Attendee"))
                {
                    invitePrivateButton.gameObject.SetActive(false);
                    editRoomButton.gameObject.SetActive(false);
                    addFileButton.SetActive(false);
				}
                else
                {
                    editRoomButton.gameObject.SetActive(false);
					addFileButton.SetActive(false);
				}
                PrivateLabel.GetComponent<Text>().text = "Private Room\n"+PlayerPrefs.GetString(LoginSystem.Settings.roomPermission);
                PublicDivider.SetActive(false);
                PrivateDivider.SetActive(true);
            }
            else if (publicRoom == 1)
            {
                // Public-only rooms hide the private section, the edit button and the add button.
                publicToggle.isOn = true;
                PublicLabel.SetActive(true);
                PublicPanel.SetActive(true);
                PrivateLabel.SetActive(false);
                PrivatePanel.SetActive(false);
                editRoomButton.gameObject.SetActive(false);
                PublicDivider.SetActive(true);
                PrivateDivider.SetActive(false);
				addFileButton.SetActive(false);
			}
            else
            {
                Debug.Log("OOOPS in permissions on add button");
            }
            // The header image path is built by plain concatenation: for room 42 it is propsLocal
            // followed by '42/', photosLocalThumbnails, '/', and the stored thumb1 name, so
            // propsLocal has to end with a separator for this to match the folders the downloads
            // write to.
            if (File.Exists(LoginSystem.Settings.propsLocal + PlayerPrefs.GetInt(LoginSystem.Settings.roomID) +
                "/" + LoginSystem.Settings.photosLocalThumbnails + "/" + PlayerPrefs.GetString(LoginSystem.Settings.thumb1)))
            {
                screenShot1.gameObject.SetActive(true);

                Sprite screenShot1Sprite = IMG2Sprite.instance.LoadNewSprite(LoginSystem.Settings.propsLocal + PlayerPrefs.GetInt(LoginSystem.Settings.roomID) +
                "/" + LoginSystem.Settings.photosLocalThumbnails + "/" + PlayerPrefs.GetString(LoginSystem.Settings.thumb1), 100);
                screenShot1.sprite = screenShot1Sprite;
            }
            else
            {
                screenShot1.gameObject.SetActive(false);
            }
            if (warningText.GetActive())
            {
                warningText.SetActive(false);
            }
            // Only the caption text is replaced; the dropdown's selected index is not changed.
            baseRoom.captionText.text = PlayerPrefs.GetString(LoginSystem.Settings.baseRoom);

            // DetachChildren unparents every row and the add button, so the rebuild starts from an
            // empty container and getThumbnailsSQL reparents addFileButton after the new rows.
            ParentPanel.DetachChildren();
            StartCoroutine(getThumbnailsSQL());


            myScrollBar.value = 1;

            onStart = onStart + 1;
			Debug.Log("Refresh ButtonSize");
			addFileButton.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        }

        public void LoginEditRoom()
        {
            LoginSystem.LoginSystemEditRoom();
        }
        public void LoginStartHostingPublic()
        {
            
            // Stores the join key as '1.', hostID, roomID and roomName joined by dots, e.g. host
            // 7, room 42 and name 'Lab' give '1.7.42.Lab', before LoginSystem starts hosting; the
            // private variant below differs only in the leading '0.'.
            PlayerPrefs.SetString(LoginSystem.Settings.roomIDToJoin,"1." + PlayerPrefs.GetInt(LoginSystem.Settings.hostID) + "." + PlayerPrefs.GetInt(LoginSystem.Settings.roomID) + "." + PlayerPrefs.GetString(LoginSystem.Settings.roomName));
            LoginSystem.LoginSystemToStartHosting();
        }

        public void LoginStartHostingPrivate()
        {
            PlayerPrefs.SetString(LoginSystem.Settings.roomIDToJoin, "0." + PlayerPrefs.GetInt(LoginSystem.Settings.hostID) + "." + PlayerPrefs.GetInt(LoginSystem.Settings.roomID) + "." + PlayerPrefs.GetString(LoginSystem.Settings.roomName));
            LoginSystem.LoginSystemToStartHosting();
        }


        /// <summary>
        /// The edit menu is shown before this panel closes.
        /// </summary>
        public void GoToEditRoomWindow()
        {
            editWindow.Show();
            Close();
        }
        public void LoginInviteWindow()
        {
            LoginSystem.LoginOpenInviteWindow(); 
        }

        

        /// <summary>
        /// Registered for the OnStartHosting event in Start; JoinRoom runs as a coroutine so its
        /// delay can pass.
        /// </summary>
        public void GoToHostWindow()
        {
			Debug.Log("Launch");
			StartCoroutine(JoinRoom());
        }
        /// <summary>
        /// Hides this panel by alpha only, closes the load-room hold window, waits 0.2 seconds of
        /// scaled time, then calls launch.Launcher and closes the general hold window; a time scale
        /// of zero would keep it waiting.
        /// </summary>
        public IEnumerator JoinRoom()
        {
			gameObject.GetComponent<CanvasGroup>().alpha = 0;

            Debug.Log("Join Room!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            holdonWindowLoadRoom.Close();
            yield return new WaitForSeconds(.2f);
            launch.Launcher();

            holdonWindow.Close();
        }
        public void GoToInviteWindow()
        {
			// Zeroing the alpha hides this panel without deactivating it; getThumbnailsSQL sets
			// the alpha back to 1 on the next rebuild.
			GetComponent<CanvasGroup>().alpha = 0; 
            chooseGuestWindow.Show();
        }

		public void setPublicToggle()
		{
			// Stores the toggle as bool.ToString text, so the value is 'True' or 'False'.
			PlayerPrefs.SetString(LoginSystem.Settings.includePublicRoomsForHosting, includePublicHosts.isOn.ToString());
		}

        /// <summary>
        /// Posts the invite fields plus the stored account key to invite.php under serverAddress
        /// and polls once per frame until the request is done; it only logs the error and the
        /// response text, and the caller gets no result back.
        /// </summary>
        IEnumerator Invite(Int32 hostID, string hostName, Int32 roomID, string email, string nickName)
        {
            WWWForm newForm = new WWWForm();
            newForm.AddField("hostID", hostID);
            newForm.AddField("hostName", hostName);
            newForm.AddField("roomID", roomID);
            newForm.AddField("email", email);
            newForm.AddField("nickname", nickName);
            newForm.AddField("accountID", PlayerPrefs.GetString(LoginSystem.Settings.accountKey));

            WWW w = new WWW(LoginSystem.Settings.serverAddress + "/invite.php", newForm);
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }

            if (w.error != null)
            {
                Debug.LogError(w.error);
            }
            Debug.Log(w.text);
        }
        /// <summary>
        /// Refreshes the room's photo zip and extracts it, guarded by the 'Photos' status key; it
        /// acts only when that key is 'Not Started' and writes 'Finished Downloading' at the end of
        /// the guarded block, which is what getThumbnailsSQL waits for.
        /// </summary>
        public IEnumerator downloadPhotoZip()
        {

            string roomFolder = (Path.Combine(LoginSystem.Settings.propsLocal, PlayerPrefs.GetInt(LoginSystem.Settings.roomID).ToString()));
            string typeFolder = Path.Combine(roomFolder, LoginSystem.Settings.photosLocal);
            string directoryToWrite = Path.Combine((Path.Combine(LoginSystem.Settings.propsLocal, PlayerPrefs.GetInt(LoginSystem.Settings.roomID)
                .ToString()) + "/"), LoginSystem.Settings.photosLocal);
            string directoryToRead = Path.Combine((Path.Combine(LoginSystem.Settings.uploadLocation, PlayerPrefs.GetInt(LoginSystem.Settings.roomID)
                .ToString() + "/")), LoginSystem.Settings.photosLocal);



            // Any other value of the key, such as 'Downloading' from a run already in progress,
            // makes the method do nothing, so a second start during a download does not fetch the
            // zip again.
            if (PlayerPrefs.GetString("Photos") == "Not Started")
            {
                PlayerPrefs.SetString("Photos", "Downloading");
                string zipWrite = Path.Combine(directoryToWrite, "zipfile.zip");
                // A zero-byte zip is deleted first so that it counts as missing and is fetched
                // again.
                if (File.Exists(zipWrite) && new FileInfo(zipWrite).Length == 0) //if zero bytes
                {
                    File.Delete(zipWrite);
                }
                ftp newFTP = LoginSystem.Settings.NewFtpClient();

                // The server file's creation time is compared with the local last-write time: with
                // the server at 10:00 and the local copy at 09:00 the local zip is deleted and
                // fetched again; with the local copy at 11:00 it is kept and not extracted again.
                DateTime onlineDate = newFTP.getFileCreatedDateTime(Path.Combine(directoryToRead, "zipfile.zip"));

                Debug.Log("Zipfile Date " + onlineDate);
                if (File.Exists(zipWrite))
                {
                    DateTime localWrite = File.GetLastWriteTime(zipWrite);
                    Debug.Log("Last Local Write for " + zipWrite + " " + localWrite);

                    if (onlineDate > localWrite) //delete local and redownload
                    {
                        File.Delete(zipWrite);
                    }
                }
                if (!File.Exists(zipWrite))
                {

                    if (newFTP != null)
                    {
                        newFTP.status = 0;
                    }
                    newFTP.download(Path.Combine(directoryToRead, "zipfile.zip"), zipWrite);
                    // The FTP client reports completion by setting status to 3, and the coroutine
                    // yields one frame at a time until then; a download that never reaches 3
                    // leaves the key at Downloading and keeps getThumbnailsSQL waiting.
                    while (newFTP.status != 3)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    // A zero-byte result is discarded instead of extracted; any non-empty zip is
                    // unpacked into the folder it was written to.
                    if (File.Exists(zipWrite) && new FileInfo(zipWrite).Length == 0) //if zero bytes
                    {
                        File.Delete(zipWrite);
                    }
                    else if (File.Exists(zipWrite))
                    {
                        int[] my1d = new int[1000];
                        lzip.decompress_File(zipWrite,
                            directoryToWrite, my1d, null, null);
                    }
                }
                PlayerPrefs.SetString("Photos", "Finished Downloading");
            }
        }
        /// <summary>
        /// Follows downloadPhotoZip for the 360 photo folder under the 'Photos360' key, with one
        /// more rule: when the server date equals the fixed date tested here, neither the freshness
        /// check nor the download runs, an existing local zip is kept as is, and the key still
        /// becomes 'Finished Downloading'.
        /// </summary>
        public IEnumerator downloadSphereZip()
        {
            ftp newFTP = LoginSystem.Settings.NewFtpClient();
            string directoryToWrite = Path.Combine((Path.Combine(LoginSystem.Settings.propsLocal, PlayerPrefs.GetInt(LoginSystem.Settings.roomID)
               .ToString()) + "/"), LoginSystem.Settings.photos360MonoLocal);
            string directoryToRead = Path.Combine((Path.Combine(LoginSystem.Settings.uploadLocation, PlayerPrefs.GetInt(LoginSystem.Settings.roomID)
                .ToString() + "/")), LoginSystem.Settings.photos360MonoLocal);



            if (PlayerPrefs.GetString("Photos360") == "Not Started")
            {
                PlayerPrefs.SetString("Photos360", "Downloading");
                string zipWrite = Path.Combine(directoryToWrite, "zipfile.zip");

                if (File.Exists(zipWrite) && new FileInfo(zipWrite).Length == 0) //if zero bytes
                {
                    File.Delete(zipWrite);
                }
                DateTime onlineDate = newFTP.getFileCreatedDateTime(Path.Combine(directoryToRead, "zipfile.zip"));

                Debug.Log("Zipfile Date " + onlineDate);

                if (File.Exists(zipWrite) && onlineDate!=new DateTime(2008,3,28))
                {
                    DateTime localWrite = File.GetLastWriteTime(zipWrite);
                    Debug.Log("Last Local Write for " + zipWrite + " " + localWrite);

                    if (onlineDate > localWrite) //delete local and redownload
                    {
                        File.Delete(zipWrite);
                    }
                }
                if (!File.Exists(zipWrite) && onlineDate != new DateTime(2008, 3, 28))
                {

                    if (newFTP != null)
                    {
                        newFTP.status = 0;
                    }
                    newFTP.download(Path.Combine(directoryToRead, "zipfile.zip"), zipWrite);
                    while (newFTP.status != 3)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    if (File.Exists(zipWrite) && new FileInfo(zipWrite).Length == 0) //if zero bytes
                    {
                        File.Delete(zipWrite);
                    }
                    else if (File.Exists(zipWrite))
                    {
                        int[] my1d = new int[1000];
                        lzip.decompress_File(zipWrite,
                            directoryToWrite, my1d, null, null);
                    }

                }
                PlayerPrefs.SetString("Photos360", "Finished Downloading");
            }
        }
		/// <summary>
		/// Same rules as downloadSphereZip for the PDF folder under the 'PDFs' key; the download
		/// itself uses a second FTP client created just before it, not the one that queried the
		/// date.
		/// </summary>
		public IEnumerator downloadPDFZip()
		{
            ftp newFTP = LoginSystem.Settings.NewFtpClient();
            string directoryToWrite = Path.Combine((Path.Combine(LoginSystem.Settings.propsLocal, PlayerPrefs.GetInt(LoginSystem.Settings.roomID)
               .ToString()) + "/"), LoginSystem.Settings.pdfsLocal);
            string directoryToRead = Path.Combine((Path.Combine(LoginSystem.Settings.uploadLocation, PlayerPrefs.GetInt(LoginSystem.Settings.roomID)
                .ToString() + "/")), LoginSystem.Settings.pdfsLocal);
            if (PlayerPrefs.GetString("PDFs") == "Not Started")
            {
                PlayerPrefs.SetString("PDFs", "Downloading");
                string zipWrite = Path.Combine(directoryToWrite, "zipfile.zip");

                if (File.Exists(zipWrite) && new FileInfo(zipWrite).Length == 0) //if zero bytes
                {
                    File.Delete(zipWrite);
                }
                DateTime onlineDate = newFTP.getFileCreatedDateTime(Path.Combine(directoryToRead, "zipfile.zip"));

                Debug.Log("Zipfile Date " + onlineDate);

                if (File.Exists(zipWrite) && onlineDate!=new DateTime(2008,3,28))
                {
                    DateTime localWrite = File.GetLastWriteTime(zipWrite);
                    Debug.Log("Last Local Write for " + zipWrite + " " + localWrite);

                    if (onlineDate > localWrite) //delete local and redownload
                    {
                        File.Delete(zipWrite);
                    }
                }
                if (!File.Exists(zipWrite) && onlineDate != new DateTime(2008, 3, 28))
				{
					newFTP = LoginSystem.Settings.NewFtpClient();


                    if (newFTP != null)
                    {
                        newFTP.status = 0;
                    }
                    newFTP.download(Path.Combine(directoryToRead, "zipfile.zip"), zipWrite);
                    while (newFTP.status != 3)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    if (File.Exists(zipWrite) && new FileInfo(zipWrite).Length == 0) //if zero bytes
                    {
                        File.Delete(zipWrite);
                    }
                    else if (File.Exists(zipWrite))
                    {
                        int[] my1d = new int[1000];
                        lzip.decompress_File(zipWrite,
                            directoryToWrite, my1d, null, null);
					}

                }
                PlayerPrefs.SetString("PDFs", "Finished Downloading");
            }
		}
		/// <summary>
		/// Same rules as downloadPDFZip for the OBJ folder under the 'OBJs' key, again with a fresh
		/// FTP client for the download.
		/// </summary>
		public IEnumerator downloadOBJZip()
		{
            ftp newFTP = LoginSystem.Settings.NewFtpClient();
            string directoryToWrite = Path.Combine((Path.Combine(LoginSystem.Settings.propsLocal, PlayerPrefs.GetInt(LoginSystem.Settings.roomID)
               .ToString())), LoginSystem.Settings.objLocal);
            string directoryToRead = Path.Combine((Path.Combine(LoginSystem.Settings.uploadLocation, PlayerPrefs.GetInt(LoginSystem.Settings.roomID)
                .ToString() + "/")), LoginSystem.Settings.objLocal);
            if (PlayerPrefs.GetString("OBJs") == "Not Started")
            {
                PlayerPrefs.SetString("OBJs", "Downloading");
                string zipWrite = Path.Combine(directoryToWrite, "zipfile.zip");

                if (File.Exists(zipWrite) && new FileInfo(zipWrite).Length == 0) //if zero bytes
                {
                    File.Delete(zipWrite);
                }
                DateTime onlineDate = newFTP.getFileCreatedDateTime(Path.Combine(directoryToRead, "zipfile.zip"));

                Debug.Log("Zipfile Date " + onlineDate);

                if (File.Exists(zipWrite) && onlineDate!= new DateTime(2008,3,28))
                {
                    DateTime localWrite = File.GetLastWriteTime(zipWrite);
                    Debug.Log("Last Local Write for " + zipWrite + " " + localWrite);

                    if (onlineDate > localWrite) //delete local and redownload
                    {
                        File.Delete(zipWrite);
                    }
                }
                if (!File.Exists(zipWrite) && onlineDate != new DateTime(2008, 3, 28))
				{
					newFTP = LoginSystem.Settings.NewFtpClient();


                    if (newFTP != null)
                    {
                        newFTP.status = 0;
                    }
                    newFTP.download(Path.Combine(directoryToRead, "zipfile.zip"), zipWrite);
                    while (newFTP.status != 3)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    if (File.Exists(zipWrite) && new FileInfo(zipWrite).Length == 0) //if zero bytes
                    {
                        File.Delete(zipWrite);
                    }
                    else if (File.Exists(zipWrite))
                    {
                        int[] my1d = new int[1000];
                        lzip.decompress_File(zipWrite,
                            directoryToWrite, my1d, null, null);
					}

                }
                PlayerPrefs.SetString("OBJs", "Finished Downloading");
            }
		}

        /// <summary>
        /// Starts the four downloads side by side; each coroutine runs synchronously until its
        /// first yield and sets its key to 'Downloading' before that yield, so getThumbnailsSQL's
        /// waits see the keys already advancing.
        /// </summary>
        public void startDownloads()
        {
            StartCoroutine(downloadOBJZip());
            StartCoroutine(downloadPDFZip());
            StartCoroutine(downloadPhotoZip());
            StartCoroutine(downloadSphereZip());           
        }
        /// <summary>
        /// Resetting all four keys to 'Not Started' lets the downloads run again on every Show;
        /// without it, a key left at 'Finished Downloading' by an earlier visit would make that
        /// download skip for the current room.
        /// </summary>
        public IEnumerator getThumbnailsSQL()
        {
            PlayerPrefs.SetString("Photos", "Not Started");
            PlayerPrefs.SetString("OBJs", "Not Started");
            PlayerPrefs.SetString("PDFs", "Not Started");
            PlayerPrefs.SetString("Photos360", "Not Started");
            startDownloads();

            // The four waits run one after another, but the downloads run at the same time, so the
            // total wait is set by the slowest one; each loop ends once its key holds anything
            // other than 'Downloading' or 'Not Started'.
            while (PlayerPrefs.GetString("Photos") == "Downloading" || PlayerPrefs.GetString("Photos") == "Not Started")
            {
                Debug.Log("Waiting for download");
                yield return new WaitForEndOfFrame();
            }
            while (PlayerPrefs.GetString("OBJs") == "Downloading" || PlayerPrefs.GetString("OBJs") == "Not Started")
            {
                Debug.Log("Waiting for download");
                yield return new WaitForEndOfFrame();
            }
            while (PlayerPrefs.GetString("PDFs") == "Downloading" || PlayerPrefs.GetString("PDFs") == "Not Started")
            {
                Debug.Log("Waiting for download");
                yield return new WaitForEndOfFrame();
            }
            while (PlayerPrefs.GetString("Photos360") == "Downloading" || PlayerPrefs.GetString("Photos360") == "Not Started")
            {
                Debug.Log("Waiting for download");
                yield return new WaitForEndOfFrame();
            }
            Debug.Log("where is hold on room?");
             // Requests the file records of the current room by posting its ID to
             // getFilesForRoomPHP.
             WWWForm newForm = new WWWForm();
             newForm.AddField("roomID", PlayerPrefs.GetInt(LoginSystem.Settings.roomID));


             WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.getFilesForRoomPHP, newForm);
             while (!w.isDone) 
              {
                   yield return new WaitForEndOfFrame();
              }

             if (w.error != null)
             {
                 Debug.LogError(w.error);
             }
            Debug.Log(w.text);
            // A transport error, the literal text 'false' or an empty body all take the no-files
            // branch, which hides ContentLabel; otherwise the body is parsed as a JSON array of
            // FileClass records, and null entries are skipped.
            if (w.error == null && w.text != "false" && w.text.Length > 0)
             {
                List<FileClass> fileData = JsonConvert.DeserializeObject<List<FileClass>>(w.text);
             Debug.Log(fileData.ToString());
             string folderLocal = "Thumbnails";
            foreach (FileClass file in fileData)
            {
                if (file != null)
                {
                    // The server folder uses each record's own RoomID while the local folder uses
                    // the current room from PlayerPrefs; Type 0 to 3 selects the photo, 360 photo,
                    // PDF or OBJ folder, and any other type leaves both paths at the room root
                    // before the thumbnail subfolder is added.
                    string directoryToSearch = Path.Combine(LoginSystem.Settings.uploadLocation, file.RoomID.ToString() + "/");
                    string directoryToWrite = Path.Combine(LoginSystem.Settings.propsLocal, PlayerPrefs.GetInt(LoginSystem.Settings.roomID) + "/");
                    if (file.Type == 0)
                    {
                        directoryToSearch = Path.Combine(directoryToSearch, LoginSystem.Settings.photosLocal);
                        directoryToWrite = Path.Combine(directoryToWrite, LoginSystem.Settings.photosLocal);
                    }
                    else if (file.Type == 1)
                    {
                        directoryToSearch = Path.Combine(directoryToSearch, LoginSystem.Settings.photos360MonoLocal);
                        directoryToWrite = Path.Combine(directoryToWrite, LoginSystem.Settings.photos360MonoLocal);
                    }
                    else if (file.Type == 2)
                    {
                        directoryToSearch = Path.Combine(directoryToSearch, LoginSystem.Settings.pdfsLocal);
                        directoryToWrite = Path.Combine(directoryToWrite, LoginSystem.Settings.pdfsLocal);
                    }
                    else if (file.Type == 3)
                    {
                        directoryToSearch = Path.Combine(directoryToSearch, LoginSystem.Settings.objLocal);
                        directoryToWrite = Path.Combine(directoryToWrite, LoginSystem.Settings.objLocal);
                    }
                    directoryToSearch = Path.Combine(directoryToSearch, LoginSystem.Settings.thumbNailDirectoryName);
                    directoryToWrite = Path.Combine(directoryToWrite, LoginSystem.Settings.thumbNailDirectoryName);
                    string mystring = LoginSystem.Settings.photosLocalThumbnails;
                    // The server-supplied thumbnail name is checked before any folder is created
                    // or file written: a name such as '../x.png' resolves outside the thumbnail
                    // folder, so the record is skipped with a warning and gets no row.
                    if (!IsInsideFolder(directoryToWrite, Path.Combine(directoryToWrite, file.ThumbnailFilename)))
                    {
                        Debug.LogWarning("Skipping thumbnail outside room folder: " + file.ThumbnailFilename);
                        continue;
                    }
                    if (!Directory.Exists(directoryToWrite))
                    {
                        Directory.CreateDirectory(directoryToWrite); Debug.Log("creating :" + directoryToWrite);
                    }
                    // Only missing thumbnails are fetched, each with its own FTP client and
                    // awaited before the next record, so thumbnails download one at a time; the
                    // server path joins the folder and file name by plain concatenation.
                    if (!File.Exists(Path.Combine(directoryToWrite, file.ThumbnailFilename)))
                    {
                        Debug.Log("downloading :" + directoryToSearch + file.ThumbnailFilename);

                        ftp newFTP = LoginSystem.Settings.NewFtpClient();


                        newFTP.status = 0;
                        newFTP.download(directoryToSearch + file.ThumbnailFilename,
                            Path.Combine(directoryToWrite, file.ThumbnailFilename));

                        while (newFTP.status != 3)
                        {
                            yield return new WaitForEndOfFrame();
                        }
                    }
                    // Also waits on thumbnails that were already present, so AddButton loads the
                    // image only after FileLocked stops reporting the file as locked.
                    while (FileLocked.IsFileLocked(Path.Combine(directoryToWrite, file.ThumbnailFilename)))
                    {
                        Debug.Log("Waiting for unlock of file");
                        yield return new WaitForEndOfFrame();
                    }
                    Debug.Log("Adding Button for File");
                    AddButton(file.ThumbnailFilename, "Standard Picture", file.PageNumber, file);
                }
			}

            ContentLabel.SetActive(true);


            }
            else
            {
                ContentLabel.SetActive(false);
                Debug.Log(w.text);

            }
            // After the list is built, the scroll position is reset, the panel heights are
            // recomputed from the new row count, the hold window is closed and addFileButton is
            // reparented so it sits after the rows; the alpha of 1 makes the panel visible again
            // after JoinRoom, GoToInviteWindow or deleteFileSQL set it to 0.
            myScrollBar.value = 1;
            w.Dispose();
            Debug.Log("closing");
            ResizePanel();
            holdonWindow.Close();
			Debug.Log("Refresh ButtonSize");
			addFileButton.transform.SetParent(ParentPanel, false);
			addFileButton.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            GetComponent<CanvasGroup>().alpha = 1;

		}

		/// <summary>
		/// Treats a file as locked when opening it for exclusive reading throws an IOException,
		/// which also covers a file that doesn't exist; the finally block closes the stream, so the
		/// check leaves no handle open.
		/// </summary>
		protected virtual bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }

        /// <summary>
        /// Both paths are made absolute so '..' parts are resolved, and a separator is appended to
        /// the base so that a sibling with the same prefix does not match: with base '/r/Thumbs',
        /// '/r/Thumbs/a.png' passes, '/r/ThumbsOld/a.png' and '/r/x.png' fail; the ordinal
        /// comparison is case-sensitive.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string candidate)
        {
            string fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(candidate);
            return fullPath.StartsWith(fullBase, StringComparison.Ordinal);
        }

        /// <summary>
        /// Heights grow by 75 per row for ParentPanel and by 475 per row for mainSubPanel, plus 100
        /// each for a visible description and for both labels being visible; with a screenshot, 4
        /// rows and both extras give 4*75+700 = 1000 and 4*475+1000+200 = 3100, without one
        /// 4*75+500 = 800 and 4*475+550+200 = 2650. In the rebuild path addFileButton is parented
        /// only after this call, so the count is the rows added since Show detached the children.
        /// </summary>
        public void ResizePanel()
        {
            if (screenShot1.IsActive())
            {
                int textSize = 0;
                if (roomDescription.gameObject.GetActive())
                {
                    textSize = textSize + 100;
                }
                if (PrivateLabel.GetActive() && PublicLabel.GetActive())
                {
                    textSize = textSize + 100;
                }
                ParentPanel.sizeDelta = new Vector2(0, ParentPanel.transform.childCount * 75 + 700);
                mainSubPanel.sizeDelta = new Vector2(0, ParentPanel.transform.childCount * 475 + 1000 + textSize);
            }
            else
            {
                int textSize = 0;
                if (roomDescription.gameObject.GetActive())
                {
                    textSize = textSize + 100;
                }
                if (PrivateLabel.GetActive() && PublicLabel.GetActive())
                {
                    textSize = textSize + 100;
                }

                ParentPanel.sizeDelta = new Vector2(0, ParentPanel.transform.childCount * 75 + 500);
                mainSubPanel.sizeDelta = new Vector2(0, ParentPanel.transform.childCount * 475 + 550 + textSize);
            }
        }

        /// <summary>
        /// Builds one file row from prefabButton, which must have a first child whose first three
        /// children hold two Texts and an Image, a deep child named 'Text', a
        /// 'FileDescriptionInput' child with an InputField and a 'Delete' child with a Button; the
        /// 'Temporary File Button' tag must be defined in the project or Unity throws when it is
        /// assigned.
        /// </summary>
        public void AddButton(string fileName, string fileTypeSelected, int pageNumber, FileClass inFile)
        {

            GameObject goButton = Instantiate(prefabButton);
            goButton.tag = "Temporary File Button";

            Text FT = goButton.transform.GetChild(0).GetChild(0).GetComponent<Text>();
            Text PG = goButton.transform.GetChild(0).GetChild(1).GetComponent<Text>();
            Image NI = goButton.transform.GetChild(0).GetChild(2).GetComponent<Image>();
            Text t1 = goButton.transform.FindDeepChild("Text").gameObject.GetComponent<Text>();
            Button b = goButton.GetComponent<Button>();
            Text descriptionText = goButton.transform.FindDeepChild("Text").gameObject.GetComponent<Text>();
            GameObject descriptionInput = UnityUtility.FindChild(goButton, "FileDescriptionInput", true);
            InputField myInputField = descriptionInput.GetComponent<InputField>();
            GameObject deleteButton = UnityUtility.FindChild(goButton, "Delete", true);
            Button deleteButtonButton = deleteButton.GetComponent<Button>();

            goButton.gameObject.tag = "Temporary File Button";
            goButton.transform.SetParent(ParentPanel, false);
            goButton.transform.localScale = new Vector3(1, 1, 1);

            // The local thumbnail folder is rebuilt with the same Type-to-folder mapping
            // getThumbnailsSQL used to download it, so the two mappings have to stay matched or
            // the sprite is loaded from a path with no file.
            string truncFileName = LoginUtilityFunctions.GetFileName(fileName);
            FT.text = truncFileName;
            string folderLocal = Path.Combine(LoginSystem.Settings.propsLocal, PlayerPrefs.GetInt(LoginSystem.Settings.roomID).ToString());
            if (inFile.Type == 0)
            {
                folderLocal = Path.Combine(folderLocal, LoginSystem.Settings.photosLocal);
            }
            else if (inFile.Type == 1)
            {
                folderLocal = Path.Combine(folderLocal, LoginSystem.Settings.photos360MonoLocal);

            }
            else if (inFile.Type == 2)
            {
                folderLocal = Path.Combine(folderLocal, LoginSystem.Settings.pdfsLocal);

            }
            else if (inFile.Type == 3)
            {
                folderLocal = Path.Combine(folderLocal, LoginSystem.Settings.objLocal);
            }
            folderLocal = Path.Combine(folderLocal, LoginSystem.Settings.thumbNailDirectoryName);
			PG.text = pageNumber.ToString();
            NI.sprite = IMG2Sprite.instance.LoadNewSprite(Path.Combine(folderLocal, inFile.ThumbnailFilename), 200);
            // A stored description is shown as is; without one, the name with its last four
            // characters dropped is used, e.g. 'holiday.jpg' shows 'holiday' to attendees and
            // 'Empty description for : holiday' to owners and editors.
            if (inFile.FileDescription != null && inFile.FileDescription != string.Empty)
            {
                descriptionText.text = inFile.FileDescription;
            }
            else
            {
				if (PlayerPrefs.GetString(LoginSystem.Settings.roomPermission).Contains("Owner")||
					PlayerPrefs.GetString(LoginSystem.Settings.roomPermission).Contains("Editor"))
				{
					 descriptionText.text = "Empty description for : "+truncFileName.Substring(0,truncFileName.Length-4);
				}
				else
				{
					descriptionText.text = truncFileName.Substring(0, truncFileName.Length - 4);
				}
                   
                // PDF rows get their page number added only in this fallback, e.g. 'report'
                // followed by a line with 'Page 3'.
                if (inFile.Type == 2)
                {
                    descriptionText.text = descriptionText.text + "\nPage " + inFile.PageNumber;
                }
            }

            // Each listener captures this row's FileClass and InputField, so every row reports its
            // own file to the shared edit fields and to deleteFile.
            myInputField.onValueChanged.AddListener(delegate { EditMade(inFile, myInputField.text); });
            myInputField.onEndEdit.AddListener(delegate { EditDone(inFile, goButton); });
            deleteButtonButton.onClick.AddListener(() => deleteFile(inFile));
            b.tag = "Temporary File Button";
        }

        /// <summary>
        /// Called on every change to the text, so currentDescriptionText holds the latest full text
        /// and currentFileID the last file typed in.
        /// </summary>
        public void EditMade(FileClass inFile, string textIN)
        {
            editMade = true;
            currentFileID = inFile.ID;
            currentDescriptionText = textIN;
            Debug.Log("Edit done mookie!!");
        }
        /// <summary>
        /// Both arguments are ignored and the shared fields are used instead; leaving a field
        /// without typing sends nothing because editMade is still false.
        /// </summary>
        public void EditDone(FileClass inFile, GameObject buttonClicked)
        {
            if (editMade)
            {
                StartCoroutine(UpdateDescriptionInternal());

            }
            editMade = false;
        }

        /// <summary>
        /// The form is built from currentFileID and currentDescriptionText before the first yield,
        /// so edits made while the request is in flight go into a later request, not this one; null
        /// and empty text both send an empty description.
        /// </summary>
        public IEnumerator UpdateDescriptionInternal()
        {

            Debug.Log("where is hold on room?");
            WWWForm newForm = new WWWForm();
            newForm.AddField("fileID", currentFileID);
            if (currentDescriptionText == null || currentDescriptionText.Length == 0)
            {
                newForm.AddField("description", "");
            }
            else
            {
                newForm.AddField("description", currentDescriptionText);
            }


            WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.updateDescriptionPHP, newForm);
			Debug.Log(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.updateDescriptionPHP);
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }

            if (w.error != null)
            {
                Debug.LogError(w.error);
            }
            Debug.Log(w.text);
            w.Dispose();
            Debug.Log("closing");
        }
        /// <summary>
        /// Deletes the thumbnail on the server through the shared Settings.ftpClient using the
        /// record's ThumbnailFilepath, then removes the database row in deleteFileSQL; the local
        /// thumbnail copy is not touched here.
        /// </summary>
        public void deleteFile(FileClass fileToDelete)
        {
            Debug.Log("deleteing :" + fileToDelete.Filename);

            ftp newFTP = LoginSystem.Settings.ftpClient;
            newFTP.delete(Path.Combine(fileToDelete.ThumbnailFilepath,
                fileToDelete.ThumbnailFilename));

            StartCoroutine(deleteFileSQL(fileToDelete));
        }
        /// <summary>
        /// Shows the hold window, hides this panel, posts RoomID, Filename and FileID and then
        /// calls Show to rebuild the whole list, whose refresh closes the hold window again;
        /// addFileButton is hidden after Show, so it stays hidden after a delete whatever the
        /// permission.
        /// </summary>
        public IEnumerator deleteFileSQL(FileClass fileName)
        {
			holdonWindow.Show();
			GetComponent<CanvasGroup>().alpha = 0;
            Debug.Log("where is hold on room?");
            WWWForm newForm = new WWWForm();
            newForm.AddField("RoomID", fileName.RoomID);
            newForm.AddField("Filename", fileName.Filename);
            newForm.AddField("FileID", fileName.ID);

            WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.deleteFilePHP, newForm);
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }

            if (w.error != null)
            {
                Debug.LogError(w.error);
            }
            Debug.Log(w.text);
            w.Dispose();
            Debug.Log("closing");
            Show();
            addFileButton.gameObject.SetActive(false);
        }
    }
}
