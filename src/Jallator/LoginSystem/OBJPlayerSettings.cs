/*
 * Loads a networked OBJ prop for a room. On start it waits for a shared archive download, then for
 * the synced source file name, fetches that model's folder by FTP if it is absent, and finally
 * builds the mesh, scales it, adds colliders and applies a texture or random colours. A
 * PlayerPrefs entry named "OBJs" coordinates the instances, so only the one that finds "Not
 * Started" fetches and unzips the archive while the others wait. Photon serialization syncs the
 * file name, transform values and holder, and a receiving copy parents itself under a carrier
 * attached to the holding player while it is picked up. DownloadOBJ fills fileList and sets
 * allFilesDownloaded; WaitForSourceFile polls that flag, and goOBJ then reads the list.
 */
using UnityEngine;
using System.Collections;
using Photon;
using System.IO;
using System;
using System.Collections.Generic;
using Jallator.LoginSystem;

namespace Jallator.LoginSystem
{
    public class OBJPlayerSettings : Photon.MonoBehaviour
    {
        /// <summary>
        /// Shortcut to the shared login settings, which supply the local and remote folder names,
        /// the room key and the FTP clients.
        /// </summary>
        static LoginSettings Settings { get { return LoginSystem.Settings; } }

        //Photon Parameters  
        public string mySourceFile = "empty";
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
        /// <summary>
        /// Zero means goOBJ first rescales the parent so the model's larger side is 6 units; any
        /// other value keeps the parent scale that was synced.
        /// </summary>
        public int FileInitialized;
        public UnityEngine.UI.Text descriptionText;
        public GameObject descriptionObject;
        public UnityEngine.UI.Text descriptionTextReverse;
        public GameObject descriptionObjectReverse;
        public Material standardMaterial;
        public Material transparentMaterial;
        public Material noMTLMaterial;
        public Material noMTLTransperantMaterial;
        /// <summary>
        /// True when no MTL file is found for the model; goOBJ then loads it with the no-MTL
        /// materials and may tint each material at random.
        /// </summary>
        private bool useMyColors = false;
        public string helloName;
        /// <summary>
        /// Photon ID of the player carrying this object, matched against SyncText.myID in
        /// getHolderGameObject.
        /// </summary>
        public int holderID;
        public bool pickedUp;
        public GameObject holderObject;
        /// <summary>
        /// Empty object created under the holder while the prop is picked up; this transform is
        /// parented to it, and it is destroyed on drop.
        /// </summary>
        private GameObject carrier;
        /// <summary>
        /// True only while this instance is fetching the shared archive, so OnDestroy can release
        /// the "OBJs" flag if the object dies mid-download.
        /// </summary>
        private bool fetchingArchive;
        public GameObject holdOnWindow;
        /// <summary>
        /// FTP client used for the archive and for files in subfolders; progress is polled through
        /// status and progressString.
        /// </summary>
        private global::ftp newFTP;
        /// <summary>
        /// Names listed in the model's server folder by DownloadOBJ; goOBJ waits for each listed
        /// file to exist and unlock before loading.
        /// </summary>
        public string[] fileList;
        /// <summary>
        /// Set by DownloadOBJ once every listed file is fetched; WaitForSourceFile polls it before
        /// starting goOBJ.
        /// </summary>
        public bool allFilesDownloaded = false;

        //Obj Loader for one or many Obj Files
        public IEnumerator goOBJ()
        {
            GameObject mainUI = GameObject.FindGameObjectWithTag("UI");

            UnityEngine.Debug.Log("In GoOBJ!!!!222" + helloName);

            //If there isn't an MTL file just use some colors

            useMyColors = true;
            // Scans the OBJ's folder as it is now; any path containing "mtl" anywhere, folder
            // names included, turns colour mode off.
            string[] files = Directory.GetFiles(Path.GetDirectoryName(helloName));
            foreach (string f in files)
            {
                if (f.Contains("mtl"))
                {
                    useMyColors = false;
                }
            }

            // Waits frame by frame for every listed name that is longer than four characters and
            // contains a dot to appear on disk and then unlock, so the loader never reads a
            // half-written file; such a name containing "mtl" also turns colour mode off.
            foreach (string fileNameFromDir in fileList)
            {
                if (fileNameFromDir != null)
                {
                    if (fileNameFromDir.Length > 4)
                    {
                        if (fileNameFromDir.Contains("."))
                        {
                            string localName = Path.GetDirectoryName(helloName) + "/" + UIRoom.GetFileName(fileNameFromDir);
                            while (!File.Exists(localName))
                            {
                                yield return new WaitForEndOfFrame();
                            }

                            while (FileLocked.IsFileLocked(localName))
                            {
                                yield return new WaitForEndOfFrame();
                            }

                            if (fileNameFromDir.Contains("mtl"))
                            {
                                useMyColors = false;
                            }
                        }
                    }
                }
            }

            GameObject[] myObjectArray;

            // With an MTL present the file is loaded with material support, otherwise with the
            // no-MTL materials; either way the code first waits for the OBJ itself to unlock.
            if (!useMyColors)
            {
                //go for with colors
                while (FileLocked.IsFileLocked(helloName))
                {
                    yield return new WaitForEndOfFrame();
                }
                // If loading with MTL materials throws, the catch loads the same file again with
                // the no-MTL materials, so a bad material file still yields a mesh.
                try
                {
                    Debug.Log("going for it with objreader");
                    myObjectArray = ObjReader.use.ConvertFile(helloName, true, standardMaterial, transparentMaterial);
                }
                catch
                {
                    Debug.Log("didn't like obj file");
                    myObjectArray = ObjReader.use.ConvertFile(helloName, false, noMTLMaterial, noMTLTransperantMaterial);
                }
            }
            else
            {
                while (FileLocked.IsFileLocked(helloName))
                {
                    yield return new WaitForEndOfFrame();
                }
                myObjectArray = ObjReader.use.ConvertFile(helloName, false, noMTLMaterial, noMTLTransperantMaterial);
            }

            // Only the first returned object is used from here on; making it a child means scaling
            // the parent also scales the model.
            myObjectArray[0].transform.SetParent(transform);

            //[changing the size of the OBJ so we guarantee it is the same size for everyone's perspective ()
            if (FileInitialized == 0)
            {
                // For a new file the child is reset to unit scale, then the parent is multiplied
                // by 6 divided by the larger of the world bounds height or width. Example: bounds
                // 2 wide and 3 tall give a ratio of 2, so the height becomes 6 units. The bounds
                // are read before the rotation reset below.
                myObjectArray[0].transform.localScale = new Vector3(1, 1, 1);
                float ratio;
                if (myObjectArray[0].GetComponent<Renderer>().bounds.size.y > myObjectArray[0].GetComponent<Renderer>().bounds.size.x)
                {
                    ratio = 6f / myObjectArray[0].GetComponent<Renderer>().bounds.size.y;
                }
                else
                {
                    ratio = 6f / myObjectArray[0].GetComponent<Renderer>().bounds.size.x;
                }
                transform.localScale = new Vector3(transform.localScale.x * ratio, transform.localScale.y * ratio, transform.localScale.z * ratio);
            }
            else
            {
                // An initialized file keeps the parent scale already received from the network;
                // only the child is reset.
                myObjectArray[0].transform.localScale = new Vector3(1, 1, 1);
            }
            //changing the size of the OBJ so we guarantee it is the same size for everyone's perspective (end)]

            //set it's rotation to zero!
            myObjectArray[0].transform.localRotation = Quaternion.identity;
            //set it's position to zero
            myObjectArray[0].transform.position = transform.position;

            // The triangles array holds three vertex indices per triangle, so the value logged and
            // tested against 255 is three times the triangle count; 86 or more triangles take the
            // first branch.
            Debug.Log("Triangles : " + myObjectArray[0].gameObject.GetComponent<MeshFilter>().mesh.triangles.Length);

            if (myObjectArray[0].gameObject.GetComponent<MeshFilter>().mesh.triangles.Length > 255)
            {
                // Large meshes get a trigger capsule, a solid non-convex mesh collider and a
                // kinematic rigidbody, so physics does not move the model.
                myObjectArray[0].gameObject.AddComponent<CapsuleCollider>().isTrigger = true;
                myObjectArray[0].gameObject.AddComponent<MeshCollider>().isTrigger = false;
                myObjectArray[0].gameObject.AddComponent<Rigidbody>().isKinematic = true;
            }
            else
            {
                // Small meshes get a convex mesh collider as the trigger, since Unity allows
                // triggers only on convex mesh colliders, plus a second, solid mesh collider.
                myObjectArray[0].gameObject.AddComponent<MeshCollider>().convex = true;
                myObjectArray[0].gameObject.GetComponent<MeshCollider>().isTrigger = true;
                myObjectArray[0].gameObject.AddComponent<MeshCollider>().isTrigger = false;

            }

            //"Safeguard"  If there are no textures/mtl used, we check to see if there are supporting picture files 
            if (myObjectArray[0].GetComponent<MeshRenderer>().materials[0].mainTexture == null)
            {
                // When the first material has no texture, the largest file in the OBJ's folder
                // whose name contains ".jpg" or "JPG" is used instead. Example: a.jpg at 10 KB and
                // b.JPG at 50 KB pick b.JPG; when sizes are equal the earlier file stays.
                string directoryOfOBJ = Path.GetDirectoryName(helloName);
                DirectoryInfo mainFolder = new DirectoryInfo(directoryOfOBJ);
                FileInfo[] mainFiles = mainFolder.GetFiles();
                int indexMaxSizeJPG = -1;
                int rollingIndex = 0;
                foreach (FileInfo foundFile in mainFiles)
                {
                    if (foundFile.Name.Contains(".jpg") || foundFile.Name.Contains("JPG"))
                    {
                        if (indexMaxSizeJPG == -1)
                        {
                            indexMaxSizeJPG = rollingIndex;
                        }
                        else if (mainFiles[indexMaxSizeJPG].Length < mainFiles[rollingIndex].Length)
                        {
                            indexMaxSizeJPG = rollingIndex;
                        }

                    }
                    rollingIndex++;
                }
                if (indexMaxSizeJPG != -1)
                {
                    while (FileLocked.IsFileLocked(mainFiles[indexMaxSizeJPG].FullName))
                    {
                        yield return new WaitForEndOfFrame();
                    } //waiting for file lock
                    byte[] fileContents = File.ReadAllBytes(mainFiles[indexMaxSizeJPG].FullName);
                    // The 4 by 4 size is only a starting size; LoadImage resizes the texture to
                    // the image's own dimensions.
                    Texture2D texty = new Texture2D(4, 4);
                    texty.LoadImage(fileContents);
                    // Reading .material gives this renderer its own material instance before the
                    // texture is set.
                    myObjectArray[0].GetComponent<MeshRenderer>().material.mainTexture = texty;
                }
                else if (useMyColors)
                {
                    Debug.Log("one part");
                    int testInt = 0;
                    foreach (Material m in myObjectArray[0].GetComponent<MeshRenderer>().materials)
                    {

                        Debug.Log("other part");
                        // Random.Range with integers excludes the upper bound, so each material
                        // draws 0 to 5 and gets one of six colours.
                        testInt = UnityEngine.Random.Range(0, 6);
                        if (testInt == 0)
                        {
                            m.color = Color.blue;
                        }
                        else if (testInt == 1)
                        {
                            m.color = Color.green;
                        }
                        else if (testInt == 2)
                        {
                            m.color = Color.red;
                        }
                        else if (testInt == 3)
                        {
                            m.color = Color.magenta;
                        }
                        else if (testInt == 4)
                        {
                            m.color = Color.yellow;
                        }
                        else if (testInt == 5)
                        {
                            m.color = Color.grey;
                        }
                        else
                        {
                            m.color = Color.white;
                        }

                    }
                }
            }

            // The front and reverse description objects are hidden whether or not FileDescription
            // has text.
            if (FileDescription == null || FileDescription.Length == 0)
            {
                descriptionObject.SetActive(false);
                descriptionObjectReverse.SetActive(false);
            }
            else
            {
                descriptionObject.SetActive(false);
                descriptionObjectReverse.SetActive(false);
            }
        }
        /// <summary>
        /// Finds the player whose SyncText.myID equals holderID and stores it in holderObject; it
        /// is called when a pickup is received.
        /// </summary>
        public void getHolderGameObject()
        {
            // Cleared first so it stays null when no Player-tagged object has a matching myID; if
            // several match, the last one wins.
            holderObject = null;
            List<GameObject> foundPlayers = new List<GameObject>(GameObject.FindGameObjectsWithTag("Player"));
            foreach (GameObject player in foundPlayers)
            {
                if (player.GetComponent<SyncText>().myID == holderID)
                {
                    holderObject = player;
                }
            }
        }

        void Update()
        {
            // While the prop is carried, the transform is copied into the synced fields each
            // frame, so serialization sends wherever the carrier has moved it.
            if (pickedUp)
            {
                PositionX = this.transform.position.x;
                PositionY = this.transform.position.y;
                PositionZ = this.transform.position.z;
                RotationX = this.transform.eulerAngles.x;
                RotationY = this.transform.eulerAngles.y;
                RotationZ = this.transform.eulerAngles.z;
                ScaleX = this.transform.localScale.x;
                ScaleY = this.transform.localScale.y;
                ScaleZ = this.transform.localScale.z;
            }

        }

        private bool started;

        void Start()
        {
            // Start also runs from OnJoinedRoom; this flag keeps a second WaitForSourceFile
            // coroutine from starting.
            if (started) return;
            started = true;
            StartCoroutine(WaitForSourceFile());
        }
        /// <summary>
        /// Runs once per instance from Start: it syncs the shared archive, waits for the file name,
        /// checks the path, downloads the model folder if needed, then starts goOBJ.
        /// </summary>
        public IEnumerator WaitForSourceFile()
        {
            int i = 0;

            // The local target is propsLocal/roomID/objLocal and the remote source is
            // uploadLocation/roomID/objLocal, with the room ID read from PlayerPrefs under the key
            // Settings.roomID.
            string directoryToWrite = Path.Combine(Settings.propsLocal, PlayerPrefs.GetInt(Settings.roomID).ToString());
            directoryToWrite = Path.Combine(directoryToWrite, Settings.objLocal);

            string directoryToRead = Path.Combine(Settings.uploadLocation, PlayerPrefs.GetInt(Settings.roomID).ToString() + "/");
            directoryToRead = Path.Combine(directoryToRead, Settings.objLocal);
            newFTP = Settings.NewFtpClient();

            // The "OBJs" PlayerPrefs entry is shared by every instance. Only one that finds "Not
            // Started" downloads the archive; it marks the entry "Downloading" so the others wait
            // in the loop below until it becomes "Finished Downloading".
            if (PlayerPrefs.GetString("OBJs") == "Not Started")
            {

                PlayerPrefs.SetString("OBJs", "Downloading");
                fetchingArchive = true;
                try
                {

                string zipWrite = Path.Combine(directoryToWrite, "zipfile.zip");
                // A zero-length zip is treated as a failed download and deleted so it is fetched
                // again.
                if (File.Exists(zipWrite))
                {
                    if (new System.IO.FileInfo(zipWrite).Length == 0)
                        File.Delete(zipWrite);
                }

                DateTime onlineDate = newFTP.getFileCreatedDateTime(Path.Combine(directoryToRead, "zipfile.zip"));
                Debug.Log("Zipfile Date " + onlineDate);

                //only download again when the online file is newer than the local one
                if (File.Exists(zipWrite))
                {

                    // When the server returns this fixed date, there is no comparison and no
                    // download; otherwise a local zip older than the server copy is deleted so it
                    // is replaced.
                    if (onlineDate != new DateTime(2008, 3, 28))
                    {
                        DateTime localDate = System.IO.File.GetLastWriteTime(zipWrite);
                        Debug.Log("Last Local Write for " + zipWrite + " " + localDate);
                        if (onlineDate > localDate)
                        {
                            File.Delete(zipWrite);
                        }

                    }

                }

                if (!File.Exists(zipWrite))
                {
                    if (onlineDate != new DateTime(2008, 3, 28))
                    {
                        // A fresh client fetches the archive; its status is reset to 0 and polled
                        // each frame until it reaches 3, with progressString shown on both
                        // description texts meanwhile.
                        newFTP = Settings.NewFtpClient();
                        if (newFTP != null)
                        {
                            newFTP.status = 0;
                        }
                        newFTP.download(Path.Combine(directoryToRead, "zipfile.zip"), zipWrite);
                        while (newFTP.status != 3)
                        {
                            descriptionText.text = newFTP.progressString;
                            descriptionTextReverse.text = newFTP.progressString;
                            yield return new WaitForEndOfFrame();
                        }
                        
                        if (File.Exists(zipWrite))
                        {
                            // Only a non-empty zip is extracted into the local objLocal folder; an
                            // empty one is deleted.
                            if (new System.IO.FileInfo(zipWrite).Length == 0)
                            {
                                File.Delete(zipWrite);
                            }
                            else
                            {
                                int[] errorL = new int[1000];
                              
                                lzip.decompress_File(zipWrite, directoryToWrite, errorL);
                                
                            }
                        }
                    }
                }

              

                }
                finally
                {
                    // Runs when the try block ends or throws, clearing the local flag and marking
                    // the shared state finished so waiting instances continue.
                    fetchingArchive = false;
                    PlayerPrefs.SetString("OBJs", "Finished Downloading");
                }
            }
            // Instances that did not take the download wait here while another has it marked
            // "Downloading"; the instance that downloaded finds it finished and passes straight
            // through.
            while (PlayerPrefs.GetString("OBJs") == "Downloading")
            {
                Debug.Log("Waiting for download");
                yield return new WaitForEndOfFrame();
            }


            // Waits for Photon to deliver a source file name; after 100 frames without one the
            // object is destroyed. Destruction takes effect at the end of the frame, so the check
            // after the loop stops the coroutine if it resumes.
            while (mySourceFile == null || mySourceFile == "empty" || mySourceFile == string.Empty)
            {
                i += 1;
                if (i >= 100)
                {
                    DestroyObject(this.gameObject);
                }
                yield return new WaitForEndOfFrame();
            }
            if (i >= 100) {
                yield break;
            }
            Debug.Log(mySourceFile);

            helloName = Path.Combine(Settings.propsLocal, PlayerPrefs.GetInt(Settings.roomID).ToString());
            helloName = Path.Combine(helloName, Settings.objLocal);
            Debug.Log("1" + helloName);
            // The model lives in a folder named after the file minus its last four characters.
            // Example: "chair.obj" resolves to propsLocal/roomID/objLocal/chair/chair.obj.
            // mySourceFile needs at least four characters or Substring throws.
            helloName = Path.Combine(helloName, mySourceFile.Substring(0, mySourceFile.Length - 4));
            helloName = Path.Combine(helloName, mySourceFile);
            string objSubFolder = Path.Combine(directoryToWrite, mySourceFile.Substring(0, mySourceFile.Length - 4));
            // The synced name comes from the network, so both the model folder and the file must
            // resolve inside the local objLocal folder; a name such as "../../x.obj" resolves
            // outside it and the coroutine stops.
            if (!IsInsideFolder(directoryToWrite, objSubFolder) || !IsInsideFolder(objSubFolder, helloName))
            {
                Debug.Log("Source file path is outside the room folder: " + mySourceFile);
                yield break;
            }
            Debug.Log("STARTTTT!!!!!" + helloName);
            if (File.Exists(helloName))
            {
                // An empty local OBJ counts as missing, which makes DownloadOBJ fetch its folder
                // again.
                if (new System.IO.FileInfo(helloName).Length == 0)
                {
                    File.Delete(helloName);
                }
            }
            if (!File.Exists(helloName))
            {
                Debug.Log("I'm downloading again!!!!!!!!!!!!!!!!!!" + helloName);
                // DownloadOBJ runs as its own coroutine; this one polls allFilesDownloaded each
                // frame and then lets goOBJ load the model.
                StartCoroutine(DownloadOBJ(directoryToWrite, mySourceFile));
                while (!allFilesDownloaded)
                {
                    yield return new WaitForEndOfFrame();
                }
            }

            StartCoroutine(goOBJ());

        }
        /// <summary>
        /// Returns true only when path resolves to a location below baseFolder.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string path)
        {
            try
            {
                // Trailing separators are trimmed and one is added back, so a base of rooms/1 does
                // not accept rooms/10/x. The comparison ignores case, and any path that
                // GetFullPath rejects returns false.
                string fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                return Path.GetFullPath(path).StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Mirrors the server folder for one model into the local subfolder, one level of
        /// subdirectories deep, and fills fileList along the way.
        /// </summary>
        public IEnumerator DownloadOBJ(string directoryToWrite, string importFileName)
        {
            // Creates the local objLocal folder and a subfolder named after the file minus its
            // last four characters, matching the path WaitForSourceFile checks.
            if (!Directory.Exists(directoryToWrite))
            {
                Directory.CreateDirectory(directoryToWrite);
            }

            string subDirectory = importFileName.Substring(0, importFileName.Length - 4);
            Debug.Log("SubDirectory" + subDirectory);
            string subDirectoryFull = Path.Combine(directoryToWrite, subDirectory);
            Debug.Log("subdirectory Full " + subDirectoryFull);
            if (!Directory.Exists(subDirectoryFull))
            {
                Directory.CreateDirectory(subDirectoryFull);
            }

            // The server path is uploadLocation/roomID/objLocal/<subfolder>/, the same layout as
            // the local copy.
            string serverUploadRoomFolder = Path.Combine(Settings.uploadLocation, PlayerPrefs.GetInt(Settings.roomID).ToString() + "/");

            string serverOBJFolder = Path.Combine(serverUploadRoomFolder, Settings.objLocal);

            string serverOBJSubFolder = Path.Combine(serverOBJFolder, subDirectory + "/");

            Debug.Log("Pesky Folder:  " + serverOBJSubFolder);
            Debug.Log("serverUpload: " + serverUploadRoomFolder);
            // The listing of the server subfolder is kept in fileList, which goOBJ later uses to
            // wait for each file.
            fileList = Settings.ftpClient.directoryListSimple(serverOBJSubFolder);
            string mysubfolder = serverOBJSubFolder;
            foreach (string fileName in fileList)
            {
                Debug.Log("This is ssthe problem areea!!  " + fileName);
                serverOBJSubFolder = mysubfolder;
                if (fileName != null)
                {
                    if (fileName != "." && fileName != ".." && fileName.Length > 0)
                    {
                        // An entry without a dot is treated as a subdirectory. It is mirrored
                        // locally, and each file listed in it is downloaded through the shared
                        // newFTP client, waiting for status 3 and then for the file to unlock.
                        // These files are fetched even if they already exist locally.
                        if (!fileName.Contains("."))
                        {
                            Debug.Log("subdirectory Full " + subDirectoryFull);
                            string localSubSubDirectory = Path.Combine(subDirectoryFull, fileName);
                            Debug.Log("local sub sub : " + localSubSubDirectory);
                            if (!Directory.Exists(localSubSubDirectory))
                            {
                                Directory.CreateDirectory(localSubSubDirectory);
                            }
                            string serverOBJSubSubFolder = Path.Combine(serverOBJSubFolder, fileName);
                            Debug.Log(serverOBJSubSubFolder);
                            string[] subFileList = Settings.ftpClient.directoryListSimple(serverOBJSubSubFolder + "/");
                            foreach (string subFileName in subFileList)
                            {
                                if (subFileName != "." && subFileName != ".." && subFileName.Length > 0)
                                {
                                    Debug.Log("I am about to try and download " + subFileName);
                                    newFTP.status = 0;
                                    newFTP.download(Path.Combine(serverOBJSubSubFolder, subFileName), Path.Combine(localSubSubDirectory, subFileName));
                                    while (newFTP.status != 3)
                                    {
                                        descriptionText.text = newFTP.progressString;
                                        descriptionTextReverse.text = newFTP.progressString;
                                        yield return new WaitForEndOfFrame();
                                    }

                                    while (FileLocked.IsFileLocked(Path.Combine(localSubSubDirectory, subFileName)))
                                    {
                                        yield return new WaitForEndOfFrame();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // An entry with a dot is a file and is fetched only when missing
                            // locally, using a new client that shadows the field; while
                            // progressString is still null, a preparing message is shown instead.
                            Debug.Log("I am about to try and download 2" + fileName + "to" + Path.Combine(subDirectoryFull, fileName));
                            if (!File.Exists(Path.Combine(subDirectoryFull, fileName)))
                            {
                                Debug.Log("I'm downloading again!!!!!!!!!!!!!!!!!!");
                                global::ftp newFTP = Settings.NewFtpClient();

                                string filenameNew = Path.Combine(subDirectoryFull, fileName);

                                newFTP.download(Path.Combine(serverOBJSubFolder, fileName), filenameNew);
                                while (newFTP.status != 3)
                                {
                                    if (newFTP.progressString == null) {
                                        descriptionText.text = "Preparing to Download New File";
                                        descriptionTextReverse.text = "Preparing to Download New File";
                                    }
                                    else {
                                        descriptionText.text = newFTP.progressString;
                                        descriptionTextReverse.text = newFTP.progressString;
                                    }
                                    yield return new WaitForEndOfFrame();
                                }
                                // Waiting for the lock to release keeps goOBJ from reading a file
                                // that is still being written.
                                while (FileLocked.IsFileLocked(filenameNew))
                                {
                                    Debug.Log("Waiting for unlock of file");
                                    yield return new WaitForEndOfFrame();
                                }
                            }
                        }
                    }
                }
            }
            // Signals WaitForSourceFile, which is polling this flag, that the folder is complete.
            allFilesDownloaded = true;
            Debug.LogError(DateTime.Now );
        }

        /// <summary>
        /// Photon calls this for an observed view; the owner writes its fields, and other clients
        /// read them in the same order.
        /// </summary>
        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            // Writes and reads must keep the same order and types, 16 values from mySourceFile to
            // holderID; a new field must go at the same position in both branches.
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
                // The previous file name and pick-up state are kept so changes can be detected
                // after reading.
                string previousSourceFile = mySourceFile;
                bool wasPickedUp = pickedUp;
                mySourceFile = (string)stream.ReceiveNext();
                fileID = (int)stream.ReceiveNext();
                PageNumber = (int)stream.ReceiveNext();
                // Received position, rotation and scale are stored only in the fields; this method
                // does not apply them to the transform.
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

                // On the first update that reports a pickup, an empty carrier is created under the
                // holding player and this object is parented to it so it follows the holder. If
                // the holder isn't found yet, the next update tries again, since carrier stays
                // null.
                if (pickedUp && carrier == null)
                {
                    getHolderGameObject();
                    if (holderObject != null)
                    {
                        carrier = new GameObject();
                        carrier.transform.SetParent(holderObject.transform);
                        this.transform.SetParent(carrier.transform);
                    }
                }
                // The object is unparented and the carrier destroyed only on the change from
                // picked up to dropped.
                if (!pickedUp && wasPickedUp)
                {
                    this.transform.SetParent(null);
                    if (carrier != null) Destroy(carrier);
                }

                if (previousSourceFile == mySourceFile)
                {
                    Debug.Log("nothing changed");
                }
                else
                {
                    //something changed
                    Debug.Log("WE MADE IT!! " + mySourceFile);
                    Debug.Log("WE MADE IT!! " + fileID);
                }
            }

        }

        void OnDestroy()
        {
            // If the object is destroyed while its archive download is in progress, the shared
            // flag is set to finished so other instances stop waiting.
            if (fetchingArchive) PlayerPrefs.SetString("OBJs", "Finished Downloading");
        }

        public void OnJoinedRoom()
        {
            // Lets joining a room trigger the load; the started flag in Start makes repeat calls
            // return at once.
            Start();
        }

    }
}
