using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Jallator.UIWidgets
{
	/// <summary>
	/// Shows a message with one button; a click closes the box and hands the button's caption to
	/// the caller.
	/// </summary>
	public class MessageBox : UIWidget
	{
		[SerializeField] Text title;
		[SerializeField] Text message;
		[SerializeField] Button button;
		[SerializeField] Text buttonCaption;
		UnityAction<string> result;
		string caption;

		protected override void OnStart()
		{
			button.onClick.AddListener(Click);
		}

		public void Show(MessageOptions options, UnityAction<string> result, params string[] buttons)
		{
			this.result = result;
			caption = buttons.Length > 0 ? buttons[0] : string.Empty;
			title.text = options.title;
			message.text = options.text;
			buttonCaption.text = caption;
			Show();
			Focus();
		}

		public void Click()
		{
			Close();
			UnityAction<string> callback = result;
			result = null;
			if (callback != null) {
				callback(caption);
			}
		}
	}
}
