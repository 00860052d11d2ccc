/*
 * Serializable title and text pair that MessageBox.Show puts into its two labels.
 */
using System;

namespace Jallator.UIWidgets
{
	[Serializable]
	public class MessageOptions
	{
		public string title;
		public string text;

		public MessageOptions(string title, string text)
		{
			this.title = title;
			this.text = text;
		}
	}
}
