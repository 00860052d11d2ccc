/*
 * Shows a 360 photo on a networked sphere and keeps its pose, description and holder in sync over
 * Photon. When it starts, a coroutine makes sure the room's photo archive is local. One sphere
 * downloads and unzips it over FTP while the others wait on a shared PlayerPrefs flag. The
 * coroutine then waits for a source file name, downloads that one file if it is still missing, and
 * loads it as the sphere's texture. OnPhotonSerializeView sends or receives every field; a
 * receiver parents the sphere under the holding player on pickup and detaches it on drop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using UnityEngine.Networking;

namespace Jallator.LoginSystem
{
	public class SpherePictureSettings : Photon.MonoBehaviour
	{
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
        /// <summary>
        /// "empty" means no file has been chosen yet; the coroutine waits until the value changes,
        /// for example through a received update.
        /// </summary>
        public string mySourceFile = "empty";
        public string FileDescription;
		public int FileInitialized;
        /// <summary>
        /// Created inside the coroutine and used for both the archive download and the single-file
        /// download.
        /// </summary>
        ftp newFTP;
        public Text descriptionText;
        public GameObject descriptionObject;
        public Text descriptionTextReverse;
        public GameObject descriptionObjectReverse;
        public bool pickedUp;
        public GameObject holderObject;
        public int holderID;
        /// <summary>
        /// Non-null only while the sphere is attached to a holder; it stops a pickup from being
        /// handled again on later updates.
        /// </summary>
        private GameObject carrier;
        /// <summary>
        /// True only while this sphere owns the "Downloading" claim on the shared archive flag.
        /// </summary>
        private bool fetchingArchive;
        /// <summary>
        /// Start can be reached twice, from Unity and from OnJoinedRoom, so this flag keeps a
        /// second coroutine from starting.
        /// </summary>
        private bool started;
        // Use this for initialization
        void Start() {
            if (started) return;
            started = true;
            StartCoroutine(WaitForSourceFile());
		}

        /// <summary>
        /// Runs in three stages: it syncs the shared archive, waits for mySourceFile, and then
        /// fetches and shows the single picture.
        /// </summary>
        public IEnumerator WaitForSourceFile() {

            // Local folder: propsLocal/<roomID>/photos360MonoLocal. A missing roomID key reads as
            // 0.
            string directoryToWrite = Path.Combine(LoginSystem.Settings.propsLocal, PlayerPrefs.GetInt(LoginSystem.Settings.roomID).ToString()+"/");
            directoryToWrite = Path.Combine(directoryToWrite, LoginSystem.Settings.photos360MonoLocal);
            // Remote folder with the same layout under uploadLocation.
            string directoryToRead = Path.Combine(LoginSystem.Settings.uploadLocation, PlayerPrefs.GetInt(LoginSystem.Settings.roomID).ToString() + "/");
            directoryToRead = Path.Combine(directoryToRead, LoginSystem.Settings.photos360MonoLocal);
            newFTP = LoginSystem.Settings.NewFtpClient();
            

            // Only a sphere that finds exactly "Not Started" downloads. Any other value, including
            // an empty string for a missing key, skips the archive step.
            if (PlayerPrefs.GetString("Photos360") == "Not Started")
            {
                // Claimed before the first yield, so spheres that start later in the same session
                // see "Downloading" and wait.
                PlayerPrefs.SetString("Photos360", "Downloading");
                fetchingArchive = true;
                try {
                
                string zipWrite = Path.Combine(directoryToWrite, "zipfile.zip");

                // A zero-length zip is removed so that it gets fetched again.
                if (File.Exists(zipWrite) && new FileInfo(zipWrite).Length == 0) {
                    File.Delete(zipWrite);
                }

                DateTime onlineDate = newFTP.getFileCreatedDateTime(Path.Combine(directoryToRead, "zipfile.zip"));
                Debug.Log("Zipfile Date " + onlineDate);

                // If the remote copy is newer than the local write time, the local zip is deleted
                // so the next step downloads it. Nothing happens when the online date equals the
                // fixed date in the check.
                if (File.Exists(zipWrite) && onlineDate != new DateTime(2008, 3, 28)) {
                    DateTime localTime = File.GetLastWriteTime(zipWrite);

                    Debug.Log("Last Local Write for "+zipWrite+" "+localTime);
                    if (onlineDate > localTime) {
                        File.Delete(zipWrite);
                    }
                }

                if (!File.Exists(zipWrite) && onlineDate != new DateTime(2008, 3, 28)) {
                
                    if (newFTP != null) {
                        // The status is reset before the download so the wait loop below stops for
                        // this download and not for a status of 3 left from an earlier one.
                        newFTP.status = 0;
                    }
                    newFTP.download(Path.Combine(directoryToRead, "zipfile.zip"), zipWrite);

                    // Polls once per frame until the client reports status 3, showing its progress
                    // text on both faces of the sphere.
                    while (newFTP.status != 3) {
                        descriptionText.text = newFTP.progressString;
                        descriptionTextReverse.text = newFTP.progressString;
                        yield return new WaitForEndOfFrame();
                    }

                    // An empty result is deleted; otherwise the archive is extracted with lzip
                    // into the local photo folder.
                    if (File.Exists(zipWrite) && new FileInfo(zipWrite).Length == 0) {
                        File.Delete(zipWrite);
                    } else if (File.Exists(zipWrite)) {
                        int[] prog = new int[1000];
                        lzip.decompress_File(zipWrite, directoryToWrite, prog);
                    }
                }
                
                } finally {
                    // Runs even when an exception ends the block, so spheres waiting on
                    // "Downloading" are always released.
                    fetchingArchive = false;
                    PlayerPrefs.SetString("Photos360", "Finished Downloading");
                }
            }

            // Spheres that did not claim the download wait here until the claiming sphere
            // finishes.
            while (PlayerPrefs.GetString("Photos360") == "Downloading")
            {
                Debug.Log("Waiting for download");
                yield return new WaitForEndOfFrame();
            }

            // Polls each frame until a source file name has been set.
            while (mySourceFile == "empty") {
                 yield return null;
            }

            // Builds the same local folder as directoryToWrite, but without the trailing slash, so
            // fileName and downloadTarget point at the same file.
            string roomFolder = Path.Combine(LoginSystem.Settings.propsLocal, PlayerPrefs.GetInt(LoginSystem.Settings.roomID).ToString());
            
            string typeFolder = Path.Combine(roomFolder, LoginSystem.Settings.photos360MonoLocal);
			string fileName = Path.Combine (typeFolder, mySourceFile);
			string downloadTarget = Path.Combine(directoryToWrite, mySourceFile);
			// Rejects names that leave the photo folder. For example, "../x.jpg" resolves outside
			// the folder, and a rooted name replaces the folder entirely in Path.Combine.
			if (!IsInsideFolder(typeFolder, fileName) || !IsInsideFolder(directoryToWrite, downloadTarget)) {
				Debug.LogError("Source file is outside the photo folder: " + mySourceFile);
				yield break;
			}
			// An empty local file is treated as missing and downloaded again.
			if (File.Exists(fileName) && new FileInfo(fileName).Length == 0) {
				File.Delete(fileName);
			}
			if (!File.Exists (fileName)) {
				// The folder must exist before the FTP client writes into it.
				if (!Directory.Exists(typeFolder)) {
					Directory.CreateDirectory (typeFolder);
				}

                newFTP.status = 0;
                newFTP.download(Path.Combine(directoryToRead, mySourceFile), downloadTarget);

                // Unlike the archive loop, this one also turns on both progress labels.
                while (newFTP.status != 3) {
                    descriptionText.gameObject.SetActive(true);
                    descriptionTextReverse.gameObject.SetActive(true);
                    descriptionText.text = newFTP.progressString;
                    descriptionTextReverse.text = newFTP.progressString;
                    yield return new WaitForEndOfFrame();
                }
			}
			// Waits until FileLocked no longer reports the file, so the picture is not read while
			// it is still being written.
			while (FileLocked.IsFileLocked (fileName)) {
                yield return new WaitForEndOfFrame();
            }
            LoadPicture(fileName);
            // Without a description both labels are hidden; with one, the description replaces the
            // progress text left on them.
            if(FileDescription == null || FileDescription.Length == 0) {
                descriptionObject.SetActive(false);
                descriptionObjectReverse.SetActive(false);
            } else {
                descriptionText.text = FileDescription;
                descriptionTextReverse.text = FileDescription;
            }
        }

        /// <summary>
        /// Matches players by SyncText.myID. If there are duplicates the last match wins, and if
        /// none match, holderObject is null.
        /// </summary>
        public void getHolderGameObject() {
            // Cleared first so that a holder found on an earlier call is not kept.
            holderObject = null;

            List<GameObject> list = new List<GameObject>(GameObject.FindGameObjectsWithTag("Player"));
            foreach (GameObject ob in list)
            {
                if (ob.GetComponent<SyncText>().myID == holderID)
                {
                    holderObject = ob;
                }
            }
        }

		void Update () {
            // While the sphere is held, the fields follow the world position, world Euler angles
            // and local scale, so the values sent match where the sphere currently is.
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
        /// Appends one separator so a sibling such as ".../photos2/a.jpg" does not match the root
        /// ".../photos/". The comparison is ordinal, so it is case-sensitive.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path) {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
        }

        void LoadPicture(string fileName) {
            GameObject ui = GameObject.FindGameObjectWithTag("UI");

            // A 4×4 placeholder that LoadImage resizes to the image's own size.
            Texture2D tex = new Texture2D(4, 4);
            byte[] fileData;
            
            
            fileData = File.ReadAllBytes(fileName);
            tex.LoadImage(fileData); //..this will auto-resize the texture dimensions.
            

            // Renderer.material gives this object its own material instance, so other spheres keep
            // their textures.
            GetComponent<Renderer>().material.mainTexture = tex;
            fileData = null;
            // Frees assets and memory that are no longer referenced after a large image has been
            // loaded.
            Resources.UnloadUnusedAssets();
            GC.Collect();
        }
		public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
			// The sixteen values must be sent and received in the same order and with the same
			// types; the casts below depend on this.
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

				// The old pickup flag is kept so that pickup and drop react only to a change, not to
				// every update.
                bool wasPickedUp = pickedUp;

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
                this.pickedUp = (bool)stream.ReceiveNext();
                this.holderID = (int)stream.ReceiveNext();

                // On pickup, the sphere is parented under a new empty child of the holder, so it
                // follows that player. Until the holder is in the scene, each update looks again.
                if(pickedUp == true && carrier == null) {
                    getHolderGameObject();
                    if (holderObject != null) {
                        carrier = new GameObject();
                        carrier.transform.SetParent(holderObject.transform);
                        this.transform.SetParent(carrier.transform);
                    }
                }

                // On drop, the sphere is detached to the scene root and the empty child destroyed.
                if (pickedUp == false && wasPickedUp == true) {
                    this.transform.SetParent(null);
                    if (carrier != null) Destroy(carrier);
                }
			}
		}

        /// <summary>
        /// A sphere destroyed while it fetches the archive releases the spheres waiting on it.
        /// </summary>
        void OnDestroy() {
            if (fetchingArchive) PlayerPrefs.SetString("Photos360", "Finished Downloading");
        }

        /// <summary>
        /// Photon callback. It starts the download-and-load coroutine after a room is joined, unless
        /// Start has already started it.
        /// </summary>
        public void OnJoinedRoom() {
            Start();
        }
	}
}
