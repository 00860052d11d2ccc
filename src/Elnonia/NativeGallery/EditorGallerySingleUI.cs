/*
 * Editor single-pick gallery: OpenGallery stores the callback and shows the dialog, and a clicked
 * item's RawImage texture goes to that callback before the dialog hides.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace Elnonia.NativeGallery
{
	public class EditorGallerySingleUI : MonoBehaviour 
	{
		Action<Texture2D> callback;

		public void OpenGallery(Action<Texture2D> callback)
		{
			this.callback = callback;

			gameObject.SetActive (true);
		}


		public void OnGalleryItemClicked(GameObject go)
		{
			// Clicks before any OpenGallery call are ignored.
			if (callback != null) {
				RawImage rawImg = go.transform.FindChild ("Image").GetComponent<RawImage> ();
				callback ((Texture2D)rawImg.texture);
				gameObject.SetActive (false);
			}
		}
	}
}
