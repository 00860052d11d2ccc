// Stands in for NativeGallery's controller and device side: in the editor it opens the scene's EditorGallery windows; the device side has no gallery here.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Elnonia.NativeGallery
{
	/// <summary>Placed in the scene with the editor gallery windows it opens.</summary>
	public class NativeGalleryController : MonoBehaviour
	{
		public EditorGallerySingleUI editorGallerySingle;
		public EditorGalleryMultiUI editorGalleryMulti;
		static NativeGalleryController instance;

		void Awake() { instance = this; }

		public static void OpenGallery(Action<Texture2D> callback)
		{
			if (Application.isEditor) instance.editorGallerySingle.OpenGallery(callback);
			else ImagePicker.OpenGallery(callback);
		}

		public static void OpenMultipleImagePicker(int maxImages, int maxSize, Func<Texture2D, int, bool, string, bool> onTexture, Action<bool, bool, string> onDone)
		{
			AdvancedImagePicker.OpenMultipleImagePicker(maxImages, maxSize, onTexture, onDone);
		}

		public static int ImportAllImages(int maxSize, Func<Texture2D, bool, string, bool> onTexture, Action<bool, bool, string> onDone)
		{
			return AdvancedImagePicker.ImportAllImages(maxSize, onTexture, onDone);
		}

		public static void OpenEditorGalleryMulti(int maxImages, Func<Texture2D, int, bool, string, bool> onTexture, Action<bool, bool, string> onDone)
		{
			instance.editorGalleryMulti.OpenGallery(maxImages, onTexture, onDone);
		}

		/// <summary>Hands every image of the editor gallery to onTexture, then calls onDone once.</summary>
		public static int OpenEditorImportAllImages(Func<Texture2D, bool, string, bool> onTexture, Action<bool, bool, string> onDone)
		{
			int count = 0;
			foreach (Transform item in instance.editorGalleryMulti.dialog.transform)
			{
				Transform image = item.FindChild("Image");
				if (!item.name.StartsWith("Container") || image == null) continue;
				count++;
				if (!onTexture((Texture2D)image.GetComponent<RawImage>().texture, true, string.Empty)) break;
			}
			onDone(true, false, string.Empty);
			return count;
		}
	}

	public static class AndroidGallery
	{
		public static void OpenGallery(Action<Texture2D> callback, bool rotateImage) { callback(null); }
	}

	public static class NativeIOSDelegate
	{
		public static GameObject CreateNativeIOSDelegate(Action<Hashtable> callback) { return new GameObject("NativeIOSDelegate"); }
	}
}
