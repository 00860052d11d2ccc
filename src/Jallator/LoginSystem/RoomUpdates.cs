/*
 * Drives a room screen where the user can rename the room, change its base scene and keywords,
 * make it public or private, delete it, and add photos, 360 photos, PDFs or OBJ models. Each
 * add-file entry point shows a wait window and records fileType. It then opens a picker, whose
 * callbacks branch on fileType to build local thumbnails, push files by FTP through UploadFile,
 * and post a database row in a coroutine that closes the wait window when the server answers. The
 * room ID is re-read from PlayerPrefs on each call. It is the shared key that ties local folders
 * under Settings.propsLocal, server paths under Settings.uploadLocation and every form's RoomID
 * field. Edit mode swaps labels for inputs on this component's fields and on scene objects found
 * by tag.
 */
namespace Jallator.LoginSystem
{
    #region Namespaces

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using UnityEngine;
    using UnityEngine.UI;
    using Newtonsoft.Json;

    #endregion



    /// <summary>
    /// Needs a CanvasGroup on the same GameObject, because OnImageSelect hides and restores the
    /// view through it.
    /// </summary>
    public class RoomUpdates : MonoBehaviour
    {
        /// <summary>
        /// Reads LoginSystem.Settings on each access instead of caching it, so every path and URL
        /// built here uses the current shared settings.
        /// </summary>
        static LoginSettings Settings { get { return LoginSystem.Settings; } }
        public InputField roomNameInput;
        public Text roomNameLabel;
        public Button deleteButton;
        public Dropdown baseRoom;
        public Text hostedByText;
        public InputField keyWordsInput;
        public Text keyWordsText;

        /// <summary>
        /// Set by JPGFile, ThreeSixtyFile, PDFFile and OBJFile to 0, 1, 2 or 3 before a picker
        /// opens, and read later by the picker callbacks. It must therefore hold the right value
        /// before a selection arrives. UploadFile gets its own code, where 4 marks the OBJ
        /// folder-tree upload.
        /// </summary>
        public int fileType;

        public GameObject publicToggle;

        public GameObject publicLabel;
        public GameObject publicButtons;
        public GameObject privateLabel;
        public GameObject privateButtons;

        public GameObject thisWindow;

        public GameObject addFileButton;
        public GameObject fileTypePanel;

        public GameObject BackButtonRegular;
        public GameObject BackButtonEdit;

        private int publicPrivate;

        public UIRoomZoom myRoomZoom;

        public GameObject warningOBJ;

        /// <summary>
        /// Tracks which of TurnOnEdits or TurnOffEdits ran last, so EditMode knows which way to
        /// switch.
        /// </summary>
        private bool editsOn;

        /// <summary>
        /// Shown by each add-file entry point and closed at the end of AddFilesToDBIE and
        /// AddPDFFilesToDBIE, once the server has answered.
        /// </summary>
        public UIPleaseWait holdonWindow;

        public void Start()
        {
            // The instance handler OnImageSelect is paired with the static UIRoom handlers for
            // load, video, error and cancel. OnDestroy removes exactly this set.
            PickerEventListener.onImageSelect += OnImageSelect;

            PickerEventListener.onImageLoad += UIRoom.OnImageLoad;
            PickerEventListener.onVideoSelect += UIRoom.OnVideoSelect;
            PickerEventListener.onError += UIRoom.OnError;
            PickerEventListener.onCancel += UIRoom.OnCancel;

            // Wires the add button in code instead of the inspector, so AddFileButtonClicked
            // decides between the photo picker and the file-type panel.
            addFileButton.GetComponent<Button>().onClick.AddListener(AddFileButtonClicked);

        }

        /// <summary>
        /// Unsubscribes from the static picker events, so a destroyed component is no longer called
        /// when a later pick completes.
        /// </summary>
        void OnDestroy()
        {
            PickerEventListener.onImageSelect -= OnImageSelect;

            PickerEventListener.onImageLoad -= UIRoom.OnImageLoad;
            PickerEventListener.onVideoSelect -= UIRoom.OnVideoSelect;
            PickerEventListener.onError -= UIRoom.OnError;
            PickerEventListener.onCancel -= UIRoom.OnCancel;
        }


        /// <summary>
        /// The four entry points share one order: show the wait window, record the type, then open
        /// the picker. This order lets the callbacks read the right fileType.
        /// </summary>
        public void JPGFile()
        {
            holdonWindow.Show();
            fileType = 0;
            OpenFileBox();
        }
        public void ThreeSixtyFile()
        {
            holdonWindow.Show();
            fileType = 1;
            OpenFileBox();
        }
        public void PDFFile()
        {
            holdonWindow.Show();
            fileType = 2;
            OpenFileBox();
        }

        public void OBJFile()
        {
            holdonWindow.Show();
            fileType = 3;
            OpenFileBox();
        }


        /// <summary>
        /// Writes into the room's photos folder for every fileType, because it uses the multi-image
        /// gallery picker. OnMultipleImagesSelect runs for each picked image, and the delegate runs
        /// once at the end.
        /// </summary>
        public void OpenFileBox()
        {


            string directoryToWrite = Path.Combine(Settings.propsLocal, PlayerPrefs.GetInt(Settings.roomID).ToString());
            directoryToWrite = Path.Combine(directoryToWrite, Settings.photosLocal);


            Elnonia.NativeGallery.NativeGalleryController.OpenMultipleImagePicker(20, 2048, OnMultipleImagesSelect,
        delegate (bool ok, bool cancelled, string strErrorMsg) { // Called after all images have been selected
            if (ok && !cancelled)
            {
                // Built for the success branch, though this branch only zips the photos folder as
                // a whole.
                string strThumbnailsDir = Path.Combine(directoryToWrite, Settings.thumbNailDirectoryName);

                string zipfile = Path.Combine(directoryToWrite, "zipfile.zip");

                // The archive lives inside the folder it compresses, so an older zipfile.zip is
                // removed first to keep it out of the new archive.
                if (File.Exists(zipfile))
                {
                    File.Delete(zipfile);
                }

                lzip.compressDir(directoryToWrite, 10, zipfile, false);

                // Uses fileType 0 and page 1 so UploadFile targets the photos folder and takes its
                // single-file FTP branch. For example, it sends
                // <propsLocal>/<roomID>/<photosLocal>/zipfile.zip to
                // <uploadLocation>/<roomID>/<photosLocal>/zipfile.zip.
                UploadFile("zipfile.zip", 1, "zipfile.zip", 0,string.Empty, "zipfile.zip");


                // Close followed by Show rebuilds the room view. Every outcome below repeats the
                // pair, so the grid is refreshed whether the pick succeeded, was cancelled or
                // failed.
                myRoomZoom.Close();
                myRoomZoom.Show();

            }
            else if (cancelled)
            {
                myRoomZoom.Close();
                myRoomZoom.Show();
                Debug.Log("User cancelled");
            }
            else if (!ok)
            {
                myRoomZoom.Close();
                myRoomZoom.Show();
                Debug.LogError("Error: picking multiple images : " + strErrorMsg);
            }
            else
            {
                myRoomZoom.Close();
                myRoomZoom.Show();
                Debug.LogError("Error: Unknown error when picking multiple textures");
            }
        });
        }

        /// <summary>
        /// Wraps a thumbnail into a FileClass and hands it to the room view as a button. For PDFs
        /// (type 2) the description is the thumbnail name minus its last four characters plus a
        /// page line, so "plan3.jpg" on page 3 becomes "plan3\nPage 3". A name shorter than four
        /// characters makes Substring throw.
        /// </summary>
        public void AddButtonFile(string thumbNailPath, int pageNumber, int fileType)
        {
            FileClass tempFile = new FileClass();

            tempFile.Type = fileType;

            tempFile.PageNumber = pageNumber;

            tempFile.ThumbnailFilepath = thumbNailPath;

            tempFile.ThumbnailFilename = LoginUtilityFunctions.GetFileName(thumbNailPath);

            tempFile.FileDescription = string.Empty;

            if (tempFile.Type == 2)
            {
                tempFile.FileDescription = tempFile.ThumbnailFilename.Substring(0, tempFile.ThumbnailFilename.Length - 4) + "\nPage " + pageNumber.ToString();
            }

            Debug.Log(thumbNailPath);
            myRoomZoom.AddButton(thumbNailPath, "Unused Field", pageNumber, tempFile);
        }

        /// <summary>
        /// Called once per picked texture. Only fileType 0 stores anything: the texture goes to
        /// UIRoom.ReduceFiles with the thumbnail folder and a new name, then one database row is
        /// queued with type 0, page 1 and an empty description. The method returns true in every
        /// case.
        /// </summary>
        public bool OnMultipleImagesSelect(Texture2D texture, int texid, bool okay, string strerr)
        {
            string directoryToWrite = Settings.propsLocal + PlayerPrefs.GetInt(Settings.roomID) + "/" + Settings.photosLocal + "/" + Settings.thumbNailDirectoryName;
            // The file name is the text of a random float plus ".jpg". Two picks share a name only
            // if the same value is drawn.
            string strFilename = UnityEngine.Random.Range(0f, 9999999f).ToString() + ".jpg";

            string thumbpath;
            int tempID = PlayerPrefs.GetInt(Settings.roomID);

            if (fileType == 0)
            {
                thumbpath = UIRoom.ReduceFiles(texture, directoryToWrite, strFilename);
                StartCoroutine(AddFilesToDBIE(strFilename, 0, 1, string.Empty));
            }

            return true;
        }


        /// <summary>
        /// Handles a single picked file for whichever fileType was set last. The view is hidden
        /// through its CanvasGroup while the work runs and made visible again at the end.
        /// StartCoroutine runs each routine up to its first yield at once, so the FTP work in
        /// UploadRoutine happens inside this call.
        /// </summary>
        public void OnImageSelect(string imgPath, ImageAndVideoPicker.ImageOrientation imgOrientation)
        {
            gameObject.GetComponent<CanvasGroup>().alpha = 0;

            string thumbpath;
            string tempfilename = LoginUtilityFunctions.GetFileName(imgPath);
            int tempID = PlayerPrefs.GetInt(Settings.roomID);

            // Photo: thumbnail from UIRoom.ReduceFiles, upload as type 0, then a database row of
            // type 0 for page 1.
            if (fileType == 0)
            {
                thumbpath = UIRoom.ReduceFiles(imgPath);
                StartCoroutine(UploadRoutine(imgPath, 1, tempfilename, 0, string.Empty, thumbpath));
                StartCoroutine(AddFilesToDBIE(tempfilename, 0, 1, string.Empty));
            }
            else if(fileType == 1)
            {
                // 360 photo: same flow as a photo, but with Reduce360Files and type 1 for both the
                // upload folder and the row.
                thumbpath = UIRoom.Reduce360Files(imgPath);
                StartCoroutine(UploadRoutine(imgPath, 1, tempfilename, 1, string.Empty, thumbpath));
                StartCoroutine(AddFilesToDBIE(tempfilename, 1, 1, string.Empty));
            }
            else if (fileType == 2)
            {
                // PDF: the copied file is uploaded once as page 1. Every page is then rendered to
                // a JPG thumbnail, and all pages are sent in a single database request.
                thumbpath = UIRoom.CopyPDF(imgPath);
                StartCoroutine(UploadRoutine(imgPath, 1, tempfilename, 2, string.Empty, thumbpath));
                var tempBytesForPDF = File.ReadAllBytes(imgPath);

                Paroxe.PdfRenderer.PDFRenderer Renderer = new Paroxe.PdfRenderer.PDFRenderer(); //create a Renderer.
                Paroxe.PdfRenderer.PDFDocument doc = new Paroxe.PdfRenderer.PDFDocument(tempBytesForPDF, string.Empty); //create a document in memory.
                List<FileClass> pages = new List<FileClass>();

                string fixFilePath = Path.Combine(Settings.propsLocal, PlayerPrefs.GetInt(Settings.roomID).ToString());
                fixFilePath = Path.Combine(fixFilePath, Settings.pdfsLocal);
                // Page thumbnails go to <propsLocal>/<roomID>/<pdfsLocal>/<thumbnail folder>.
                string directoryToWrite = Path.Combine(fixFilePath, Settings.thumbNailDirectoryName);

                // Page numbers run from 1 for names and descriptions, while the renderer takes
                // 0-based indexes, hence i - 1.
                for (int i = 1; i <= doc.GetPageCount(); i++)
                {
                    Texture2D tempTexture = Renderer.RenderPageToTexture(doc.GetPage(i - 1), doc.GetPageWidth(i - 1), doc.GetPageHeight(i - 1));
                    tempTexture.filterMode = FilterMode.Bilinear;
                    tempTexture.anisoLevel = 8;
                    // The name is the picked file's name up to its last dot, plus the page number
                    // and ".jpg", so "plan.pdf" page 2 gives "plan2.jpg". A name without a dot
                    // makes Substring throw, because LastIndexOf returns -1.
                    thumbpath = LoginUtilityFunctions.GetFileName(imgPath).Substring(0, LoginUtilityFunctions.GetFileName(imgPath).LastIndexOf(".")) + i + ".jpg";

                    // A thumbnail file that is locked keeps its current contents. Otherwise the
                    // page is written as a JPG.
                    if (FileLocked.IsFileLocked(Path.Combine(directoryToWrite, thumbpath))) { }
                    else
                    {
                        File.WriteAllBytes(Path.Combine(directoryToWrite, thumbpath), tempTexture.EncodeToJPG());
                    }
                    // A Texture2D is a Unity object that garbage collection does not free.
                    // Destroying it on each page keeps a long PDF from holding every rendered page
                    // in memory.
                    Destroy(tempTexture);
                        //Database Insert routine
                        #region DB Insert Routine

                        string pathOnServerDoc = Settings.uploadLocation + tempID.ToString() + "/" + Settings.pdfsLocal + "/";
                        string pathOnServerThumb = pathOnServerDoc + Settings.thumbNailDirectoryName;
                        // Same description rule as AddButtonFile: "plan.pdf" page 2 becomes
                        // "plan\nPage 2".
                        string desc = tempfilename.Substring(0, tempfilename.Length - 4) + "\nPage " + i.ToString();

                        // Each page's row goes to the server as data, which it stores with parameters.
                        pages.Add(new FileClass { RoomID = tempID, Filename = tempfilename, Type = fileType, ThumbnailFilename = thumbpath, ThumbnailFilepath = pathOnServerThumb, PageNumber = i, FileDescription = desc });
                        #endregion

                        // Updates the SubText label of every wait window in the scene, not only
                        // holdonWindow, so any open wait window shows the current file.
                        foreach (UIPleaseWait waiting in GameObject.FindObjectsOfType<UIPleaseWait>())
                        {
                            if (waiting.transform.FindDeepChild("SubText") != null)
                            {
                                waiting.transform.FindDeepChild("SubText").gameObject.GetComponent<Text>().text = "Uploading : " + tempfilename;
                            }

                        }
                }
                foreach (UIPleaseWait waiting in GameObject.FindObjectsOfType<UIPleaseWait>())
                {
                    if (waiting.transform.FindDeepChild("SubText") != null)
                    {
                        waiting.transform.FindDeepChild("SubText").gameObject.GetComponent<Text>().text = "Updating Data";

                    }

                }
                // Page count is passed as pageNumber, and the collected page list travels as JSON.
                // The count is read here, before the document is disposed on the next line.
                StartCoroutine(AddPDFFilesToDBIE(tempfilename, 2, doc.GetPageCount(), string.Empty, pages));
                doc.Dispose();
                Renderer.Dispose();
            }
            else if (fileType == 3)
            {
                // CopyOBJ returns either the thumbnail path or a message containing "Error: ". The
                // message is shown in the first child Text of warningOBJ instead of uploading.
                thumbpath = UIRoom.CopyOBJ(imgPath);

                if (!thumbpath.Contains("Error: "))
                {
                    Debug.Log(thumbpath);
                    // The upload uses code 4, which selects UploadFile's folder-tree branch, while
                    // the database row keeps type 3.
                    StartCoroutine(UploadRoutine(imgPath, 1, tempfilename, 4, string.Empty, thumbpath));
                    StartCoroutine(AddFilesToDBIE(tempfilename, 3, 1, string.Empty));
                }
                else
                {
                    warningOBJ.SetActive(true);
                    warningOBJ.transform.GetChild(0).GetComponent<Text>().text = thumbpath;
                }
            }


            // Restores the view hidden at the start of this method. An exception thrown earlier
            // would leave it hidden.
            gameObject.GetComponent<CanvasGroup>().alpha = 1;

        }

        /// <summary>
        /// Writes the string to a temporary file, reads it back as bytes, then gzips those bytes
        /// into fileName, replacing any existing file through FileMode.Create.
        /// </summary>
        public static void CompressStringToFile(string fileName, string value)
        {
            // Write string to temporary file.
            string temp = Path.GetTempFileName();
            File.WriteAllText(temp, value);
            // Read file into byte array buffer.
            byte[] b;
            using (FileStream f = new FileStream(temp, FileMode.Open))
            {
                b = new byte[f.Length];
                f.Read(b, 0, (int)f.Length);
            }
            // Use GZipStream to write compressed bytes to target file.
            using (FileStream f2 = new FileStream(fileName, FileMode.Create))
            using (System.IO.Compression.GZipStream gz = new System.IO.Compression.GZipStream(f2, System.IO.Compression.CompressionMode.Compress, false))
            {
                gz.Write(b, 0, b.Length);
            }
        }



        /// <summary>
        /// UploadFile runs before the first yield, so the whole upload happens during the
        /// StartCoroutine call, and the coroutine only logs the page and yields once.
        /// </summary>
        public IEnumerator UploadRoutine(string filename, int pageNumber, string shortFileName, int fileType, string description, string thumbFileName)
        {
            Debug.Log("Page : " + pageNumber);
            UploadFile(filename, pageNumber, shortFileName, fileType, description, thumbFileName);
            yield return null;
        }


        /// <summary>
        /// The coroutine reads roomNameInput.text when it starts. PlayerPrefs is updated right
        /// away, without waiting for the server's answer, so the local name changes even if the
        /// update fails.
        /// </summary>
        public void UpdateRoomName()
        {
            StartCoroutine(UpdateRoomNamePHP());
            PlayerPrefs.SetString(Settings.roomName, roomNameInput.text);
        }

        /// <summary>
        /// The dropdown's caption text, not its index, is both sent and stored. TurnOnEdits maps it
        /// back to an index.
        /// </summary>
        public void UpdateBaseRoom()
        {
            StartCoroutine(UpdateBaseRoomPHP());
            PlayerPrefs.SetString(Settings.baseRoom, baseRoom.captionText.text);
        }



        /// <summary>
        /// Like UpdateRoomName: the server request starts and the local keywords are stored at
        /// once, whatever the server replies.
        /// </summary>
        public void UpdateKeywords()
        {
            StartCoroutine(UpdateKeywordsPHP());
            PlayerPrefs.SetString(Settings.currentKeywords, keyWordsInput.text);
        }


        /// <summary>
        /// Seeds the keyword input with the keywords shown, so editing starts from the current
        /// value.
        /// </summary>
        public void SetKeyWordsInput()
        {
            keyWordsInput.text = keyWordsText.text;
        }



       
        /// <summary>
        /// Posts RoomName and RoomID and polls isDone once per frame. The three update routines
        /// share this pattern.
        /// </summary>
        public IEnumerator UpdateRoomNamePHP()
        {
           
            WWWForm newForm = new WWWForm();
            newForm.AddField("RoomName", roomNameInput.text);
            newForm.AddField("RoomID", PlayerPrefs.GetInt(Settings.roomID));



            WWW w = new WWW(Settings.serverAddress + "/" + Settings.updateRoomNamePHP, newForm);
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (w.error != null)
            {
                Debug.LogError(w.error);
            }
            // Success means the response text contains "true" anywhere. A transport error is
            // logged, and the text is still checked afterwards.
            bool res = w.text.Contains("true");
            if (res)
            {
                LoginSystem.logger.LogInfo(" File updated successfully!");
            }
            else
            {
                LoginSystem.logger.LogInfo("File Failed to update password. Result: " + w.text);
            }
        }

       

        /// <summary>
        /// Sends the dropdown's caption text as BaseRoom, with the same polling and "true" check as
        /// the room-name update.
        /// </summary>
        public IEnumerator UpdateBaseRoomPHP()
        {

            WWWForm newForm = new WWWForm();
            newForm.AddField("BaseRoom", baseRoom.captionText.text);
            newForm.AddField("RoomID", PlayerPrefs.GetInt(Settings.roomID));

            WWW w = new WWW(Settings.serverAddress + "/" + Settings.updateBaseRoomPHP, newForm);
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (w.error != null)
            {
                Debug.LogError(w.error);
            }
            bool res = w.text.Contains("true");
            if (res)
            {
                LoginSystem.logger.LogInfo(" File updated successfully!");
            }
            else
            {
                LoginSystem.logger.LogInfo("File Failed to update password. Result: " + w.text);
            }
        }


        /// <summary>
        /// Sends the keyword input's text as Keywords, with the same polling and "true" check as
        /// the room-name update.
        /// </summary>
        public IEnumerator UpdateKeywordsPHP()
        {

            WWWForm newForm = new WWWForm();
            newForm.AddField("Keywords", keyWordsInput.text);
            newForm.AddField("RoomID", PlayerPrefs.GetInt(Settings.roomID));
            

            WWW w = new WWW(Settings.serverAddress + "/" + Settings.updateRoomKeywords, newForm);
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (w.error != null)
            {
                Debug.LogError(w.error);
            }
            bool res = w.text.Contains("true");
            if (res)
            {
                LoginSystem.logger.LogInfo(" File updated successfully!");
            }
            else
            {
                LoginSystem.logger.LogInfo("File Failed to update password. Result: " + w.text);
            }
        }

        /// <summary>
        /// Leaving edit mode also closes and reopens the room view, so its file buttons are rebuilt
        /// from scratch.
        /// </summary>
        public void EditMode()
        {
            if (editsOn)
            {
                TurnOffEdits();
                myRoomZoom.Close();
                myRoomZoom.Show();
            }
            else
            {
                TurnOnEdits();
            }
        }

        /// <summary>
        /// Swaps read-only labels for inputs and hides the back, public/private and add-file
        /// controls that belong to normal mode.
        /// </summary>
        public void TurnOnEdits()
        {

            BackButtonEdit.SetActive(true);
            BackButtonRegular.SetActive(false);

            editsOn = true;
            roomNameLabel.gameObject.SetActive(false);
            roomNameInput.gameObject.SetActive(true);
            deleteButton.gameObject.SetActive(true);

            baseRoom.gameObject.SetActive(true);
            // The caption is set from PlayerPrefs first. The chain below then picks the dropdown
            // index, so these names must match the order of the Dropdown's options. An unknown
            // name falls back to index 0.
            baseRoom.captionText.text = PlayerPrefs.GetString(Settings.baseRoom);
            if (PlayerPrefs.GetString(Settings.baseRoom) == "Show Room")
            {
                baseRoom.value = 0;
            }
            else if (PlayerPrefs.GetString(Settings.baseRoom) == "The Mall")
            {
                baseRoom.value = 1;
            }
            else if (PlayerPrefs.GetString(Settings.baseRoom) == "Studio")
            {
                baseRoom.value = 2;
            }
            else if (PlayerPrefs.GetString(Settings.baseRoom) == "Ocean")
            {
                baseRoom.value = 3;
            }
            else if (PlayerPrefs.GetString(Settings.baseRoom) == "Green Field")
            {
                baseRoom.value = 4;
            }
            else
            {
                baseRoom.value = 0;
            }
           
            hostedByText.gameObject.SetActive(false);
            keyWordsInput.gameObject.SetActive(true);
            keyWordsText.gameObject.SetActive(false);

            // Each file button's description input starts with the text the button already shows.
            foreach (GameObject TempFile in GameObject.FindGameObjectsWithTag("Temporary File Button"))
            {
                TempFile.FindChild("FileDescriptionInput", true).SetActive(true);
                TempFile.FindChild("FileDescriptionInput", true).GetComponent<InputField>().text = TempFile.FindChild("Text", true).GetComponent<Text>().text;

            }
            // Filling the inputs is no edit: only a text the user changes is sent.
            myRoomZoom.editMade = false;
            // Description panels hide their text and show a delete control while editing.
            foreach (GameObject TempFile in GameObject.FindGameObjectsWithTag("FileDescriptionPanel"))
            {
                TempFile.FindChild("Text",true).SetActive(false);
                TempFile.FindChild("Delete", true).SetActive(true);

            }
            publicToggle.SetActive(true);
            publicLabel.SetActive(false);
            publicButtons.SetActive(false);
            privateLabel.SetActive(false);
            privateButtons.SetActive(false);
            addFileButton.SetActive(false);
        }

        /// <summary>
        /// Reverses TurnOnEdits, except that the public/private labels and buttons it hid stay
        /// hidden here.
        /// </summary>
        public void TurnOffEdits()
        {

            BackButtonEdit.SetActive(false);
            BackButtonRegular.SetActive(true);

            editsOn = false;
            roomNameLabel.gameObject.SetActive(true);
            roomNameInput.gameObject.SetActive(false);
            deleteButton.gameObject.SetActive(false);
            baseRoom.gameObject.SetActive(false);
            hostedByText.gameObject.SetActive(true);
            keyWordsInput.gameObject.SetActive(false);
            keyWordsText.gameObject.SetActive(true);

            foreach (GameObject TempFile in GameObject.FindGameObjectsWithTag("Temporary File Button"))
            {
                TempFile.FindChild("FileDescriptionInput", true).SetActive(false);

            }

            foreach (GameObject TempFile in GameObject.FindGameObjectsWithTag("FileDescriptionPanel"))
            {
                TempFile.FindChild("Text", true).SetActive(true);
                TempFile.FindChild("Delete", true).SetActive(false);

            }

            publicToggle.SetActive(false);
            addFileButton.SetActive(true);
        }

        /// <summary>
        /// The server delete is started, and the local room folder is removed at once, without
        /// waiting for the server. Local files are gone even if the server call fails.
        /// </summary>
        public void DeleteRoom()
        {
            StartCoroutine(LoginSystem.DeleteRoom(PlayerPrefs.GetInt(Settings.roomID)));

            if (System.IO.Directory.Exists(System.IO.Path.Combine(Settings.propsLocal, PlayerPrefs.GetInt(Settings.roomID).ToString())))
            {
                System.IO.Directory.Delete(System.IO.Path.Combine(Settings.propsLocal, PlayerPrefs.GetInt(Settings.roomID).ToString()), true);
                Debug.Log("Directory DELETED!!!");
            }
        }

        /// <summary>
        /// Posts one file row. The type picks the server folder: 0 photos, 1 360 mono, 2 PDFs, 3
        /// OBJ. Any other type sends no filepath, and the thumbnail path becomes just the thumbnail
        /// folder name.
        /// </summary>
        public IEnumerator AddFilesToDBIE(string filename, int type, int pageNumber, string description)
        {
            WWWForm newForm = new WWWForm();

            newForm.AddField("roomID", PlayerPrefs.GetInt(Settings.roomID));
            newForm.AddField("filename", filename);

            string path = string.Empty;

            if (type == 0)
            {
                path = Settings.uploadLocation + PlayerPrefs.GetInt(Settings.roomID).ToString() + "/" + Settings.photosLocal + "/";
                newForm.AddField("filepath", path);
            }
            else if (type == 1)
            {
                path = Settings.uploadLocation + PlayerPrefs.GetInt(Settings.roomID).ToString() + "/" + Settings.photos360MonoLocal + "/";
                newForm.AddField("filepath", path);
            }
            else if (type == 2)
            {
                path = Settings.uploadLocation + PlayerPrefs.GetInt(Settings.roomID).ToString() + "/" + Settings.pdfsLocal + "/";
                newForm.AddField("filepath", path);
            }
            else if (type == 3)
            {
                path = Settings.uploadLocation + PlayerPrefs.GetInt(Settings.roomID).ToString() + "/" + Settings.objLocal + "/";
                newForm.AddField("filepath", path);
            }



            newForm.AddField("filetype", type);

            // The thumbnail name is the file name with its last four characters replaced by
            // ".jpg", keeping upper case only for ".JPG". So "chair.obj" gives "chair.jpg" and
            // "IMG_1.JPG" stays "IMG_1.JPG". Names shorter than four characters make Substring
            // throw.
            if (filename.Substring(filename.Length - 4) == ".JPG")
            {
                newForm.AddField("thumbnailFilename", filename.Substring(0, filename.Length - 4) + ".JPG");
            }
            else
            {
                newForm.AddField("thumbnailFilename", filename.Substring(0, filename.Length - 4) + ".jpg");
            }
            newForm.AddField("thumbnailFilepath", path + Settings.thumbNailDirectoryName + "/");
            newForm.AddField("pagenumber", pageNumber);
            newForm.AddField("description", description);

            Debug.Log("YELLLOW LIGHT!!!");

            WWW w = new WWW(Settings.serverAddress + "/" + Settings.insertFilePHP, newForm);
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (w.error != null)
            {
                Debug.LogError(w.error);
            }
            Debug.Log("RED LIGHT!!!");

            Debug.Log(w.text);
            // Counts as inserted when there was no transport error and the response does not
            // contain "false". Either way the result is only logged.
            if (w.error == null && !w.text.Contains("false"))
            {
                Debug.Log("Files Inserted Into DB");
            }
            w.Dispose();
            // The wait window closes whatever the outcome, which ends the flow started by the
            // add-file entry points.
            holdonWindow.Close();
        }


        /// <summary>
        /// Same form as AddFilesToDBIE, with the folder fixed to the PDF folder and an extra
        /// "pages" field. That field holds the FileClass list serialized by Newtonsoft.Json, one
        /// entry per rendered page, and it goes to the insertPDFPages endpoint.
        /// </summary>
        public IEnumerator AddPDFFilesToDBIE(string filename, int type, int pageNumber, string description, List<FileClass> pages)
        {
            WWWForm newForm = new WWWForm();

            newForm.AddField("roomID", PlayerPrefs.GetInt(Settings.roomID));
            newForm.AddField("filename", filename);

            string path = string.Empty;


            path = Settings.uploadLocation + PlayerPrefs.GetInt(Settings.roomID).ToString() + "/" + Settings.pdfsLocal + "/";
            newForm.AddField("filepath", path);


            newForm.AddField("filetype", type);

            if (filename.Substring(filename.Length - 4) == ".JPG")
            {
                newForm.AddField("thumbnailFilename", filename.Substring(0, filename.Length - 4) + ".JPG");
            }
            else
            {
                newForm.AddField("thumbnailFilename", filename.Substring(0, filename.Length - 4) + ".jpg");
            }
            newForm.AddField("thumbnailFilepath", path + Settings.thumbNailDirectoryName + "/");
            newForm.AddField("pagenumber", pageNumber);
            newForm.AddField("description", description);
            newForm.AddField("pages", JsonConvert.SerializeObject(pages));

            Debug.Log("YELLLOW LIGHT!!!");


            WWW w = new WWW(Settings.serverAddress + "/" + Settings.insertPDFPages, newForm);
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (w.error != null)
            {
                Debug.LogError(w.error);
            }
            Debug.Log("RED LIGHT!!!");

            Debug.Log(w.text);
            if (w.error == null && !w.text.Contains("false"))
            {
                Debug.Log("Files Inserted");
            }
            w.Dispose();
            holdonWindow.Close();
        }


        /// <summary>
        /// Builds matching server and local folders of the form
        /// &lt;base&gt;/&lt;roomID&gt;/&lt;type folder&gt;, with types 3 and 4 both using the OBJ
        /// folder. A single file is sent for types 0–3, and a whole model folder tree for type 4.
        /// </summary>
        public void UploadFile(string filename, int pageNumber, string shortFileName, int fileType, string description, string thumbFileName)
        {

            string tempFolder = (PlayerPrefs.GetInt(Settings.roomID)).ToString();


            string fileLocationServer = Path.Combine(Settings.uploadLocation, tempFolder);
            string fileLocationLocal = Path.Combine(Settings.propsLocal, tempFolder);

            // The server thumbnail path uses only the bare name. The local path combines with
            // thumbFileName as given, and Path.Combine returns thumbFileName unchanged when it is
            // already rooted.
            string thumbName = UIRoom.GetFileName(thumbFileName);


            if (fileType == 0)
            {
                fileLocationServer = Path.Combine(fileLocationServer, Settings.photosLocal);
                fileLocationLocal = Path.Combine(fileLocationLocal, Settings.photosLocal);
            }
            else if (fileType == 1)
            {
                fileLocationServer = Path.Combine(fileLocationServer, Settings.photos360MonoLocal);
                fileLocationLocal = Path.Combine(fileLocationLocal, Settings.photos360MonoLocal);
            }
            else if (fileType == 2)
            {
                fileLocationServer = Path.Combine(fileLocationServer, Settings.pdfsLocal);
                fileLocationLocal = Path.Combine(fileLocationLocal, Settings.pdfsLocal);
            }
            else if (fileType == 3 || fileType == 4)
            {
                fileLocationServer = Path.Combine(fileLocationServer, Settings.objLocal);
                fileLocationLocal = Path.Combine(fileLocationLocal, Settings.objLocal + "/");
            }
            string thumbFileLocationServer = Path.Combine(fileLocationServer, Settings.thumbNailDirectoryName);

            string thumbFileLocationLocal = Path.Combine(fileLocationLocal, Settings.thumbNailDirectoryName);

            string mainfilename = Path.Combine(fileLocationServer, shortFileName);
            string thumbfilename = Path.Combine(thumbFileLocationServer, thumbName);
            string mainfilenameLocal = Path.Combine(fileLocationLocal, shortFileName);
            string thumbfilenameLocal = Path.Combine(thumbFileLocationLocal, thumbFileName);




            int tempPageNumber = 1;

            if (pageNumber > 1)
            {
                tempPageNumber = pageNumber;
            }
            else
            {
                tempPageNumber = 1;
            }



            string ftpfolder = "null";

            // For types other than 4, only the main file is sent, and only when pageNumber is 1.
            // Any other page number uploads nothing.
            if (fileType != 4)
            {
                Debug.Log("Main server " + mainfilename + ", Main local " + mainfilenameLocal);
                Debug.Log("Thumb server " + thumbfilename + ",  Thumb local " + thumbfilenameLocal);

                if (fileType == 0)
                {
                    ftpfolder = Settings.photosLocal;
                }
                else if (fileType == 1)
                {
                    ftpfolder = Settings.photos360MonoLocal;
                }
                else if (fileType == 2)
                {
                    ftpfolder = Settings.pdfsLocal;
                }
                else if (fileType == 3)
                {
                    ftpfolder = Settings.objLocal;
                }


                if (pageNumber == 1)
                {
                    if (fileType == 0)
                    {
                        ftpfolder = Settings.photosLocal;
                    }
                    else if (fileType == 1)
                    {
                        ftpfolder = Settings.photos360MonoLocal;
                    }
                    else if (fileType == 2)
                    {
                        ftpfolder = Settings.pdfsLocal;
                    }
                    else if (fileType == 3)
                    {
                        ftpfolder = Settings.objLocal;
                    }

                    Settings.ftpClient.upload(mainfilename, mainfilenameLocal, ftpfolder, tempFolder, "no");
                }
            }
            else
            {
                // where you make folders and files on the server.
                string shortUploadName = shortFileName.Substring(0, shortFileName.Length - 4);
                string serverPrefaceLocal = Path.Combine(fileLocationLocal, shortUploadName);
                string serverPrefaceServer = Path.Combine(fileLocationServer, shortUploadName);

                string sTempLocFolder = Path.Combine(serverPrefaceLocal, shortFileName);
                string sTempServFolder = Path.Combine(serverPrefaceServer, shortFileName);
                Debug.Log("thisi sthe big issue: " + serverPrefaceServer);


                // The model's server folder is created before anything inside it, because uploads
                // cannot land in a folder that does not exist.
                Settings.ftpClient.createDirectory(serverPrefaceServer);



                // Get the directories currently on the FTP server (can't upload if the directory doesn't exist)



                foreach (string directory in Directory.GetDirectories(serverPrefaceLocal))
                {
                    // The server listing is fetched again for each local subfolder. A subfolder
                    // whose name is not listed is created on the server.
                    string[] serverEntries = Settings.ftpClient.directoryListSimple(serverPrefaceServer);
                    bool found = false;
                    foreach (string serverEntry in serverEntries)
                    {
                        Debug.Log("asdjkfhaslk : " + serverEntry);
                        if (serverEntry == Path.GetFileName(directory))
                        {
                            found = true;

                        }

                    }
                    if (!found)
                    {
                        string serverSubfolder = Path.Combine(serverPrefaceServer, Path.GetFileName(directory));
                        string FileDIR = Path.Combine(serverPrefaceLocal, Path.GetFileName(serverSubfolder));
                        Debug.Log("New Directory !!!!!!!!!!" + serverSubfolder);
                        Settings.ftpClient.createDirectory(serverSubfolder);
                        foreach (string tempFile in Directory.GetFiles(FileDIR, "*.*", SearchOption.AllDirectories))
                        {
                            if (Path.GetFileName(tempFile).Contains(".") && Path.GetFileName(tempFile) != "." && Path.GetFileName(tempFile) != "..")
                            {
                            }

                        }


                    }
                }


                // Every file in the local tree, at any depth, is sent to the model's server folder
                // under its bare name. The folder argument carries the OBJ folder plus the file's
                // parent folder name, so textures/wood.png goes with "<objLocal>/textures".
                foreach (string tempFile in Directory.GetFiles(serverPrefaceLocal, "*.*", SearchOption.AllDirectories))
                {

                    Debug.Log("This is where you upload !!! " + tempFile);
                    // Only names containing a dot pass, so files without an extension are skipped.
                    if (Path.GetFileName(tempFile).Contains(".") && Path.GetFileName(tempFile) != "." && Path.GetFileName(tempFile) != "..")
                    {
                        string Where = new DirectoryInfo(Path.GetDirectoryName(tempFile)).Name;
                        Settings.ftpClient.upload(Path.Combine(serverPrefaceServer, Path.GetFileName(tempFile)), tempFile, Settings.objLocal + "/" + Where, tempFolder, "no");
                    }

                }
                // The thumbnail goes last, with "yes" as the final argument, while every other
                // upload in this method passes "no".
                Settings.ftpClient.upload(thumbfilename, thumbfilenameLocal, Settings.objLocal, tempFolder, "yes");




            }

        }

        /// <summary>
        /// Only the stored permissions "Owner" and "Editor" may change visibility. For anyone else
        /// the call does nothing.
        /// </summary>
        public  void updatePublic()
        {


             if (PlayerPrefs.GetString(Settings.roomPermission) == "Owner" || PlayerPrefs.GetString(Settings.roomPermission) == "Editor")
             {
                 StartCoroutine(changeToFromPublic());
             }


        }

        /// <summary>
        /// Sends the toggle's state as bool.ToString(), which is "True" or "False". Only after a
        /// request with no error is publicPrivate stored: 3 when the toggle is on, 2 when off. On
        /// error the stored value is left as it was.
        /// </summary>
        public  IEnumerator changeToFromPublic()
        {
            WWWForm newForm = new WWWForm();

            int account = PlayerPrefs.GetInt(Settings.accountID);
            int room = PlayerPrefs.GetInt(Settings.roomID);

            newForm.AddField("userID", account);
            newForm.AddField("roomID", room);
            newForm.AddField("isPublic", publicToggle.GetComponent<Toggle>().isOn.ToString());
            Debug.Log("Made it into Routine!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");

            WWW w = new WWW(Settings.serverAddress + "/" + Settings.changeToFromPublic, newForm);
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (w.error != null)
            {
                Debug.LogError(w.error);
            }
            else if (publicToggle.GetComponent<Toggle>().isOn)
            {
                PlayerPrefs.SetInt(Settings.publicPrivate, 3);

            }
            else
            {
                PlayerPrefs.SetInt(Settings.publicPrivate, 2);

            }
            



            w.Dispose();
        }

        /// <summary>
        /// On Android and iOS the button goes straight to photo picking through JPGFile. Other
        /// platforms show the file-type panel and hide the button.
        /// </summary>
        public void AddFileButtonClicked()
        {
            if (Application.platform == RuntimePlatform.Android|| Application.platform == RuntimePlatform.IPhonePlayer)
            {
                JPGFile();
            }

            else
            {
                addFileButton.SetActive(false);
                fileTypePanel.SetActive(true);
            }
        }                 
    }


}
