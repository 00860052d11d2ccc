/*
 * Creates contact entries under ParentPanel from a button prefab. ButtonClicked stores a room ID
 * and a join key in PlayerPrefs. Here the key joins host and room ID with a dot and adds the name
 * after a hyphen: host 7, room 42 and "Lab" give "7.42-Lab".
 */
using UnityEngine;
using UnityEngine.UI;
using Jallator.LoginSystem;
using UnityEngine.SceneManagement;
using System.IO;
using Path = System.IO.Path;

namespace Jallator.LoginSystem
{
	public class LambdaButtonsContacts : MonoBehaviour
	{
		public GameObject	prefabButton;
		public RectTransform 	ParentPanel;

		private Sprite			newSprite;




		void Start()
		{

		}


		public void ButtonClicked(int roomID, int hostID, string roomName)
		{
			Debug.Log ("Button clicked = " + roomID);
			PlayerPrefs.SetInt (LoginSystem.Settings.roomID, roomID);
			var roomIDToJoin = hostID + "."  + roomID + "-" + roomName;
			PlayerPrefs.SetString (LoginSystem.Settings.roomIDToJoin, roomIDToJoin);

		}

		public void AddButton(string contactName, string contactEmail)
		{
			GameObject newButton = Instantiate (prefabButton);
			newButton.gameObject.tag = "Temporary Contact Button";
			newButton.transform.SetParent (ParentPanel, false);
			newButton.transform.localScale = new Vector3 (1, 1, 1);

		}
	}
}
