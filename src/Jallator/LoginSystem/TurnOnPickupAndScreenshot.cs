/*
 * Each time this object is enabled, it shows the submenu if the stored room permission string
 * contains Owner or Editor, and hides it otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Jallator.UIWidgets;
using Newtonsoft.Json;



namespace Jallator.LoginSystem
{
    public class TurnOnPickupAndScreenshot : UnityEngine.MonoBehaviour
    {
        public GameObject submenu;

        void OnEnable()
        {
            if (PlayerPrefs.GetString(LoginSystem.Settings.roomPermission).Contains("Owner") || PlayerPrefs.GetString(LoginSystem.Settings.roomPermission).Contains("Editor"))
            {
                submenu.SetActive(true);
            }
            else
            {
                submenu.SetActive(false);
            }
 

        }

    }
}
