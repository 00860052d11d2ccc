/*
 * Sends an invite to the server, then loads another scene. InviteCall starts InviteInternal on
 * this component so it can run across frames. InviteInternal posts the host, room, email, nickname
 * and stored account value to invite.php and checks once per frame until the request finishes. On
 * an error it logs the error and stops. On success it logs the reply and loads the scene at build
 * index 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace Jallator.LoginSystem
{

    public class Invite : MonoBehaviour
    {
        static LoginSettings Settings { get { return LoginSystem.Settings; } }
        
        public void InviteCall(int hostID, string hostName, int roomID, string email,string nickName)
        {

            StartCoroutine(InviteInternal(hostID, hostName, roomID, email,nickName));
        }

        public IEnumerator InviteInternal(int hostID, string hostName, int roomID, string email,string nickName)
        {
            WWWForm newForm = new WWWForm();
            newForm.AddField("hostID", hostID);
            newForm.AddField("hostName", hostName);
            newForm.AddField("roomID", roomID);
            newForm.AddField("email", email);
            newForm.AddField("nickname", nickName);
            // The account value is read as a string from PlayerPrefs under the key named in the
            // shared settings.
            newForm.AddField("accountID",PlayerPrefs.GetString(Settings.accountKey));
            WWW w = new WWW(Settings.serverAddress + "/invite.php", newForm);

            Debug.Log("Hello1");
            while (!w.isDone)
            {
                Debug.Log("Helloin");
                yield return new WaitForEndOfFrame();
            }

            if (w.error != null)
            {
                Debug.LogError(w.error);
                yield break;
            }

            Debug.Log("Hello2");
            Debug.Log(w.text.ToString());

            // Runs only after a reply with no error, so a failed invite stays on the current
            // scene.
            SceneManager.LoadScene(1);
        }
        
    }
}
