/*
 * Puts the app back at the main menu. It resets the joining flag, disconnects Photon and Photon
 * Voice, turns on the login UI and its Choose Room panel, disables every camera not tagged
 * MainCamera, and then shows the room list and refreshes it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jallator.LoginSystem
{
	public class SetupMainMenu : MonoBehaviour
	{
        GameObject myUILogin;
        GameObject myUIComponents;
        public GameObject UIFromBeginning;

		// Use this for initialization
		void Start() {

            // Stored as the string "false", not as a bool, so readers must compare strings.
            PlayerPrefs.SetString("joining", "false");
            
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.Disconnect();
            }

            PhotonVoiceNetwork.Disconnect();
            Debug.Log("In Setup for Main Menu");
            // GameObject.Find only finds active objects, and this replaces any inspector value.
            UIFromBeginning = GameObject.Find("LoginHolder");
            UIFromBeginning.transform.FindDeepChild("UILogin").gameObject.SetActive(true);

            GameObject ChooseRoom = UnityUtility.FindChild(UIFromBeginning, "Choose Room", true);
            UIChooseRoom chRoom = ChooseRoom.GetComponent<UIChooseRoom>();
            if (!chRoom.gameObject.GetActive())
            {
                chRoom.gameObject.SetActive(true);
            }

            // Only active cameras are returned, so cameras that are already inactive are left as
            // they are.
            Camera[] objects = GameObject.FindObjectsOfType<Camera>();

            foreach(Camera cam in objects)
            {
                if(cam.gameObject.tag == "MainCamera")
                {
                    
                }
                else
                {
                    cam.gameObject.SetActive(false);
                }
            }

            chRoom.Show();
            chRoom.refreshRooms();

        }
	}
}
