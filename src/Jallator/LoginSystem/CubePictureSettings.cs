/*
 * Shows one picture from a room's photo folder on a networked panel, keeping its pose, description
 * and holder in sync through Photon. Start runs once and launches WaitForSourceFile. That
 * coroutine lets the first panel fetch and unzip the room's photo archive over FTP while the
 * others wait on the shared "Photos" preference. It then waits for the file name to arrive from
 * the stream, downloads that single file if it is missing, and calls LoadPicture.
 * OnPhotonSerializeView writes or reads the synced fields in one fixed order and, on the reading
 * side, parents the panel under its holder or detaches it on drop.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ExifLib;

namespace Jallator.LoginSystem{
    public class CubePictureSettings : Photon.MonoBehaviour {
        public int fileID;
        public int PageNumber;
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
		public int FileInitialized;
		public Text descriptionText;
		public GameObject descriptionObject;
		public Text descriptionTextReverse;
		public GameObject descriptionObjectReverse;
		public bool pickedUp;
		public int holderID;
        public GameObject holderObject;
        /// <summary>
        /// WaitForSourceFile treats "empty", null and the empty string alike as "no file name
        /// received yet".
        /// </summary>
        public string mySourceFile="empty";
        public ftp newFTP;
        /// <summary>
        /// Target height of a standalone panel in world units; LoadPicture derives the width from
        /// the image's aspect ratio.
        /// </summary>
        private int ratioControl=7;
        public Renderer reverseRenderer;
        /// <summary>
        /// Empty object placed between the holder and this panel while the panel is picked up; it
        /// is destroyed on drop.
        /// </summary>
        private GameObject carrier;
        /// <summary>
        /// True only while this instance runs the archive download, so that OnDestroy knows to
        /// release the waiting panels.
        /// </summary>
        private bool fetchingArchive;

        private bool started;

        /// <summary>
        /// Runs once, whether the engine or OnJoinedRoom calls it first. Picture points within 2
        /// units of this panel have their grandparent object hidden.
        /// </summary>
        void Start() {
            if (started) return;
            started = true;
            Debug.Log("starting cube picture");
            StartCoroutine(WaitForSourceFile());
            GameObject[] pictures = GameObject.FindGameObjectsWithTag("PicturePoint");
            foreach (GameObject p in pictures) {
                if (Vector3.Distance(this.transform.position,p.transform.position) < 2.0f) {
                    p.transform.parent.parent.gameObject.SetActive(false);
                }
            }
        }

        public IEnumerator WaitForSourceFile() {
            // typeFolder and directoryToWrite resolve to the same local photo folder for the room;
            // directoryToRead is the matching folder under uploadLocation on the server.
            string roomFolder = Path.Combine(LoginSystem.Settings.propsLocal, PlayerPrefs.GetInt(LoginSystem.Settings.roomID).ToString());
            string typeFolder = Path.Combine(roomFolder, LoginSystem.Settings.photosLocal);
            string directoryToWrite = Path.Combine(LoginSystem.Settings.propsLocal, PlayerPrefs.GetInt(LoginSystem.Settings.roomID).ToString() + "/");
            directoryToWrite = Path.Combine(directoryToWrite, LoginSystem.Settings.photosLocal);
            string directoryToRead = Path.Combine(LoginSystem.Settings.uploadLocation, PlayerPrefs.GetInt(LoginSystem.Settings.roomID).ToString() + "/");
            directoryToRead = Path.Combine(directoryToRead, LoginSystem.Settings.photosLocal);
            int i = 0;
            // Only a panel that finds "Not Started" fetches the archive. Setting "Downloading"
            // before the first yield makes every later panel wait in the loop further down.
            if (PlayerPrefs.GetString("Photos") == "Not Started") {
                PlayerPrefs.SetString("Photos", "Downloading");
                fetchingArchive = true;
                try {
                string zipWrite = Path.Combine(directoryToWrite, "zipfile.zip");
                // A zero-length archive left by an earlier transfer is removed so that it gets
                // downloaded again.
                if (File.Exists(zipWrite) && new FileInfo(zipWrite).Length == 0) {
                    File.Delete(zipWrite);
                }
                newFTP = LoginSystem.Settings.NewFtpClient();
                DateTime onlineDate = newFTP.getFileCreatedDateTime(Path.Combine(directoryToRead, "zipfile.zip"));
                Debug.Log("Zipfile Date " + onlineDate);
                // The local archive is deleted, and so replaced, only when the server's date is
                // later than the local last-write time. When the server reports the fixed date
                // compared here, no comparison or download happens.
                if (File.Exists(zipWrite) && onlineDate != new DateTime(2008, 3, 28)) {
                    DateTime fileDate = File.GetLastWriteTime(zipWrite);
                    Debug.Log("Last Local Write for "+zipWrite+" "+fileDate);
                    if (onlineDate > fileDate) {
                        File.Delete(zipWrite);
                    }
                }
                if (!File.Exists(zipWrite) && onlineDate != new DateTime(2008, 3, 28)) {
                    if (newFTP != null) {
                        newFTP.status = 0;
                    }
                    newFTP.download(Path.Combine(directoryToRead, "zipfile.zip"), zipWrite);
                    // The transfer runs elsewhere; each frame this copies progressString to both
                    // faces until status reaches 3.
                    while (newFTP.status != 3) {
                        descriptionText.text = newFTP.progressString;
                        descriptionTextReverse.text = newFTP.progressString;
                        yield return new WaitForEndOfFrame();
                    }
                    // An empty result is discarded. Otherwise the archive is extracted into the
                    // local photo folder, with errCode as the buffer lzip receives.
                    if (File.Exists(zipWrite) && new FileInfo(zipWrite).Length == 0) {
                        File.Delete(zipWrite);
                    } else if (File.Exists(zipWrite)) {
                        int[] errCode = new int[1000];
                        lzip.decompress_File(zipWrite, directoryToWrite, errCode, null, null);
                    }
                }
                } finally {
                    // Runs whether the block finishes or throws, so the "Photos" state always
                    // moves past "Downloading" for this instance.
                    fetchingArchive = false;
                    PlayerPrefs.SetString("Photos", "Finished Downloading");
                }
            }
            while (PlayerPrefs.GetString("Photos") == "Downloading") {
                Debug.Log("Waiting for download");
                yield return new WaitForEndOfFrame();
            }

            // mySourceFile is filled from the network stream. i counts the frames spent waiting;
            // on reaching 100 the panel is destroyed, and the empty branch of the following check
            // skips loading.
            while ((mySourceFile == null)||(mySourceFile=="empty")||(mySourceFile==string.Empty)) {
                i += 1;
                if (i >= 100) {
                    UnityEngine.GameObject.Destroy(this.gameObject);
                }
                yield return null;
            }
            if (i >= 100) {}
            else{
                // A name such as "../x.jpg" that resolves outside either photo folder is rejected
                // before any path built from it is used.
                if (!IsInsideFolder(typeFolder, mySourceFile) || !IsInsideFolder(directoryToWrite, mySourceFile)) {
                    Debug.Log("Photo name points outside the photo folder: " + mySourceFile);
                    yield break;
                }
                var fileName = Path.Combine(typeFolder, mySourceFile);
                Debug.Log("Cube FILENAME:  " + fileName);
                // A zero-length local picture counts as missing and is fetched again.
                if (File.Exists(fileName) && new FileInfo(fileName).Length == 0) {
                    File.Delete(fileName);
                }
                if (!File.Exists(fileName)){ 
                    if (!Directory.Exists(typeFolder)) {
                        Debug.Log("Creating Directory : " + typeFolder);
                        Directory.CreateDirectory(typeFolder);
                    }
                    Debug.Log("I'm downloading again!!!!!!!!!!!!!!!!!!" + fileName);
                    newFTP = LoginSystem.Settings.NewFtpClient();
                    if (newFTP != null) {
                        newFTP.status = 0;
                    }
                    // The write target is inside the same folder as fileName, so the check above
                    // sees the downloaded file on later runs.
                    newFTP.download(Path.Combine(directoryToRead, mySourceFile), Path.Combine(directoryToWrite, mySourceFile));
                    while (newFTP.status != 3) {
                        descriptionText.text = newFTP.progressString;
                        descriptionTextReverse.text = newFTP.progressString;
                        yield return new WaitForEndOfFrame();
                    }
                }
                // The picture is read only once FileLocked reports that it is no longer locked.
                while (FileLocked.IsFileLocked(fileName)) {
                    Debug.Log("Waiting for unlock of file");
                    yield return new WaitForEndOfFrame();
                }
                LoadPicture(fileName);
                // Without a description both labels are hidden. Otherwise the description replaces
                // the progress text they showed during download.
                if (this.FileDescription == null || this.FileDescription.Length == 0) {
                    this.descriptionObject.SetActive(false);
                    this.descriptionObjectReverse.SetActive(false);
                } else {
                    this.descriptionText.text = this.FileDescription;
                    this.descriptionTextReverse.text = this.FileDescription;
                }
            }
        }

        /// <summary>
        /// While picked up, the live transform is copied into the synced fields so that the writing
        /// side of OnPhotonSerializeView sends the current pose.
        /// </summary>
        void Update() {
            if (pickedUp) {
                this.PositionX = this.transform.position.x;
                this.PositionY = this.transform.position.y;
                this.PositionZ = this.transform.position.z;
                this.RotationX = this.transform.eulerAngles.x;
                this.RotationY = this.transform.eulerAngles.y;
                this.RotationZ = this.transform.eulerAngles.z;
                this.ScaleX = this.transform.localScale.x;
                this.ScaleY = this.transform.localScale.y;
                this.ScaleZ = this.transform.localScale.z;
            }
        }

        /// <summary>
        /// Resolves both paths to full form and requires the name to land strictly under
        /// baseFolder. For example, root "/r/photos/" with "a.jpg" gives true, while "../a.jpg"
        /// gives "/r/a.jpg" and returns false.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string name) {
            string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
            root = root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(Path.Combine(root, name));
            // The length test rejects a name that resolves to the folder itself, such as the empty
            // string.
            return full.StartsWith(root, StringComparison.Ordinal) && full.Length > root.Length;
        }

        void LoadPicture(string fileName){
            // The 4x4 size and format are only a starting point; LoadImage replaces them with the
            // decoded image's size and format.
            Texture2D thisTexture = new Texture2D(4, 4, TextureFormat.PVRTC_RGB2, true);
            byte[] fileData = System.IO.File.ReadAllBytes(fileName);
            // The EXIF data is used only for its Orientation value below.
            JpegInfo info = ExifLib.ExifReader.ReadJpeg(fileData, fileName);
            thisTexture.LoadImage(fileData);
            thisTexture.Apply();
            // The height is fixed at ratioControl and the width is kept proportional. A 1400x1050
            // image gives ratio 7/1050 ≈ 0.00667 and width (int)9.33 = 9, so the scale is (9, 7,
            // 0.05).
            float ratio = (float)ratioControl / (float)thisTexture.height;
            int imageWidth = (int)((float)thisTexture.width * ratio);
            // A standalone panel shows the texture on its own front and reverse renderers. A
            // parented panel puts the texture on its parent's renderer and hides itself.
            if (this.transform.parent==null) {
                this.GetComponent<Renderer>().material.mainTexture = thisTexture;
                reverseRenderer.material.mainTexture = thisTexture;
                // An orientation whose name contains "TopRight" is turned by -90 degrees around z.
                if(info.Orientation.ToString().Contains("TopRight")){
                    this.transform.Rotate (0f, 0f, -90f);
                }
                // The scale is set from the image only when FileInitialized is 0; otherwise the
                // panel keeps the scale it already has.
                if (FileInitialized == 0) {
                    this.transform.localScale = new Vector3((float)imageWidth, (float)ratioControl, .05f);
                }
            } else {
                this.transform.parent.gameObject.GetComponent<Renderer>().material.mainTexture = thisTexture;
                this.gameObject.SetActive(false);
            }
            // The file bytes and any assets no longer referenced are released right after the
            // texture is created.
            fileData = null;
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }

        /// <summary>
        /// Uses the last player whose SyncText.myID equals holderID. When no player matches,
        /// holderObject is null.
        /// </summary>
        public void getHolderGameObject() {
            holderObject = null;
            var playerC = new List<GameObject>(GameObject.FindGameObjectsWithTag("Player"));
            foreach (GameObject item in playerC) {
                if (item.GetComponent<SyncText>().myID == holderID) {
                    holderObject = item;
                }
            }
        }

        /// <summary>
        /// The reader must take values in exactly the order and types the writer sends them: 16
        /// values, starting with the file name. Any change must be made to both branches together.
        /// </summary>
        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
            if (stream.isWriting) {
                stream.SendNext(this.mySourceFile);
                stream.SendNext(this.fileID);
                stream.SendNext(this.PageNumber);
                stream.SendNext(this.PositionX);
                stream.SendNext(this.PositionY);
                stream.SendNext(this.PositionZ);
                stream.SendNext(this.RotationX);
                stream.SendNext(this.RotationY);
                stream.SendNext(this.RotationZ);
                stream.SendNext(this.ScaleX);
                stream.SendNext(this.ScaleY);
                stream.SendNext(this.ScaleZ);
                stream.SendNext(this.FileDescription);
                stream.SendNext(this.FileInitialized);
                stream.SendNext(this.pickedUp);
                stream.SendNext(this.holderID);

            } else {
                // Kept only to log whether the received file name differs from the previous one.
                var previousSourceFile = this.mySourceFile;
                this.mySourceFile = (string)stream.ReceiveNext();
                this.fileID = (int)stream.ReceiveNext();
                this.PageNumber = (int)stream.ReceiveNext();
                this.PositionX = (float)stream.ReceiveNext();
                this.PositionY = (float)stream.ReceiveNext();
                this.PositionZ = (float)stream.ReceiveNext();
                this.RotationX = (float)stream.ReceiveNext();
                this.RotationY = (float)stream.ReceiveNext();
                this.RotationZ = (float)stream.ReceiveNext();
                this.ScaleX = (float)stream.ReceiveNext();
                this.ScaleY = (float)stream.ReceiveNext();
                this.ScaleZ = (float)stream.ReceiveNext();
                this.FileDescription = (string)stream.ReceiveNext();
                this.FileInitialized = (int)stream.ReceiveNext();
                // The earlier value lets the drop branch below act only on the change from held to
                // not held.
                bool wasPickedUp = this.pickedUp;
                this.pickedUp = (bool)stream.ReceiveNext();
                this.holderID = (int)stream.ReceiveNext();
                // On pickup, the panel is put under a new empty object that is a child of the
                // holder, so it follows the holder. Until the holder is in the scene, each update
                // looks for it again.
                if (pickedUp && carrier == null) {
                    getHolderGameObject();
                    if (holderObject != null) {
                        carrier = new GameObject();
                        carrier.transform.SetParent(holderObject.transform);
                        this.transform.SetParent(carrier.transform);
                    }
                }
                // On drop, the panel is detached but keeps its world position, and the empty
                // object is destroyed.
                if (!pickedUp && wasPickedUp) {
                    Vector3 temppos = this.transform.position;
                    this.transform.SetParent(null);
                    this.transform.position = temppos;
                    if (carrier != null) Destroy(carrier);
                }
                if (previousSourceFile == mySourceFile){
                    Debug.Log("nothing changed");
                } else {
                    Debug.Log("WE MADE IT!! " + mySourceFile);
                    Debug.Log("WE MADE IT!! " + fileID);
                }
            }
        }

        /// <summary>
        /// A panel destroyed while it fetches the archive releases the panels waiting on it.
        /// </summary>
        void OnDestroy() {
            if (fetchingArchive) PlayerPrefs.SetString("Photos", "Finished Downloading");
        }

        /// <summary>
        /// Calling Start here is harmless if the engine has already run it, because the started
        /// flag makes the second call return at once.
        /// </summary>
        public void OnJoinedRoom() {
            Start();
        }
    }
}
