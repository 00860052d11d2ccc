/*
 * Builds join-list entries for rooms. AddButton instantiates a button under ParentPanel, labels
 * it, adds up to three JPEG thumbnails from a local folder as child images, and wires the click to
 * ButtonClicked. ButtonClicked writes the room ID, keywords, join key and name into PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using Jallator.LoginSystem;
using System;
using UnityEngine.SceneManagement;
using System.Linq;
using System.IO;
using Path = System.IO.Path;

namespace Jallator.LoginSystem
{
	public class LambdaButtonsJoin : MonoBehaviour
	{
		public GameObject	prefabButton;
		public RectTransform 	ParentPanel;

		private Sprite			newSprite;

		public GameObject 		prefabImage;

		public Toggle			publicToggle;




		void Start()
		{

		}


		/// <summary>
		/// The join key marks visibility after the room ID: host 7, room 42, public, name "Lab"
		/// gives "7.42.1-Lab"; private gives "7.42.0-Lab".
		/// </summary>
		public void ButtonClicked(int roomID, string roomName, int hostID, bool isPublic, RoomsClass roomClass)
		{
			PlayerPrefs.SetInt (LoginSystem.Settings.roomID, roomID);
			PlayerPrefs.SetString(LoginSystem.Settings.currentKeywords,roomClass.Keywords);
			string roomIDToJoin;
			if (isPublic) {
				roomIDToJoin = hostID + "." + roomID + ".1-" + roomName;
			} else {
				roomIDToJoin = hostID + "." + roomID + ".0-" + roomName;
			}
			Debug.Log("Button Clicked: " + roomIDToJoin);
			PlayerPrefs.SetString (LoginSystem.Settings.roomIDToJoin, roomIDToJoin);
			PlayerPrefs.SetString (LoginSystem.Settings.roomName,roomName);
		}

		public void AddButton(string[] thumbNailList, RoomsClass room, string directoryOfThumbnails, bool isPublic)
		{
			GameObject newButton = Instantiate (prefabButton);
			newButton.gameObject.tag = "Temporary Button";
			newButton.transform.SetParent (ParentPanel, false);
			newButton.transform.localScale = new Vector3 (1, 1, 1);

			Button tempButton = newButton.GetComponent<Button>();
			// A HostID of 0 labels the entry with the room name alone. The click then uses the
			// current accountID from PlayerPrefs as host, read at click time. Otherwise the label
			// is "<name>-<HostID>" and the room's own HostID is used.
			if (room.HostID == 0) {
				newButton.GetComponentInChildren<Text> ().text = room.RoomName;
				tempButton.onClick.AddListener(() =>  { ButtonClicked(room.ID, room.RoomName, PlayerPrefs.GetInt(LoginSystem.Settings.accountID), isPublic, room); });
			} else {
				newButton.GetComponentInChildren<Text> ().text = room.RoomName + "-" + room.HostID;
				tempButton.onClick.AddListener(() =>  { ButtonClicked(room.ID, room.RoomName, room.HostID, isPublic, room); });
			}

			int loopcounter = 0;

			// Only names containing "jpg" or ".JPG" are used, and only those count toward the
			// limit of three; other files are skipped. The match is case-sensitive and may occur
			// anywhere in the name, so "photo.Jpg" is skipped. The order of the list decides which
			// three are shown.
			foreach (string file in thumbNailList) {
			
				if (loopcounter < 3) {

					if (file.Contains ("jpg") || file.Contains (".JPG"))
					{

						IMG2Sprite iimg = new IMG2Sprite();
						GameObject newObject = Instantiate (prefabImage);
						newObject.transform.SetParent (newButton.transform, false);	
						Image img = newObject.GetComponent<Image>();
						newSprite = iimg.LoadNewSprite (Path.Combine (directoryOfThumbnails, file), 200.0f);

						img.sprite = newSprite;
						loopcounter++;
					}
				} else {
					break;
				}
			}
		}
	}

}
