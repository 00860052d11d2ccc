/*
 * Lets the user set a new account password by typing it twice. OnStart checks the input fields,
 * finds the message box by name and checks backToBeginningWindow, then subscribes to the success
 * and failure events; any failed check logs an error and returns before subscribing. The submit
 * listener exists only between Show and Close. Each validation error or server outcome shows a
 * message box and closes this window. The box's OK callback reopens this window, or shows the room
 * window after success.
 */
using UnityEngine;
using UnityEngine.UI;
using Jallator.UIWidgets;

namespace Jallator.LoginSystem
{
    /// <summary>
    /// A UI widget/window which allows a user to change the account password
    /// </summary>
    public class UIUpdatePassword : UIWidget
    {
        [Header("Reference")]
        [SerializeField]
        private InputField password;
        [SerializeField]
        private InputField confirmPassword;
        [SerializeField]
        private Button register;

        public UIChooseRoom backToBeginningWindow;
        private MessageBox messageBox;

        protected override void OnStart()
        {
            base.OnStart();
            if (LoginSystem.Settings == null)
            {
                return;
            }
            if (password == null || confirmPassword == null)
            {
                LoginSystem.logger.LogError("[UIUpdatePassword] Please assign all fields in the inspector.");
                return;
            }

            //Get reference to message box with name pattern
            messageBox = UIUtility.Find<MessageBox>(LoginSystem.Settings.messageBoxWindow);

            if (messageBox == null)
            {
                LoginSystem.logger.LogError("[UIUpdatePassword] No message box found with name " + LoginSystem.Settings.messageBoxWindow + "!");
                return;
            }
            if (backToBeginningWindow == null)
            {
                LoginSystem.logger.LogError("[UIUPdateOptions] No update window found with name " + LoginSystem.Settings.loginWindow + "!");
                return;
            }


            EventHandler.Register("OnPasswordUpdated", OnUpdatePassword);
            EventHandler.Register("OnFailedToUpdatePassword", OnFailedToUpdatePassword);
        }

        public override void Show()
        {
            base.Show();
            register.onClick.AddListener(UpdatePasswordUsingFields);
        }

        public override void Close()
        {
            base.Close();
            register.onClick.RemoveListener(UpdatePasswordUsingFields);
        }

        public void UpdatePasswordUsingFields()
        {
            // Both fields must be non-empty; if either is empty, the emptyField text is shown and
            // OK reopens this window.
            if (string.IsNullOrEmpty(password.text) || string.IsNullOrEmpty(confirmPassword.text))
            {
                messageBox.Show(LoginSystem.Settings.emptyField,
                    (string result) => { Show(); },
                    "OK");
                Close();
                return;
            }
            // The comparison is exact and case-sensitive, so "abc" against "Abc" fails and shows
            // the passwordMatch text.
            if (password.text != confirmPassword.text)
            {
                messageBox.Show(LoginSystem.Settings.passwordMatch,
                    (string result) => { Show(); },
                    "OK");
                Close();
                return;
            }

            // Only the first field is sent, because the check above has already made both fields
            // equal.
            LoginSystem.UpdatePassword(password.text);
        }

        void OnUpdatePassword()
        {
            messageBox.Show(LoginSystem.Settings.passwordUpdated,
                (string result) => { backToBeginningWindow.Show(); },
                "OK");
            Close();
        }

        void OnFailedToUpdatePassword()
        {
            // A failed update shows the text stored under userExists, and OK reopens this window
            // so the user can try again.
            messageBox.Show(LoginSystem.Settings.userExists,
                (string result) => { Show(); },
                "OK");
            Close();
        }
    }
}
