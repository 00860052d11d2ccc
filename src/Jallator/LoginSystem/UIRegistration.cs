/*
 * Sign-up form: RegisterUsingFields checks the fields and hands them to LoginSystem.CreateAccount,
 * and the outcome comes back through three named events that OnStart registers. On success the
 * form hides and logs in with the same e-mail and password. When the account exists or creation
 * fails, the form hides behind the message box, and its OK reopens the form through Show.
 */
using UnityEngine;
using UnityEngine.UI;
using Jallator.UIWidgets;

namespace Jallator.LoginSystem
{
	/// <summary>
	/// Sign-up of a new e-mail address: creates the account and logs it in.
	/// </summary>
	public class UIRegistration : UIWidget
	{
		[Header("Reference")]
		[SerializeField]
		private InputField nickname;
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

		/// <summary>
		/// Looked up by object name from Settings; UIUtility.Find gives null when no MessageBox
		/// object carries that name.
		/// </summary>
		private MessageBox messageBox;

		protected override void OnStart()
		{
			base.OnStart();
			if (LoginSystem.Settings == null)
			{
				return;
			}
			if (password == null || confirmPassword == null || register == null || email == null)
			{
				LoginSystem.logger.LogError("[UIRegistration] Please assign all fields in the inspector.");
				return;
			}
			messageBox = UIUtility.Find<MessageBox>(LoginSystem.Settings.messageBoxWindow);
			EventHandler.Register("OnAccountCreated", OnAccountCreated);
			EventHandler.Register("OnAccountExists", OnAccountExists);
			EventHandler.Register("OnFailedToCreateAccount", OnFailedToCreateAccount);
		}

		public override void Show()
		{
			base.Show();
			password.text = string.Empty;
			confirmPassword.text = string.Empty;
			// Prefills the e-mail stored under accountKey; PlayerPrefs gives an empty string when
			// the key is absent.
			email.text = PlayerPrefs.GetString(LoginSystem.Settings.accountKey);
			nickname.text = string.Empty;
			completeAllFields.enabled = false;
			// Removing before adding keeps a single listener however often Show runs, so one click
			// sends one request.
			register.onClick.RemoveListener(RegisterUsingFields);
			register.onClick.AddListener(RegisterUsingFields);
		}

		public void RegisterUsingFields()
		{
			if (string.IsNullOrEmpty(email.text) || string.IsNullOrEmpty(nickname.text) || string.IsNullOrEmpty(password.text) ||
				string.IsNullOrEmpty(confirmPassword.text))
			{
				completeAllFields.text = "Please complete all fields.";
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
			LoginSystem.CreateAccount(email.text, password.text, nickname.text);
		}

		private void OnAccountCreated()
		{
			Close();
			// Close only zeroes the alpha, so the fields still hold what was entered for this
			// login.
			LoginSystem.LoginAccount(email.text, password.text);
		}

		private void OnAccountExists()
		{
			messageBox.Show(LoginSystem.Settings.accountExists, result =>
			{
				Show();
			}, "OK");
			Close();
		}

		private void OnFailedToCreateAccount()
		{
			messageBox.Show(LoginSystem.Settings.accountUpdateFailed, result =>
			{
				Show();
			}, "OK");
			Close();
		}
	}
}
