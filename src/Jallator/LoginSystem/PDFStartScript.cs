/*
 * Shows one page of a PDF on a networked panel and keeps the panel's placement in sync through
 * Photon. On start, a coroutine fetches the room's zip archive over FTP once per client. It uses
 * the PlayerPrefs key "PDFs" as a shared flag so that other panels wait for that fetch. It then
 * waits for a source file name, downloads that file if it is missing locally, and renders the
 * chosen page onto the front and rear quads. While the panel is picked up, Update copies its
 * transform into the fields that OnPhotonSerializeView sends, and receivers parent the panel under
 * the holding player until release.
 */
using System.Collections;
using System.Collections.Generic;
using Jallator.LoginSystem;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using System.IO;
using Photon;
using Paroxe.PdfRenderer;

namespace Jallator.LoginSystem
{
    public class PDFStartScript : Photon.MonoBehaviour
    {
        /// <summary>
        /// Reads through to the login system's settings on each access, so the paths and FTP client
        /// follow its current values.
        /// </summary>
        static LoginSettings Settings { get { return LoginSystem.Settings; } }
        /// <summary>
        /// The value "empty" means no file is set yet, and WaitForSourceFile blocks until it
        /// changes, for example from OnPhotonSerializeView.
        /// </summary>
        public string mySourceFile = "empty";
        public int fileID;
        public int m_Page;
        /// <summary>
        /// A 1-based page number: the renderer is given PageNumber - 1, so a value of 1 shows the
        /// first page.
        /// </summary>
        public int PageNumber;
        public int pageCount = 1;
        public float PositionX;
        public float PositionY;
        public float PositionZ;
        public float RotationX;
        public float RotationY;
        public float RotationZ;
        public float ScaleX;
        public float ScaleY;
        public float ScaleZ;
        public string FileDescription;
        /// <summary>
        /// When 0, the rendered page resizes the panel to the page's aspect ratio; any other value
        /// keeps the current scale.
        /// </summary>
        public int FileInitialized;
        public Text descriptionText;
        public GameObject descriptionObject;
        public Text descriptionTextReverse;
        public GameObject descriptionObjectReverse;
        public GameObject holdonWindow;
        /// <summary>
        /// While true, Update copies the transform into the Position, Rotation and Scale fields
        /// that are sent.
        /// </summary>
        public bool pickedUp = false;
        public int holderID;
        public GameObject holderObject;
        /// <summary>
        /// An empty GameObject created under the holder while the panel is carried, and destroyed
        /// on release.
        /// </summary>
        private GameObject carrier;
        /// <summary>
        /// True only while this instance runs the shared archive fetch, so OnDestroy knows whether
        /// to release the shared flag.
        /// </summary>
        private bool fetchingArchive;
        private ftp newFTP;

        private bool started;

        void Start()
        {
            // OnJoinedRoom calls Start too, so only the first call starts the coroutine.
            if (started) return;
            started = true;
            StartCoroutine(WaitForSourceFile());
            // Deactivates the grandparent object of each PicturePoint-tagged object closer than 2
            // units, measured from this panel's position when Start runs.
            GameObject[] gos = GameObject.FindGameObjectsWithTag("PicturePoint");
            foreach (GameObject go in gos)
            {
                if (Vector3.Distance(transform.position, go.transform.position) < 2)
                {
                    go.transform.parent.parent.gameObject.SetActive(false);
                }

            }
        }

        /// <summary>
        /// Runs as a coroutine from Start, and every wait loop yields once per frame.
        /// </summary>
        public IEnumerator WaitForSourceFile()
        {
            // The local target is propsLocal/<room id>/pdfsLocal and the remote source is
            // uploadLocation/<room id>/pdfsLocal. The room id is the PlayerPrefs int stored under
            // Settings.roomID.
            var directoryToWrite = Path.Combine(Settings.propsLocal, PlayerPrefs.GetInt(Settings.roomID).ToString() + "/");
            directoryToWrite = Path.Combine(directoryToWrite, Settings.pdfsLocal);
            var directoryToRead = Path.Combine(Settings.uploadLocation, PlayerPrefs.GetInt(Settings.roomID).ToString() + "/");
            directoryToRead = Path.Combine(directoryToRead, Settings.pdfsLocal);
            newFTP = Settings.NewFtpClient();
            // The first panel to see "Not Started" claims the archive fetch by writing
            // "Downloading"; later panels skip this block and wait below.
            if (PlayerPrefs.GetString("PDFs") == "Not Started")
            {
                PlayerPrefs.SetString("PDFs", "Downloading");
                fetchingArchive = true;
                try
                {
                var zipWrite = Path.Combine(directoryToWrite, "zipfile.zip");
                // A zero-length zip is removed so that it counts as missing and is fetched again.
                if (File.Exists(zipWrite) && new FileInfo(zipWrite).Length == 0)
                {
                    File.Delete(zipWrite);
                }
                DateTime onlineDate = newFTP.getFileCreatedDateTime(Path.Combine(directoryToRead, "zipfile.zip"));
                Debug.Log("Zipfile Date " + onlineDate);
                // A local zip older than the server's copy is deleted so the next check downloads
                // it again. Neither check runs when the server reports the fixed date compared
                // here.
                if (File.Exists(zipWrite) && (onlineDate) != new DateTime(2008, 3, 28))
                {
                    DateTime oldDate = File.GetLastWriteTime(zipWrite);
                    Debug.Log("Last Local Write for " + zipWrite + " " + oldDate);
                    if (onlineDate > oldDate)
                    {
                        File.Delete(zipWrite);
                    }
                }
                if (!File.Exists(zipWrite) && (onlineDate) != new DateTime(2008, 3, 28))
                {
                    newFTP = Settings.NewFtpClient();
                    if (newFTP != null) { newFTP.status = 0; }
                    newFTP.download(Path.Combine(directoryToRead, "zipfile.zip"), zipWrite);
                    // Polls once per frame until the client's status reads 3, showing
                    // progressString on both sides of the panel meanwhile.
                    while (newFTP.status != 3)
                    {
                        descriptionText.text = newFTP.progressString;
                        descriptionTextReverse.text = newFTP.progressString;
                        yield return new WaitForEndOfFrame();
                    }
                    // An empty download is discarded; otherwise the archive is unpacked into the
                    // local PDF folder, where the single-file checks below look.
                    if (File.Exists(zipWrite) && new FileInfo(zipWrite).Length == 0)
                    {
                        File.Delete(zipWrite);
                    }
                    else if (File.Exists(zipWrite))
                    {
                        int[] otherThing = new int[1000];
                        lzip.decompress_File(zipWrite, directoryToWrite, otherThing, null, null);
                    }
                }
                // Set on every path through this block, a throw too, so waiting panels are always
                // released. OnDestroy releases them when the panel goes away mid-fetch.
                }
                finally
                {
                    fetchingArchive = false;
                    PlayerPrefs.SetString("PDFs", "Finished Downloading");
                }
            }

            // Panels that did not claim the fetch wait here until the flag leaves "Downloading",
            // whether the fetch finished, threw, or its panel was destroyed.
            while (PlayerPrefs.GetString("PDFs") == "Downloading")
            {
                Debug.Log("Waiting for download");
                yield return new WaitForEndOfFrame();
            }
            // Waits until a file name is assigned, for example by OnPhotonSerializeView.
            while (mySourceFile == "empty")
            {
                yield return null;
            }
            var roomFolder = Path.Combine(Settings.propsLocal, PlayerPrefs.GetInt(Settings.roomID).ToString());
            var typeFolder = Path.Combine(roomFolder, Settings.pdfsLocal);
            var fileName = Path.Combine(typeFolder, mySourceFile);
            Debug.Log("PDF FILENAME:  " + fileName);

            // Rejects names that climb out of the PDF folder, such as "../x.pdf". Both the read
            // path and the download target are checked.
            if (!IsInsideFolder(typeFolder, fileName) || !IsInsideFolder(directoryToWrite, Path.Combine(directoryToWrite, mySourceFile)))
            {
                Debug.LogWarning("PDF file name is not inside the room's PDF folder: " + mySourceFile);
                yield break;
            }

            // Waits each frame while FileLocked reports the file as in use, so a file still being
            // written is not read or replaced.
            while (FileLocked.IsFileLocked(fileName))
            {
                Debug.Log("Waiting for unlock of file");
                yield return new WaitForEndOfFrame();
            }

            // A zero-length file is deleted so that the block below downloads it again.
            if (File.Exists(fileName) && new FileInfo(fileName).Length == 0)
            {
                Debug.Log("Deleted PDF!!");
                File.Delete(fileName);
            }

            // Fetches the single file only when the archive did not supply it. There is no date
            // check here, so an existing file is not refreshed.
            if (!File.Exists(fileName))
            {
                if (!Directory.Exists(typeFolder)) { Directory.CreateDirectory(typeFolder); }
                Debug.Log("I'm downloading again!!!!!!!!!!!!!!!!!!" + fileName);
                Debug.Log(Path.Combine(directoryToRead, mySourceFile));
                newFTP.status = 0;
                newFTP.download(Path.Combine(directoryToRead, mySourceFile), Path.Combine(directoryToWrite, mySourceFile));
                while (newFTP.status != 3)
                {
                    descriptionText.text = newFTP.progressString;
                    descriptionTextReverse.text = newFTP.progressString;
                    yield return new WaitForEndOfFrame();
                }
            }

            // Checked again because the download above may have just written the file.
            while (FileLocked.IsFileLocked(fileName))
            {
                Debug.Log("Waiting for unlock of file");
                yield return new WaitForEndOfFrame();
            }
            byte[] pdfBytes = File.ReadAllBytes(fileName);
            PDFDocument pdfDocument = new PDFDocument(pdfBytes, string.Empty);
            // An invalid document leaves the textures and scale as they were, and the description
            // below is still applied.
            if (pdfDocument.IsValid)
            {
                pageCount = pdfDocument.GetPageCount();
                PDFRenderer pdfRenderer = new PDFRenderer();
                Texture2D pageTexture = pdfRenderer.RenderPageToTexture(pdfDocument.GetPage(PageNumber - 1),
                                                                        pdfDocument.GetPageWidth(PageNumber - 1),
                                                                        pdfDocument.GetPageHeight(PageNumber - 1));

                pageTexture.filterMode = FilterMode.Bilinear;
                pageTexture.anisoLevel = 8;
                // Width over height of the rendered page: a 612 by 792 page gives about 0.773, so
                // the scale below becomes about (6.18, 8, 1).
                float ratio = ((float)pageTexture.width / (float)pageTexture.height);

                GetComponent<MeshRenderer>().material.mainTexture = pageTexture;
                // The same texture goes on the rear quad, found by name anywhere below this
                // transform, so both faces show the page.
                this.transform.FindDeepChild("RearQuadPDF").GetComponent<MeshRenderer>().material.mainTexture = pageTexture;
                if (FileInitialized == 0)
                {
                    this.transform.localScale = new Vector3(8 * ratio, 8, 1);
                }
            }

            // A null or empty description hides both label objects; otherwise it replaces any
            // progress text left from the download.
            if (FileDescription == null || FileDescription.Length == 0)
            {
                descriptionObject.SetActive(false);
                descriptionObjectReverse.SetActive(false);
            }
            else
            {
                descriptionText.text = FileDescription;
                descriptionTextReverse.text = FileDescription;
            }

        }
        /// <summary>
        /// Returns true only when path resolves inside folder, using an ordinal and so
        /// case-sensitive prefix test. The added trailing separator keeps a sibling such as "pdfs2"
        /// from matching "pdfs". With folder "/a/pdfs" and path "/a/pdfs/../x.pdf", the full path
        /// "/a/x.pdf" lacks the prefix "/a/pdfs/", so the result is false. Any exception from
        /// resolving the paths also gives false.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            try
            {
                var baseFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(baseFull, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return false;
            }
        }

        void Update()
        {
            // The fields track the transform only while picked up; otherwise they keep their last
            // values, which are still sent.
            if (pickedUp)
            {
                PositionX = transform.position.x;
                PositionY = transform.position.y;
                PositionZ = transform.position.z;
                RotationX = transform.eulerAngles.x;
                RotationY = transform.eulerAngles.y;
                RotationZ = transform.eulerAngles.z;
                ScaleX = transform.localScale.x;
                ScaleX = transform.localScale.x;
                ScaleY = transform.localScale.y;
                ScaleZ = transform.localScale.z;
            }
        }


        /// <summary>
        /// If several players match, the last one wins. If none matches, holderObject is null.
        /// </summary>
        public void getHolderGameObject()
        {
            holderObject = null;
            List<GameObject> players = new List<GameObject>(GameObject.FindGameObjectsWithTag("Player"));
            foreach (GameObject player in players)
            {
                if (player.GetComponent<SyncText>().myID == holderID)
                {
                    holderObject = player;
                }
            }
        }
        /// <summary>
        /// Writes and reads the same 16 values in the same order. Changing one side without the
        /// other misaligns every later read and can make a cast throw.
        /// </summary>
        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (stream.isWriting)
            {
                stream.SendNext(mySourceFile);
                stream.SendNext(fileID);
                stream.SendNext(PageNumber);
                stream.SendNext(PositionX);
                stream.SendNext(PositionY);
                stream.SendNext(PositionZ);
                stream.SendNext(RotationX);
                stream.SendNext(RotationY);
                stream.SendNext(RotationZ);
                stream.SendNext(ScaleX);
                stream.SendNext(ScaleY);
                stream.SendNext(ScaleZ);
                stream.SendNext(FileDescription);
                stream.SendNext(FileInitialized);
                stream.SendNext(pickedUp);
                stream.SendNext(holderID);
            }
            else
            {
                // Kept only to log whether the file name changed in this update.
                var previousSourceFile = mySourceFile;
                mySourceFile = (string)stream.ReceiveNext();
                fileID = (int)stream.ReceiveNext();
                PageNumber = (int)stream.ReceiveNext();
                // The state before this update, compared below to detect a release.
                bool wasPickedUp = pickedUp;
                PositionX = (float)stream.ReceiveNext();
                PositionY = (float)stream.ReceiveNext();
                PositionZ = (float)stream.ReceiveNext();
                RotationX = (float)stream.ReceiveNext();
                RotationY = (float)stream.ReceiveNext();
                RotationZ = (float)stream.ReceiveNext();
                ScaleX = (float)stream.ReceiveNext();
                ScaleY = (float)stream.ReceiveNext();
                ScaleZ = (float)stream.ReceiveNext();
                FileDescription = (string)stream.ReceiveNext();
                FileInitialized = (int)stream.ReceiveNext();
                pickedUp = (bool)stream.ReceiveNext();
                holderID = (int)stream.ReceiveNext();
                // Attaches only once per pickup, since carrier stays set until release.
                if (pickedUp && carrier == null)
                {
                    getHolderGameObject();
                    // The panel is parented to a new empty child of the holder, so it follows the
                    // holder. Until the holder is in the scene, each update looks for it again.
                    if (holderObject != null)
                    {
                        carrier = new GameObject();
                        carrier.transform.SetParent(holderObject.transform);
                        transform.SetParent(carrier.transform);
                    }
                }
                // On release, the position and rotation come from the last synced values. Scale is
                // not reapplied, and the empty parent is destroyed.
                if (!pickedUp && wasPickedUp)
                {
                    transform.SetParent(null);
                    if (carrier != null) Destroy(carrier);
                    transform.position = new Vector3(PositionX, PositionY, PositionZ);
                    transform.eulerAngles = new Vector3(RotationX, RotationY, RotationZ);
                }
                if (previousSourceFile == mySourceFile)
                {
                    Debug.Log("nothing changed");
                }
                else
                {
                    Debug.Log("WE MADE IT!! " + mySourceFile);
                    Debug.Log("WE MADE IT!! " + fileID);
                }
            }
        }

        /// <summary>
        /// Leaves the flag untouched when another panel is the one fetching.
        /// </summary>
        void OnDestroy()
        {
            if (fetchingArchive) PlayerPrefs.SetString("PDFs", "Finished Downloading");
        }

        /// <summary>
        /// Called when successfully joined a room.
        /// </summary>
        public void OnJoinedRoom()
        {
            // Start does nothing when it has already run.
            Start();
        }
    }
}
