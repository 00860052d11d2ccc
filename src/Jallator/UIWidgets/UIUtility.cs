using UnityEngine;

namespace Jallator.UIWidgets
{
	public static class UIUtility
	{
		/// <summary>
		/// The window whose object carries this name, or null.
		/// </summary>
		public static T Find<T>(string name) where T : Component
		{
			foreach (T window in Object.FindObjectsOfType<T>()) {
				if (window.gameObject.name == name) {
					return window;
				}
			}
			return null;
		}
	}
}
