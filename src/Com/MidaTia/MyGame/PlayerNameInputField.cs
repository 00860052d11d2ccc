/*
 * Restores a previously saved player name into the attached InputField when the scene starts. Each
 * later name change is both stored under a preferences key and handed to the network player name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Com.MidaTia.MyGame
{
    [RequireComponent(typeof(InputField))]
    public class PlayerNameInputField : MonoBehaviour
    {
        #region Private Constants
        static string playerNamePrefKey = "PlayerName";
        #endregion
        #region MonoBehaviour CallBacks
        void Start()
        {
            string defaultName = string.Empty;
            InputField _inputField = this.GetComponent<InputField>();
            if (_inputField != null)
            {
                // Only a saved name overwrites the field. Without one, the field keeps whatever
                // text it already had.
                if (PlayerPrefs.HasKey(playerNamePrefKey))
                {
                    defaultName = PlayerPrefs.GetString(playerNamePrefKey);
                    _inputField.text = defaultName;
                }
            }
        }
        #endregion

        #region public Methods

        public void SetPlayerName(string value)
        {
            // The network name gets a trailing space but the stored preference keeps the raw
            // value, so a saved "Ann" is sent as "Ann " again after every restart and edit.
            PhotonNetwork.playerName = value + " ";
            PlayerPrefs.SetString(playerNamePrefKey, value);
        }
        #endregion

    }
}
