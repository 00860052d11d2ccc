/*
 * Opens the Android single-image gallery and forwards the chosen texture to the caller's callback.
 */
using UnityEngine;
using System;

namespace Elnonia.NativeGallery {
	public class ImagePicker
	{
		static Action<Texture2D> _callback;

		public static void OpenGallery (Action<Texture2D> callback, bool rotateImage = true)
		{
			// The static field is read when the result arrives, so a result that comes after a
			// later OpenGallery call goes to the newer callback.
			_callback = callback;
			AndroidGallery.OpenGallery (delegate(Texture2D tex) {
				_callback (tex);
			}, rotateImage);
		}

	}

}
