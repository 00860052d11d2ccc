/*
 * Builds the entries of a room list. Each AddButton call instantiates a button prefab under
 * ParentPanel, fills in the room's name, host, visibility icon and keywords, and fetches up to
 * three thumbnails into a disk cache. A thumbnail is downloaded synchronously over HTTP only when
 * its local file is missing, and only after a path check keeps it inside its type folder. Clicking
 * a button runs ButtonClicked. It copies the room's details into PlayerPrefs under
 * LoginSystem.Settings keys, where the lobby launcher later reads them, then replaces the room
 * chooser with the room zoom window.
 */
using UnityEngine;
using UnityEngine.UI;
using Jallator.LoginSystem;
using System;
using UnityEngine.SceneManagement;
using System.IO;
using Path = System.IO.Path;

namespace Jallator.LoginSystem
{
	public class LambdaButtons : MonoBehaviour
	{
		public GameObject	prefabButton;
		public RectTransform 	ParentPanel;


		/// <summary>
		/// Holds the last sprite loaded by AddButton. Each thumbnail overwrites it, so after a call
		/// it refers to the last thumbnail loaded.
		/// </summary>
		private Sprite			newSprite;

		public GameObject 		prefabImage;

		public Toggle			publicToggle;
		public Button			editButton;

		public Toggle			cloneRoom;

		public Button			editInvites;

		public  Button			joinButton;

		public UIRoomZoom roomZoomWindow;

		public Scrollbar roomZoomScrollBar;


		void Start()
		{

		}


		public struct thumbListWithType
		{
			public int 		type;
			public string thumbFile;
		}

		/// <summary>
		/// Returns true only if path, once GetFullPath has resolved relative parts such as "..",
		/// lies under folder. The folder gets exactly one trailing separator, so "thumbs" does not
		/// match a sibling such as "thumbs2/a.jpg", and the folder does not count as inside itself.
		/// The comparison is ordinal, hence case-sensitive. Example: folder "props/5/photos" and
		/// path "props/5/photos/../x.jpg" resolve to ".../props/5/photos/" and ".../props/5/x.jpg",
		/// so the result is false.
		/// </summary>
		private static bool IsInsideFolder(string folder, string path)
		{
			string folderFull = Path.GetFullPath (folder).TrimEnd (Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			string pathFull = Path.GetFullPath (path);
			return pathFull.StartsWith (folderFull, StringComparison.Ordinal);
		}


		/// <summary>
		/// Saves the chosen room into PlayerPrefs for the code that runs afterwards. The launcher
		/// reads roomIDToJoin, roomName, hostID and roomID, and baseRoom names the level loaded
		/// when the room is created. The join key is host, room ID and name joined by dots: host 7,
		/// room 42, name "Lab" gives "7.42.Lab". roomZoomWindow and roomZoomScrollBar must be
		/// assigned, and a UIChooseRoom must exist in the scene. Otherwise a NullReferenceException
		/// is thrown after the prefs have already been written.
		/// </summary>
		public void ButtonClicked(int roomID, string roomName, int hostID, string permission, RoomsClass currentRoom, int publicPrivate)
		{
			Debug.Log ("Button clicked = " + roomID);
			PlayerPrefs.SetInt (LoginSystem.Settings.roomID, roomID);
			PlayerPrefs.SetString(LoginSystem.Settings.currentKeywords,currentRoom.Keywords);
			PlayerPrefs.SetString(LoginSystem.Settings.baseRoom,currentRoom.BaseRoom);
			var roomIDToJoin = hostID + "." + roomID + "." + roomName;
			Debug.Log (roomIDToJoin);
			PlayerPrefs.SetString (LoginSystem.Settings.roomIDToJoin, roomIDToJoin);
			PlayerPrefs.SetString (LoginSystem.Settings.roomName,roomName);
			PlayerPrefs.SetInt (LoginSystem.Settings.hostID, hostID);
			PlayerPrefs.SetString (LoginSystem.Settings.hostName,currentRoom.hostName);
			PlayerPrefs.SetInt (LoginSystem.Settings.ownerID, currentRoom.RoomOwnerUserID);
			Debug.Log ("Permission : " + permission);
			PlayerPrefs.SetString (LoginSystem.Settings.roomPermission, permission);
			PlayerPrefs.SetInt (LoginSystem.Settings.publicPrivate, publicPrivate);

			PlayerPrefs.SetString (LoginSystem.Settings.thumb1, currentRoom.thumb1);
			PlayerPrefs.SetString (LoginSystem.Settings.thumb2, currentRoom.thumb2);
			PlayerPrefs.SetString (LoginSystem.Settings.thumb3, currentRoom.thumb3);

			roomZoomWindow.Show ();

			// Sets the zoom window's scrollbar back to value 1 each time a room is opened, so the
			// previous room's scroll offset is not carried over.
			roomZoomScrollBar.value = 1f;
			UIChooseRoom uiChooseRoom = UnityEngine.Object.FindObjectOfType<UIChooseRoom> ();
			uiChooseRoom.Close();


		}

		/// <summary>
		/// Creates one list entry for room at siblingIndex. publicAndPrivate chooses the icons: 3
		/// keeps both, 2 hides the public icon, 1 hides the private icon, and any other value keeps
		/// both and only logs. The same value is passed unchanged to ButtonClicked as the room's
		/// public/private setting.
		/// </summary>
		public void AddButton(RoomsClass room, int siblingIndex, int publicAndPrivate)
		{
			GameObject newButton = Instantiate (prefabButton);
			newButton.gameObject.tag = "Temporary Button";
			newButton.transform.SetSiblingIndex (siblingIndex);
			// With worldPositionStays false, the prefab takes its layout from ParentPanel instead
			// of keeping its world transform. The sibling index is set again after parenting
			// because an index only orders children within the current parent.
			newButton.transform.SetParent (ParentPanel, false);
			newButton.transform.SetSiblingIndex (siblingIndex);
			newButton.transform.localScale = new Vector3 (1, 1, 1);

			Button tempButton = newButton.GetComponent<Button>();
			// The prefab must contain children with these exact names.
			newButton.transform.FindDeepChild ("Room Name Text").GetComponent<Text> ().text = room.RoomName;
			newButton.transform.FindDeepChild ("Host Text").GetComponent<Text> ().text = "Hosted by " + room.hostName;
			if (publicAndPrivate == 3) {

			} 
			else if (publicAndPrivate == 2) {

				newButton.transform.FindDeepChild ("Public Icon").gameObject.SetActive (false);

			}

			else if (publicAndPrivate == 1) {
				newButton.transform.FindDeepChild ("Private Icon").gameObject.SetActive (false);
			} else {
				Debug.Log ("OOOPS in permissions on add button");
			}
			// A non-empty keyword string becomes the description; an empty one hides the
			// description text instead.
			if (room.Keywords != String.Empty) {
				newButton.transform.FindDeepChild ("Description Text").GetComponent<Text> ().text = room.Keywords;
			} else {
				newButton.transform.FindDeepChild ("Description Text").gameObject.SetActive (false);
			}

			// This calls the ButtonClicked method when you click the Button

			tempButton.onClick.AddListener(() =>  { ButtonClicked(room.ID, room.RoomName, room.HostID, room.Permission, room, publicAndPrivate); });


			string firstImageToDownload = "empty";
			string secondImageToDownload = "empty";
			string thirdImageToDownload = "empty";
			string firstImageToDownloadScreenCap = "empty";
			string secondImageToDownloadScreenCap = "empty";
			string thirdImageToDownloadScreenCap = "empty";

			// Type codes 0 to 3 choose the folder named by Settings.photosLocalThumbnails,
			// photos360MonoLocalThumbnails, pdfsLocalThumbnails or objLocalThumbnails. The same
			// folder name is used locally and on the server. Example: room 42, type 0 and thumb1
			// "a.jpg" give propsLocal/42/<photos folder>/a.jpg.
			if (room.thumb1 != null && room.thumb1 != String.Empty) {
				
					string serverDataInside = Path.Combine(LoginSystem.Settings.propsLocal, room.ID.ToString());
					string serverDataOutside = Path.Combine (LoginSystem.Settings.serverDownloadAddress, Path.Combine(LoginSystem.Settings.uploadLocation, room.ID.ToString ()));
						if (room.thumb1type == 0) {
							firstImageToDownload = Path.Combine (serverDataInside + "/", LoginSystem.Settings.photosLocalThumbnails);
							firstImageToDownloadScreenCap = Path.Combine (serverDataOutside + "/", LoginSystem.Settings.photosLocalThumbnails);
						} else if (room.thumb1type == 1) {
							firstImageToDownload = Path.Combine (serverDataInside + "/", LoginSystem.Settings.photos360MonoLocalThumbnails);
							firstImageToDownloadScreenCap = Path.Combine (serverDataOutside + "/", LoginSystem.Settings.photos360MonoLocalThumbnails);
						} else if (room.thumb1type == 2) {
							firstImageToDownload = Path.Combine (serverDataInside, LoginSystem.Settings.pdfsLocalThumbnails);
							firstImageToDownloadScreenCap = Path.Combine (serverDataOutside + "/", LoginSystem.Settings.pdfsLocalThumbnails);
						} else if (room.thumb1type == 3) {
							firstImageToDownload = Path.Combine (serverDataInside, LoginSystem.Settings.objLocalThumbnails);
							firstImageToDownloadScreenCap = Path.Combine (serverDataOutside + "/", LoginSystem.Settings.objLocalThumbnails);
						}
				

				// The type folder is kept before the file name is appended, so IsInsideFolder can
				// check the combined path against it. Path.Combine returns the second argument
				// alone when that argument is rooted, and the check resolves ".." segments. So a
				// thumb name such as "../../x.jpg", or an absolute path, is skipped, and nothing
				// is created, downloaded or shown for it.
				string firstThumbFolder = firstImageToDownload;
				firstImageToDownload = Path.Combine (firstImageToDownload, room.thumb1);
				firstImageToDownloadScreenCap = Path.Combine (firstImageToDownloadScreenCap, room.thumb1);

				if (IsInsideFolder (firstThumbFolder, firstImageToDownload)) {

					Debug.Log ("Directory Location " + Path.GetDirectoryName (firstImageToDownload));
					// The cache folder is created on first use; CreateDirectory also creates any
					// missing parent folders.
					if (!Directory.Exists (Path.GetDirectoryName (firstImageToDownload)))
					{
						Directory.CreateDirectory (Path.GetDirectoryName(firstImageToDownload));
					}

			
					// A file already on disk is reused without contacting the server. DownloadFile
					// blocks the calling frame until the transfer ends and throws on failure. A
					// failure stops the rest of AddButton for this room, but the button has
					// already been created and wired by then.
					if (!File.Exists (firstImageToDownload)) {

						Debug.Log ("downloading :" + firstImageToDownloadScreenCap + " to " + firstImageToDownload);
						System.Net.WebClient localFilePath = new System.Net.WebClient ();
						localFilePath.DownloadFile (firstImageToDownloadScreenCap, firstImageToDownload);
						localFilePath.Dispose ();
					}
					// The first thumbnail goes into the Image the prefab already has on Room
					// Preview Image.
					newSprite = IMG2Sprite.instance.LoadNewSprite (firstImageToDownload, 200.0f);
					newButton.transform.FindDeepChild ("Room Preview Image").GetComponent<Image> ().sprite = newSprite;
				}

			}

			// The second slot repeats the first slot's path, check and download steps using thumb2
			// and thumb2type.
			if (room.thumb2 != null && room.thumb2 != String.Empty) {
				
				string serverDataInside = Path.Combine(LoginSystem.Settings.propsLocal, room.ID.ToString());
				string serverDataOutside = Path.Combine (LoginSystem.Settings.serverDownloadAddress, Path.Combine(LoginSystem.Settings.uploadLocation, room.ID.ToString ()));
						if (room.thumb2type == 0) {
							secondImageToDownload = Path.Combine (serverDataInside + "/", LoginSystem.Settings.photosLocalThumbnails);
							secondImageToDownloadScreenCap = Path.Combine (serverDataOutside + "/", LoginSystem.Settings.photosLocalThumbnails);
						} else if (room.thumb2type == 1) {
							secondImageToDownload = Path.Combine (serverDataInside + "/", LoginSystem.Settings.photos360MonoLocalThumbnails);
							secondImageToDownloadScreenCap = Path.Combine (serverDataOutside + "/", LoginSystem.Settings.photos360MonoLocalThumbnails);
						} else if (room.thumb2type == 2) {
							secondImageToDownload = Path.Combine (serverDataInside, LoginSystem.Settings.pdfsLocalThumbnails);
							secondImageToDownloadScreenCap = Path.Combine (serverDataOutside + "/", LoginSystem.Settings.pdfsLocalThumbnails);
						} else if (room.thumb2type == 3) {
							secondImageToDownload = Path.Combine (serverDataInside, LoginSystem.Settings.objLocalThumbnails);
							secondImageToDownloadScreenCap = Path.Combine (serverDataOutside + "/", LoginSystem.Settings.objLocalThumbnails);
						}
				

				string secondThumbFolder = secondImageToDownload;
				secondImageToDownload = Path.Combine (secondImageToDownload, room.thumb2);
				secondImageToDownloadScreenCap = Path.Combine (secondImageToDownloadScreenCap, room.thumb2);

				if (IsInsideFolder (secondThumbFolder, secondImageToDownload)) {

					Debug.Log ("Directory Location " + Path.GetDirectoryName (secondImageToDownload));
					if (!Directory.Exists (Path.GetDirectoryName (secondImageToDownload)))
					{
						Directory.CreateDirectory (Path.GetDirectoryName(secondImageToDownload));
					}

					if (!File.Exists (secondImageToDownload)) {

						Debug.Log ("downloading :" + secondImageToDownloadScreenCap + " to " + secondImageToDownload);
						System.Net.WebClient localFilePath = new System.Net.WebClient ();
						localFilePath.DownloadFile (secondImageToDownloadScreenCap, secondImageToDownload);
						localFilePath.Dispose ();
					}

					newSprite = IMG2Sprite.instance.LoadNewSprite (secondImageToDownload, 200.0f);
					// Unlike the first slot, this Image component is added to Room Preview Image2
					// at runtime. preserveAspect keeps the thumbnail's proportions inside its
					// rect.
					newButton.transform.FindDeepChild("Room Preview Image2").gameObject.AddComponent<Image>().sprite = newSprite;
					newButton.transform.FindDeepChild("Room Preview Image2").GetComponent<Image>().preserveAspect = true;
				}


			}

			// The third slot repeats the same path, check and download steps using thumb3 and
			// thumb3type.
			if (room.thumb3 != null && room.thumb3 != String.Empty) {
				
				string serverDataInside = Path.Combine(LoginSystem.Settings.propsLocal, room.ID.ToString());
				string serverDataOutside = Path.Combine (LoginSystem.Settings.serverDownloadAddress, Path.Combine(LoginSystem.Settings.uploadLocation, room.ID.ToString ()));
						if (room.thumb3type == 0) {
							thirdImageToDownload = Path.Combine (serverDataInside + "/", LoginSystem.Settings.photosLocalThumbnails);
							thirdImageToDownloadScreenCap = Path.Combine (serverDataOutside + "/", LoginSystem.Settings.photosLocalThumbnails);
						} else if (room.thumb3type == 1) {
							thirdImageToDownload = Path.Combine (serverDataInside + "/", LoginSystem.Settings.photos360MonoLocalThumbnails);
							thirdImageToDownloadScreenCap = Path.Combine (serverDataOutside + "/", LoginSystem.Settings.photos360MonoLocalThumbnails);
						} else if (room.thumb3type == 2) {
							thirdImageToDownload = Path.Combine (serverDataInside, LoginSystem.Settings.pdfsLocalThumbnails);
							thirdImageToDownloadScreenCap = Path.Combine (serverDataOutside + "/", LoginSystem.Settings.pdfsLocalThumbnails);
						} else if (room.thumb3type == 3) {
							thirdImageToDownload = Path.Combine (serverDataInside, LoginSystem.Settings.objLocalThumbnails);
							thirdImageToDownloadScreenCap = Path.Combine (serverDataOutside + "/", LoginSystem.Settings.objLocalThumbnails);
						}
				

				string thirdThumbFolder = thirdImageToDownload;
				thirdImageToDownload = Path.Combine (thirdImageToDownload, room.thumb3);
				thirdImageToDownloadScreenCap = Path.Combine (thirdImageToDownloadScreenCap, room.thumb3);

				if (IsInsideFolder (thirdThumbFolder, thirdImageToDownload)) {

					Debug.Log ("Directory Location " + Path.GetDirectoryName (thirdImageToDownload));
					if (!Directory.Exists (Path.GetDirectoryName (thirdImageToDownload)))
					{
						Directory.CreateDirectory (Path.GetDirectoryName(thirdImageToDownload));
					}

					if (!File.Exists (thirdImageToDownload)) {

						Debug.Log ("downloading :" + thirdImageToDownloadScreenCap + " to " + thirdImageToDownload);
						System.Net.WebClient localFilePath = new System.Net.WebClient ();
						localFilePath.DownloadFile (thirdImageToDownloadScreenCap, thirdImageToDownload);
						localFilePath.Dispose ();
					}
					newSprite = IMG2Sprite.instance.LoadNewSprite (thirdImageToDownload, 200.0f);
				}
			
			}
		}
	}

}
