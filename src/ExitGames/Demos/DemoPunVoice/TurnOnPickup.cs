/*
 * Drives the pickup toggle UI for the character in myInstantiator.o. SwitchPickup flips the Pickup
 * component's wantPickup flag and recolors the hand icon. Update polls objectInHand each frame to
 * show the cancel button and the picked-up text, and CancelPickup puts the UI back to its idle
 * state. ResetPosition posts the stored room ID to a server script and logs whether the reply
 * contains True.
 */
using Jallator.UIWidgets;

namespace ExitGames.Demos.DemoPunVoice
{
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using System.Collections;
    using UnityEngine.UI;
    using Jallator.LoginSystem;
    using UnityEngine.Events;

    public class TurnOnPickup : MonoBehaviour
    {

        /// <summary>
        /// SwitchPickup and CancelPickup read o without a null check, so the character must be
        /// spawned before the buttons that call them are used.
        /// </summary>
        public CharacterInstantiation myInstantiator;
        public Image handImage;
        public Button cancelButton;
        public GameObject textPickedUp;
        public GameObject textWantPickUp;
        
        public void SwitchPickup()
        {

            // The flag is read and written on the same component, so two presses bring it back to
            // its starting value.
            myInstantiator.o.GetComponent<Jallator.LoginSystem.Pickup>().wantPickup = !myInstantiator.o.GetComponent<Jallator.LoginSystem.Pickup>().wantPickup;
            if (myInstantiator.o.GetComponent<Jallator.LoginSystem.Pickup>().wantPickup)
            {
                handImage.color = Color.red;
                textWantPickUp.SetActive(true);
            }
            else
            {
                handImage.color = Color.white;
                // Turning the mode off while something is held drops it first, then hides the
                // cancel button and both texts.
                if (myInstantiator.o.GetComponent<Jallator.LoginSystem.Pickup>().objectInHand)
                {
                    myInstantiator.o.GetComponent<Jallator.LoginSystem.Pickup>().DropIt();
                }
                cancelButton.gameObject.SetActive(false);
                textWantPickUp.SetActive(false);
                textPickedUp.SetActive(false);
            }
        }

        public void Update()
        {
            if (myInstantiator != null && myInstantiator.o != null)
            {
                // Only the holding case is handled here; the not-holding state of the icon and
                // texts is set by SwitchPickup and CancelPickup.
                if (myInstantiator.o.GetComponent<Jallator.LoginSystem.Pickup>().objectInHand)
                {
                    cancelButton.gameObject.SetActive(true);
                    textPickedUp.SetActive(true);
                    textWantPickUp.SetActive(false);
                }
            }

        }

        public void CancelPickup()
        {
            myInstantiator.o.GetComponent<Jallator.LoginSystem.Pickup>().CancelPickup();
            cancelButton.gameObject.SetActive(false);
            textWantPickUp.SetActive(false);
            textPickedUp.SetActive(false);
            handImage.color = Color.white;
            Debug.Log("Turn it white!!");
        }

        public void ResetPositionFunction()
        {
            StartCoroutine(ResetPosition());
        }

        public IEnumerator ResetPosition()
        {
            // Without settings there is no server address to post to, so the coroutine ends before
            // building a request.
            if (LoginSystem.Settings == null)
                yield break;
            WWWForm newForm = new WWWForm();
            newForm.AddField("RoomID", PlayerPrefs.GetInt(LoginSystem.Settings.roomID));
            WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.ResetObjectsPHP, newForm);
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (w.error != null)
            {
                Debug.LogError(w.error);
            }
            // Success means the trimmed body contains True. A failed request still reaches this
            // check and is logged as a failure unless its text contains that word.
            bool res = w.text.Trim().Contains("True");
            if (res)
            {
                Debug.Log("positionupdated");
            }
            else
            {
                LoginSystem.logger.LogInfo("Failed to update room name. Result: " + w.text);
            }
            w.Dispose();
        }
    }

}
