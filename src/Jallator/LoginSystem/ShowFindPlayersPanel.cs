/*
 * Shows the find-players panel when the room holds someone besides the local player; otherwise it
 * shows a no-players message.
 */
using UnityEngine;
using Jallator.UIWidgets;
using UnityEngine.UI;

namespace Jallator.LoginSystem
{
	public class ShowFindPlayersPanel : MonoBehaviour
	{
        public GameObject findPlayersPanel;
        public MessageBox messageWindow;
        public Text instructions;
        public CanvasGroup canvasToTurnOn;

        public void ShowPanel()
        {
            // The player list includes the local player, so a count of 1 means nobody else is in
            // the room.
            if(PhotonNetwork.playerList.Length > 1) {
                findPlayersPanel.SetActive(true);
                instructions.text = PlayerPrefs.GetString(LoginSystem.Settings.roomName);
            } else
            {
                // The canvas is made visible first so the message box can be seen.
                canvasToTurnOn.alpha = 1.0f;
                messageWindow.gameObject.SetActive(true);
                messageWindow.Show(LoginSystem.Settings.noPlayersInRoom, null, new string[] { "OK" });
            }
        }
	}
}
