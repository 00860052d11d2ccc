/*
 * Adds a contact to the current group. Show displays the stored group name. InsertContact posts
 * the host account ID, the typed email or nickname, the chosen permission and the current group
 * ID. On a reply of exactly true, the window closes and reopens the group edit window, which
 * reloads its contact list.
 */
using UnityEngine;
using UnityEngine.UI;
using Jallator.UIWidgets;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace Jallator.LoginSystem
{
    public class UIAddGroupGuest : UIWidget
    {
        public Text groupName;
        public InputField emailOrNickNameInput;
        public Dropdown permissionDropDown;
        public UIGroupEdit editWindow;
 
        public override void Show()
        {
            base.Show();
            groupName.text = PlayerPrefs.GetString(LoginSystem.Settings.currentGroupName);
           
        }

        public void InsertContact()
        {
            StartCoroutine(InsertContactInternal());
        }

        public IEnumerator InsertContactInternal()
        {
            WWWForm newForm = new WWWForm();
            newForm.AddField("hostID", PlayerPrefs.GetInt(LoginSystem.Settings.accountID));
            // Input that passes email validation goes in the email field with an empty nickname,
            // and any other input is sent as a nickname, so both fields are posted in either case.
            if (LoginSystem.ValidateEmail(emailOrNickNameInput.text))
            {
                newForm.AddField("email", emailOrNickNameInput.text);
                newForm.AddField("nickname", string.Empty);
            }
            else
            {
                newForm.AddField("email", string.Empty);
                newForm.AddField("nickname", emailOrNickNameInput.text);
            }
            
            // The permission is sent as the dropdown's visible caption text, not its index.
            newForm.AddField("Permission", permissionDropDown.captionText.text);
            newForm.AddField("GroupID", PlayerPrefs.GetInt(LoginSystem.Settings.currentGroupID));

            WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.insertGroupContactsPHP, newForm);
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (w.error != null)
            {
                UnityEngine.Debug.LogError(w.error);
            }
            UnityEngine.Debug.Log(w.text);

            // Any other reply, including a failed request, leaves this window open with the input
            // kept.
            if (w.text == "true")
            {
                Close();
                editWindow.Show();
            }

            w.Dispose();
        }

       


    }
}
