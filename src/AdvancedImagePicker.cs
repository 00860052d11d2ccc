/*
 * Picks several gallery images, or imports all of them, and hands them to the caller one texture
 * at a time. In the editor both calls go to NativeGalleryController. On device the Android layer
 * returns a list of paths, and a self-calling delegate loads the next path and passes the texture
 * to onTextureCallback. It goes on only while that callback returns true and paths remain.
 * onDoneCallback runs once per request: after the last texture, after an early stop, or straight
 * away on failure or cancellation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Elnonia.NativeGallery;
using System.Linq;

public class AdvancedImagePicker
{
	public static void OpenMultipleImagePicker (int maxImagesToPick, int maxSize, Func<Texture2D, int, bool, string, bool> onTextureCallback, Action<bool, bool, string> onDoneCallback)
	{
		if (Application.isEditor) {
			NativeGalleryController.OpenEditorGalleryMulti (maxImagesToPick, onTextureCallback, onDoneCallback);
		} else {
			AdvancedImagePickerAndroid.OpenMultipleImagePicker (maxImagesToPick, true, delegate(bool succeeded, bool cancelled, string[] _paths) {
				List<string> paths = _paths.ToList();
				if (succeeded && !cancelled) {
					// A pick that succeeds with no paths is done at once.
					if (paths.Count > 0) {
						// iter is incremented before each load, so indexes start at 0, as in the
						// editor gallery.
						int iter = -1;
						// impl is declared as null before it is assigned, so the delegate can
						// refer to itself and call itself for the next path.
						Action impl = null;
						impl = delegate {
							iter++;
							string path = paths [0];
							paths.RemoveAt (0);
							AdvancedImagePickerAndroid.LoadAssetFromAssetLibrary (path,
								delegate(Texture2D texture) {
									// A failed load still counts: the callback gets a null texture
									// with the flag false, and iter still moves on. With three
									// paths and a callback that always returns true, it sees
									// indexes 0, 1 and 2, and then onDoneCallback runs.
									bool shouldContinue = onTextureCallback(texture, iter, texture != null, String.Empty);
									if (shouldContinue && paths.Count > 0) {
										impl ();
									} else {
										impl = null;
										onDoneCallback (succeeded, cancelled, String.Empty);
									}
								}, maxSize);
						};
						impl ();
					} else {
						onDoneCallback (succeeded, cancelled, String.Empty);
					}
				} else {
					// Only cancellation carries a message; a failure that is not a cancellation
					// reports an empty string.
					string msg = (cancelled) ? "cancelled" : string.Empty;
					onDoneCallback (succeeded, cancelled, msg);
				}
			});
		}
	}

	public static int ImportAllImages (int maxSize, Func<Texture2D, bool, string, bool> onTextureCallback, Action<bool, bool, string> onDoneCallback)
	{
		if (Application.isEditor) {
			return NativeGalleryController.OpenEditorImportAllImages (onTextureCallback, onDoneCallback);
		} else {
			// The returned count comes straight from the native call, not from how many textures
			// later load; this callback passes no index to onTextureCallback.
			int numberOfImages = AdvancedImagePickerAndroid.ImportAllImages (
				delegate(bool succeeded, bool cancelled, string[] _paths) {
					List<string> paths = _paths.ToList();
					if (succeeded && !cancelled) {
						if (paths.Count > 0) {					
							int iter = -1;
							Action impl = null;
							impl = delegate {
								iter++;
								string path = paths [0];
								paths.RemoveAt (0);
								AdvancedImagePickerAndroid.LoadAssetFromAssetLibrary (path,
									delegate(Texture2D texture) {
										bool shouldContinue = onTextureCallback (texture, texture != null, String.Empty);
										if (shouldContinue && paths.Count > 0) {
											impl ();
										} else {
											impl = null;
											onDoneCallback (succeeded, cancelled, String.Empty);
										}
									}, maxSize);
							};
							impl ();
						} else {
							onDoneCallback (succeeded, cancelled, String.Empty);
						}
					} else {
						string msg = (cancelled) ? "cancelled" : string.Empty;
						onDoneCallback (succeeded, cancelled, msg);
					}
				});
			
			return numberOfImages;
		}
	}
}
