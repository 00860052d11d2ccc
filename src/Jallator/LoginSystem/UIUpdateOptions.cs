/*
 * Lets the user change the account nickname. OnStart finds the message box by name and subscribes
 * to the success and failure events; if Settings or backToBeginningWindow is missing, it returns
 * before subscribing. The submit listener is added in Show and removed in Close, so it is active
 * only while the window is open. Each outcome shows a message box and closes this window, and the
 * box's OK callback reopens this window after a failure or the account window after success.
 */
using UnityEngine;
using UnityEngine.UI;
using Jallator.UIWidgets;

namespace Jallator.LoginSystem
{
    /// <summary>
    /// A UI widget/window which allows a user to update the nickname of the account
    /// </summary>
    public class UIUpdateOptions : UIWidget
    {
        [Header("Reference")]
        [SerializeField]
        private Text nickname;
        [SerializeField]
        private InputField nicknameInputField;
        [SerializeField]
        private Button register;

        public UIUpdateAccount backToBeginningWindow;
        public MessageBox messageBox;

        protected override void OnStart()
        {
            base.OnStart();
            if (LoginSystem.Settings == null)
            {
                return;
            }
            //Get reference to message box with name pattern
            messageBox = UIUtility.Find<MessageBox>(LoginSystem.Settings.messageBoxWindow);

            if (backToBeginningWindow == null)
            {
                LoginSystem.logger.LogError("[UIUPdateOptions] No window found with name " + LoginSystem.Settings.chooseRoomWindow + "!");
                return;
            }

            EventHandler.Register("OnAccountUpdated", UpdateAccountCompleted);
            EventHandler.Register("OnFailedToUpdateAccount", OnFailedToUpdateAccount);
        }

        public override void Show()
        {
            base.Show();
            register.onClick.AddListener(UpdateAccountUsingFields);
            // Prefills the input with the stored nickname each time the window opens.
            nicknameInputField.text = PlayerPrefs.GetString(LoginSystem.Settings.nickName);


        }

        public override void Close()
        {
            base.Close();
            register.onClick.RemoveListener(UpdateAccountUsingFields);
        }

        public void UpdateAccountUsingFields()
        {
            // Validates and sends the nickname Text component, not nicknameInputField; an empty
            // value shows the nickNameCheck message, and its OK button reopens this window.
            if (string.IsNullOrEmpty(nickname.text))
            {
                messageBox.Show(LoginSystem.Settings.nickNameCheck,
                    (string result) => { Show(); },
                    "OK");
                Close();
                return;
            }

            LoginSystem.updateAccount(nickname.text);
        }

        void UpdateAccountCompleted()
        {
            // The account window is shown here and shown again from the message box callback.
            backToBeginningWindow.Show();
            messageBox.Show(LoginSystem.Settings.accountUpdated,
                (string result) => { backToBeginningWindow.Show(); },
                "OK");

            Close();
        }

        void OnFailedToUpdateAccount()
        {
            messageBox.Show(LoginSystem.Settings.accountUpdateFailed,
                (string result) => { Show(); },
                "OK");
            Close();
        }
    }
}
