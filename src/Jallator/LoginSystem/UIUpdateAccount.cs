using UnityEngine;
using UnityEngine.UI;
using Jallator.UIWidgets;

namespace Jallator.LoginSystem
{
    /// <summary>
    /// A UI widget/window which shows the account update options
    /// </summary>
    public class UIUpdateAccount : UIWidget
    {
        [Header("Join or Host Reference")]
        [SerializeField]
        private Button changeOptions;
        [SerializeField]
        private Button changePassword;

        public UIUpdateOptions updateOptionsWindow;
        public UIUpdatePassword updatePasswordWindow;

        /// <summary>
        /// References: Always check the references if null! If window not found make sure that the 'Find Name' is set
        /// in the login settings. This name always has to be same as the window object name.
        /// </summary>
        private void Start()
        {
            // Handlers are registered before the reference checks, so the go-to events stay wired
            // even when a window is missing. The returns only skip the remaining checks.
            EventHandler.Register("GoToUpdateOptions", GoToUpdateOptions);
            EventHandler.Register("GoToUpdatePassword", GoToUpdatePassword);
            if (updateOptionsWindow == null)
            {
                // The settings name appears only in this log. The window references themselves
                // come from the inspector.
                LoginSystem.logger.LogError("[UI Account Options] No choose update options window found with name " + LoginSystem.Settings.updateOptionsWindow + "!");
                return;
            }
            if (updatePasswordWindow == null)
            {
                LoginSystem.logger.LogError("[UI Account Options] No choose update password window found with name " + LoginSystem.Settings.updatePasswordWindow + "!");
                return;
            }
        }

        /// <summary>
        /// Loads the update options
        /// </summary>
        public void LoginUpdateOptions()
        {
            LoginSystem.LoginUpdateOptions();
        }
        public void LoginUpdatePassword()
        {
            LoginSystem.LoginUpdatePassword();
        }

        /// <summary>
        /// Requires updateOptionsWindow to be assigned. This window closes before the target opens.
        /// </summary>
        public void GoToUpdateOptions()
        {
            this.Close();
            this.updateOptionsWindow.Show();
        }
        public void GoToUpdatePassword()
        {
            this.Close();
            this.updatePasswordWindow.Show();
        }
    }
}
