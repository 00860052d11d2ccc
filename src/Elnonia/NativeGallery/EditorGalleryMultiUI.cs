/*
 * Runs a multi-select gallery dialog inside the editor. OpenGallery stores the two callbacks and
 * activates the object, which runs OnEnable to hide every Selected marker and empty the selection
 * list, so each opening starts fresh. Clicking an item toggles its Selected child and adds it to
 * or removes it from selectedItems, keeping click order. Submit hands each selected RawImage
 * texture to onTextureCallback with its index, stops when that callback returns false, then
 * reports success and hides the dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;


namespace Elnonia.NativeGallery
{
	public class EditorGalleryMultiUI : MonoBehaviour
	{
		Func<Texture2D, int, bool, string, bool> onTextureCallback;
		Action<bool, bool, string> onDoneCallback;



		public List<GameObject> selectedItems;
		public GameObject dialog;

		void OnEnable()
		{
			for (int i=0; i < dialog.transform.childCount; i++) {
				Transform child = dialog.transform.GetChild (i);
				// Only children whose names start with Container are gallery items; each one needs
				// Image and Selected children, or the FindChild results are null.
				if (child.name.StartsWith ("Container")) {
					Transform selected = child.transform.FindChild ("Selected");
					selected.gameObject.SetActive (false);
					Transform tr = child.transform.FindChild ("Image");
					tr.gameObject.SetActive (false);
					tr.gameObject.SetActive (true);
				}
			}
			selectedItems.Clear ();
		}

		void Update()
		{
			for (int i=0; i < dialog.transform.childCount; i++) {
				Transform child = dialog.transform.GetChild (i);
				if (child.name.StartsWith ("Container")) {
					Transform tr = child.transform.FindChild ("Image");
					tr.gameObject.SetActive (false);
					tr.gameObject.SetActive (true);
				}
			}
		}

		public void OnSubmitButtonClicked()
		{
			Debug.Log ("On submit button clicked");

			int iter = 0;
			foreach (GameObject go in selectedItems) {
				RawImage rawImage = go.transform.FindChild("Image").GetComponent<RawImage>();

				// Every texture is reported as loaded; the index rises only after the callback
				// asks to continue, giving 0-based indexes in selection order.
				bool shouldContinue = onTextureCallback ((Texture2D)rawImage.texture, iter, true, string.Empty);
				if (!shouldContinue)
					break;

				iter++;
			}

			// This is sent even after an early stop, always with success true and cancelled false.
			onDoneCallback (true, false, string.Empty);
			gameObject.SetActive (false);
		}

		/// <summary>
		/// This must run before OnSubmitButtonClicked, which calls both stored callbacks without a
		/// null check.
		/// </summary>
		public void OpenGallery(int maxImagesToPick, Func<Texture2D, int, bool, string, bool> onTextureCallback, Action<bool, bool, string> onDoneCallback)
		{
			this.onTextureCallback = onTextureCallback;
			this.onDoneCallback = onDoneCallback;

			gameObject.SetActive (true);
		}


		public void OnGalleryItemClicked(GameObject go)
		{
			RawImage rawImg = go.transform.FindChild ("Image").GetComponent<RawImage> ();
			Transform selected = go.transform.FindChild ("Selected");

			rawImg.gameObject.SetActive (false);
			rawImg.gameObject.SetActive (true);

			selected.gameObject.SetActive (!selected.gameObject.activeSelf);
			if (selected.gameObject.activeSelf) {
				// The Contains checks keep each item in the list at most once.
				if (selectedItems.Contains(go.gameObject) == false)
					selectedItems.Add (go.gameObject);
			} else {
				if (selectedItems.Contains(go.gameObject))
					selectedItems.Remove (go.gameObject);
			}

		}


	}
}
