using Jallator.UIWidgets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Jallator.LoginSystem
{
	public class UIEditRoomMenu : UIWidget
	{
		static LoginSettings Settings { get { return LoginSystem.Settings; } }
		[SerializeField]
		private Text title;
		/// <summary>
		/// Called when widget is going to be displayed.
		/// </summary>
		/// 
		public override void Show()
		{
			base.Show ();
			// The title is set after base.Show, with the room name read from PlayerPrefs; an unset
			// key leaves only the label.
			title.text = "ME 3\nEdit Room: "+PlayerPrefs.GetString(Settings.roomName);
		}
	}
}
