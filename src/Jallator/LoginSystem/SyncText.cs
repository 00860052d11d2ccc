/*
 * Keeps each player avatar's name tag and block list in step over Photon, and hides or shows
 * avatars according to who blocks whom. Start fills in the owned avatar's name and ID from
 * PlayerPrefs and starts downloading that player's block list from the server; remote copies learn
 * their ID through OnPhotonSerializeView, which then starts their own download. Changes to a list
 * travel as a count plus the last changed ID, which receivers replay. After a change or a finished
 * download, the local account ID is checked against the block lists on both sides, and
 * ShutDownPlayer, PlayerShutMeDown or EnablePlayer toggle the avatar's visuals, sound, voice and
 * colliders.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Jallator.LoginSystem;

namespace Jallator.LoginSystem
{
    public class SyncText : MonoBehaviour
    {
        /// <summary>
        /// Set by the three toggling methods below: 1 after ShutDownPlayer, -1 after
        /// PlayerShutMeDown, 0 after EnablePlayer.
        /// </summary>
        public int blockCode = 0;
        public string myName = "";
        public Text nameTag;
        /// <summary>
        /// IDs blocked by this avatar's account, filled by the server download and by replayed
        /// network changes; List.Add lets the same ID appear twice.
        /// </summary>
        public List<int> blockedIDs = new List<int>();

        public int myID;

        /// <summary>
        /// Count of blockedIDs as last set by the owner or received; receivers compare the old and
        /// new values to tell an addition from a removal.
        /// </summary>
        public int numberBlocked;
        /// <summary>
        /// Account ID of the player running this client, read from PlayerPrefs in Start, so every
        /// avatar instance on one client holds the same value.
        /// </summary>
        private int masterPlayerID;
        public GameObject thisPlayer;

        /// <summary>
        /// The ID most recently added or removed; with numberBlocked it lets a receiver replay one
        /// change, e.g. a count going from 2 to 3 with idToBlock 42 adds 42.
        /// </summary>
        public int idToBlock = 0;



        public int listsDownloaded = 0;
        public int startCalled = 0;


        /// <summary>
        /// relationshipsDownloaded turns true once a download succeeds and never back; the old copy
        /// holds its value from the previous network read so the change is acted on once; the
        /// in-progress flag stops a second request while one is pending.
        /// </summary>
        bool relationshipsDownloaded = false;
        bool oldRelationshipsDownloaded = false;
        bool relationshipsDownloadedInProgress = false;


        /// <summary>
        /// Only the owner's instance reads name and ID from PlayerPrefs; on remote copies myID
        /// stays 0 unless setID ran first, so their download is left to OnPhotonSerializeView once
        /// the ID arrives.
        /// </summary>
        public void Start()
        {

            if (startCalled == 0) {
                masterPlayerID = PlayerPrefs.GetInt(LoginSystem.Settings.accountID);
                if (GetComponent<PhotonView>().isMine)
                {
                    myName = PlayerPrefs.GetString(LoginSystem.Settings.nickName);
                    myID = PlayerPrefs.GetInt(LoginSystem.Settings.accountID);
                    gameObject.name = gameObject.name + "-ID" + myID;
                    // The Photon player name carries the account ID as text, not the nickname.
                    PhotonNetwork.playerName = myID.ToString();
                    nameTag.text = myName;
                }
                else
                {
                }

                if (myID == 0)
                {

                    Debug.Log("Empty ID on photon view" + GetComponent<PhotonView>().viewID + " " + GetComponent<PhotonView>().name);

                }
                else
                {
                    // Set before the coroutine starts so a network read cannot launch a second
                    // request.
                    relationshipsDownloadedInProgress = true;
                    StartCoroutine(getRelationshipList());
                }
            }
            else {
                Debug.Log("We called start more than once");
            }


        }


        /// <summary>
        /// Only the owner updates numberBlocked and idToBlock, since only the owner writes them to
        /// the stream; on remote copies the incoming read has already set them.
        /// </summary>
        public void AddBlockedID(int newBlockedID)
        {
            blockedIDs.Add(newBlockedID);
            if (GetComponent<PhotonView>().isMine)
            {
                numberBlocked = blockedIDs.Count;
                idToBlock = newBlockedID;
            }

        }

        /// <summary>
        /// Remove deletes the first match and does nothing if the ID is absent, but the owner still
        /// refreshes the count and idToBlock.
        /// </summary>
        public void DeleteBlockedID(int newBlockedID)
        {
            blockedIDs.Remove(newBlockedID);
            if (GetComponent<PhotonView>().isMine)
            {
                numberBlocked = blockedIDs.Count;
                idToBlock = newBlockedID;
            }
        }

        public void ChangeNameTag(string stringIn)
        {
            nameTag.text = stringIn;
        }

        public void setID(int idIn)
        {
            myID = idIn;
        }

        /// <summary>
        /// The write and read halves must keep the same order: name, ID, count, last changed ID.
        /// </summary>
        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
            if (stream.isWriting)
            {
                stream.SendNext(myName);
                stream.SendNext(myID);
                stream.SendNext(numberBlocked);
                stream.SendNext(idToBlock);
            }
            else
            {
                string oldname = this.myName;
                int oldNumberBlocked = this.numberBlocked;
                int oldID = this.myID;
                this.myName = (string)stream.ReceiveNext();
                this.myID = (int)stream.ReceiveNext();
                this.numberBlocked = (int)stream.ReceiveNext();
                this.idToBlock = (int)stream.ReceiveNext();

                // Only one change per update is replayed: if the count jumps by two between reads,
                // only idToBlock is added.
                if (oldNumberBlocked != this.numberBlocked)
                {
                    if (!GetComponent<PhotonView>().isMine)
                    {
                        if (this.numberBlocked > oldNumberBlocked)
                        {
                            
                            AddBlockedID(this.idToBlock);
                        }
                        else if (this.numberBlocked < oldNumberBlocked)
                        {
                            
                            DeleteBlockedID(this.idToBlock);
                        }
                    }


                    // If this avatar's owner has blocked the local account it is hidden with
                    // blockCode -1; otherwise it is shown again unless the local player's avatar
                    // lists this avatar's ID.
                    if (blockedIDs.Contains(masterPlayerID))
                    {
                        PlayerShutMeDown(thisPlayer);

                    }
                    else
                    {


                        // Every object tagged Player must carry SyncText, or GetComponent returns
                        // null and the field access throws.
                        List<GameObject> players = new List<GameObject>(GameObject.FindGameObjectsWithTag("Player"));
                        foreach (GameObject player in players)
                        {
                            if (player.GetComponent<SyncText>().myID == masterPlayerID)
                            {
                                if (player.GetComponent<SyncText>().blockedIDs.Contains(myID))
                                {
                                }
                                else
                                {
                                    EnablePlayer(thisPlayer);

                                }
                            }
                            else
                            {
                            }
                        }
                    }

                }

                // Remote copies start their download here, on the first read that brings a nonzero
                // ID.
                if (this.myID != 0 && !relationshipsDownloaded)
                {
                    if (!relationshipsDownloadedInProgress)
                    {
                        relationshipsDownloadedInProgress = true;
                        StartCoroutine(getRelationshipList());
                    }
                }

                // Runs once per remote avatar, on the first read after its download succeeds,
                // because relationshipsDownloaded only turns from false to true; the local
                // player's avatar and those without an ID are skipped.
                if (this.myID != masterPlayerID && this.myID != 0)
                {
                    if (relationshipsDownloaded != oldRelationshipsDownloaded)
                    {
                        List<GameObject> players = new List<GameObject>(GameObject.FindGameObjectsWithTag("Player"));
                        foreach (GameObject player in players)
                        {
                            if (player.GetComponent<SyncText>().myID == masterPlayerID)
                            {
                                if (player.GetComponent<SyncText>().blockedIDs.Contains(myID))
                                {
                                    ShutDownPlayer(gameObject);

                                }
                                else
                                {
                                }
                            }
                            else
                            {
                            }
                        }
                        
                        if (blockedIDs.Contains(masterPlayerID))
                        {
                                PlayerShutMeDown(thisPlayer);
                        }
                    }
                }
                // Stored after the check so the same finished download is not acted on again.
                oldRelationshipsDownloaded = relationshipsDownloaded;

               // The name tag is rewritten only when the received name differs.
               if (oldname == this.myName)
                {
                    Debug.Log("nothing changed");
                }
                else
                {
                    Debug.Log("WE MADE IT!!");
                    ChangeNameTag(this.myName);
                }

                
            }
        }

        /// <summary>
        /// Posts myID as user_id to the block-list script and waits one frame at a time until the
        /// request finishes.
        /// </summary>
        IEnumerator getRelationshipList()
        {

            // Leaving here skips the reset of the in-progress flag, so later network reads do not
            // start another request.
            if (LoginSystem.Settings == null)
                    yield break;
            LoginSystem.logger.LogInfo("[Relationship ] getting blocks: " + myName + "!");

            WWWForm newForm = new WWWForm();
                newForm.AddField("user_id", myID);
                WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.selectBlockListPHP, newForm);

                while (!w.isDone)
                    yield return new WaitForEndOfFrame();

            // Cleared before the error check, so a failed request leaves relationshipsDownloaded
            // false and the next network read starts a new one.
            relationshipsDownloadedInProgress = false;

            if (w.error != null)
            {
                    Debug.LogError(w.error);
                    yield break;
            }
            relationshipsDownloaded = true;
                Debug.Log(w.text);
                // A response containing the text false counts as no block list; otherwise it is
                // parsed as a JSON array of objects with a Player2 field, whose values are
                // appended to any IDs already held.
                if (!w.text.Contains("false"))
                {
                    blockList[] returnedList = JsonConvert.DeserializeObject<List<blockList>>(w.text).ToArray();
                    foreach (blockList element in returnedList)
                    {
                        this.blockedIDs.Add(element.Player2);
                    }

                    // On the owner's avatar every tagged player, this one included, is checked,
                    // and those whose ID is in the downloaded list are hidden with blockCode 1.
                    if (this.GetComponent<PhotonView>().isMine)
                    {
                        //If I am the master, Get all players
                        List<GameObject> players = new List<GameObject>(GameObject.FindGameObjectsWithTag("Player"));
                        foreach (GameObject player in players)
                        {
                            //Check to see if I am blocking players in the scene among my blocked users
                            Debug.Log("I am master, I'm checking if player " + player.GetComponent<SyncText>().myID + "is in master list");
                            if (blockedIDs.Contains(player.GetComponent<SyncText>().myID))
                            {

                                ShutDownPlayer(player);


                            }
                        }
                    }
                    else
                    {

                        // On a remote avatar, it is hidden with blockCode 1 if the local player's
                        // avatar lists its ID, and with -1 if its own list holds the local account
                        // ID.
                        Debug.Log("I am NOT master I am " + myID + " , I'm checking if master has blocked this player");
                        //If I am not the master, Get all players
                        List<GameObject> players = new List<GameObject>(GameObject.FindGameObjectsWithTag("Player"));
                        foreach (GameObject player in players)
                        {
                            //Check if player is master
                            if (player.GetComponent<SyncText>().myID == masterPlayerID)
                            {
                                //Check if master has blocked me
                                if (player.GetComponent<SyncText>().blockedIDs.Contains(myID))
                                {

                                    ShutDownPlayer(thisPlayer);


                                }
                            }
                        }

                        //Check if I should block the master
                        Debug.Log("I am NOT master I am " + myID + " , I'm checking if master is in my list");
                        if (blockedIDs.Contains(masterPlayerID))
                        {
                            PlayerShutMeDown(this.gameObject);

                        }
                    }


                }

            }

        /// <summary>
        /// Disables the first child Canvas, the AudioSource, voice recorder and speaker, and every
        /// child Renderer and Collider; each of these components must exist or the call throws.
        /// Callers here use it when the local player's list holds the target's ID.
        /// </summary>
        public void ShutDownPlayer(GameObject playerToShutDown)
        {
            playerToShutDown.GetComponentInChildren<Canvas>().enabled = false;
            playerToShutDown.GetComponent<AudioSource>().enabled = false;
            playerToShutDown.GetComponent<PhotonVoiceRecorder>().enabled = false;
            playerToShutDown.GetComponent<PhotonVoiceSpeaker>().enabled = false;

            Renderer[] meshes = playerToShutDown.GetComponentsInChildren<Renderer>();
            Debug.Log("Meshes : + " + meshes.Length);
            foreach (Renderer m in meshes)
            {
                m.enabled = false;
            }

            Collider[] allMyColliders = playerToShutDown.GetComponentsInChildren<Collider>();
            foreach (Collider c in allMyColliders)
            {
                c.enabled = false;
            }

            playerToShutDown.GetComponent<SyncText>().blockCode = 1;
        }

        /// <summary>
        /// Same steps as ShutDownPlayer but marks blockCode -1; callers here use it when the
        /// target's own list holds the local account ID.
        /// </summary>
        public void PlayerShutMeDown(GameObject playerToShutDown)
        {
    playerToShutDown.GetComponentInChildren<Canvas>().enabled = false;
            playerToShutDown.GetComponent<AudioSource>().enabled = false;
            playerToShutDown.GetComponent<PhotonVoiceRecorder>().enabled = false;
            playerToShutDown.GetComponent<PhotonVoiceSpeaker>().enabled = false;

            Renderer[] meshes = playerToShutDown.GetComponentsInChildren<Renderer>();
            Debug.Log("Meshes : + " + meshes.Length);
            foreach (Renderer m in meshes)
            {
                m.enabled = false;
            }

            Collider[] allMyColliders = playerToShutDown.GetComponentsInChildren<Collider>();
            foreach (Collider c in allMyColliders )
            {
                c.enabled = false;
            }

            playerToShutDown.GetComponent<SyncText>().blockCode = -1;
        }
        /// <summary>
        /// Undoes either shutdown by re-enabling the same components and resetting blockCode to 0;
        /// called from the network read when this avatar's list lacks the local ID and the local
        /// player's list lacks this avatar's ID.
        /// </summary>
        public void EnablePlayer(GameObject playerToShutDown)
        {
            playerToShutDown.GetComponentInChildren<Canvas>().enabled = true;
            playerToShutDown.GetComponent<AudioSource>().enabled = true;
            playerToShutDown.GetComponent<PhotonVoiceRecorder>().enabled = true;
            playerToShutDown.GetComponent<PhotonVoiceSpeaker>().enabled = true;
           
            Renderer[] meshes = playerToShutDown.GetComponentsInChildren<Renderer>();
            Debug.Log("Meshes : + " + meshes.Length);
            foreach (Renderer m in meshes)
            {
                m.enabled = true;
            }

            Collider[] allMyColliders = playerToShutDown.GetComponentsInChildren<Collider>();
            foreach (Collider c in allMyColliders)
            {
                c.enabled = true;
            }

            playerToShutDown.GetComponent<SyncText>().blockCode = 0;
        }


    }
}

/// <summary>
/// Shape of one element of the server's JSON block-list array; only Player2 is read.
/// </summary>
public class blockList
{
    public int Player2;
}
