/*
 * Collects nickname, password, confirmation, email and passcode from input fields, validates them,
 * saves nickname and password to PlayerPrefs, then posts them with the stored account ID and
 * account key to the server's invite-update endpoint. Show clears the fields, prefills the email
 * from PlayerPrefs under the account key and binds the register button to validation. Validation
 * starts the FinishLogin coroutine. A reply of exactly "true" closes this widget and opens the
 * room chooser.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jallator.UIWidgets;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Text;
using System.Security.Cryptography;

namespace Jallator.LoginSystem
{
    public class UIFinishInvite : UIWidget
    {
        [Header("Reference")]
        [SerializeField]
        private InputField username;
        [SerializeField]
        private InputField nickname;
        [SerializeField]
        private InputField passcode;
        [SerializeField]
        private InputField password;
        [SerializeField]
        private InputField confirmPassword;
        [SerializeField]
        private InputField email;
        [SerializeField]
        private Text completeAllFields;
        [SerializeField]
        private Button register;
		[SerializeField]
		private UIFirstScreen loginWindow;
		    
        [SerializeField]
        private UIChooseRoom chooseRoomWindow;

        private MessageBox messageBox;

        public LoginSystem myLoginSystem;

        protected override void OnStart()
        {
            base.OnStart();
            // Without loaded settings the inspector reference check is skipped.
            if (LoginSystem.Settings == null)
            {
                return;
            }

			if (password == null || confirmPassword == null ||  register == null || email == null)
            {
                LoginSystem.logger.LogError("[UIRegistration] Please assign all fields in the inspector.");
                return;
            }
        }

        public override void Show()
        {
            base.Show();
            password.text = string.Empty;
            confirmPassword.text = string.Empty;
            email.text = PlayerPrefs.GetString(LoginSystem.Settings.accountKey);
            nickname.text = string.Empty;        
            // Removing before adding keeps a single listener however often Show runs, so one click
            // never submits twice.
            register.onClick.RemoveListener(UpdateAccountUsingFields);
            register.onClick.AddListener(UpdateAccountUsingFields);

		}

        public override void Close()
        {
            base.Close();
        }
     
        public void UpdateAccountUsingFields()
        {
            // On any empty field the label is shown with whatever text it currently holds, which
            // may be an earlier mismatch or email message.
            if (string.IsNullOrEmpty(email.text) || string.IsNullOrEmpty(nickname.text) || string.IsNullOrEmpty(password.text) ||
                string.IsNullOrEmpty(confirmPassword.text) || string.IsNullOrEmpty(email.text))
            {
                completeAllFields.enabled = true;
                return;
            }
            if (password.text != confirmPassword.text)
            {
                completeAllFields.text = "Passwords do not match.";
                completeAllFields.enabled = true;
                return;
            }
            if (!LoginSystem.ValidateEmail(email.text))
            {
                completeAllFields.text = "Please enter a valid email.";
                completeAllFields.enabled = true;
                return;
            }

            // These values are saved before the request, so they persist even if the server
            // rejects it.
            PlayerPrefs.SetString(LoginSystem.Settings.nickName, nickname.text);
			PlayerPrefs.SetString(LoginSystem.Settings.password, password.text);
			StartCoroutine(FinishLogin(password.text, passcode.text, nickname.text));
		}

		public IEnumerator FinishLogin(string password, string passcode, string nickname)
		{

			WWWForm newForm = new WWWForm();
			newForm.AddField("password", password);
			newForm.AddField("nickname", nickname);
			newForm.AddField("passcode", passcode);
			newForm.AddField("accountID", PlayerPrefs.GetInt(LoginSystem.Settings.accountID));
			newForm.AddField("username", PlayerPrefs.GetString(LoginSystem.Settings.accountKey));

			WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.updateInviteLogin , newForm);

			// Polls once per frame until the request completes.
			while (!w.isDone)
			{
				yield return new WaitForEndOfFrame();
			}

			// Errors are only logged; the response text is still compared below.
			if (w.error != null)
			{
				Debug.LogError(w.error);
			}
			Debug.Log(w.text);

			// Any reply other than the literal "true" leaves this widget open with no message
			// shown.
			if (w.text == "true")
			{
				Debug.Log(w.text.ToString());
				w.Dispose();
                Close();
                if (chooseRoomWindow == null)
                {
                    // The chooser is looked up in the scene only when no reference was assigned in
                    // the inspector.
                    chooseRoomWindow = FindObjectOfType<UIChooseRoom>();
                }
                chooseRoomWindow.Show();
                chooseRoomWindow.refreshRooms();
			}

		}

		/// <summary>
		/// Closes this widget behind the message box; pressing OK reopens it through Show, which
		/// clears the password fields again.
		/// </summary>
		private void OnFailedToCreateAccount()
        {
            messageBox.Show(LoginSystem.Settings.accountUpdateFailed, result =>
            {
                Show();
            }, "OK");
            Close();
        }

        private void OnAccountExists()
        {
            messageBox.Show(LoginSystem.Settings.accountExists, result =>
            {
                Show();
            }, "OK");
            Close();
        }
    }
}
