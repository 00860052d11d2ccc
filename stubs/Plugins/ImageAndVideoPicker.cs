// Stands in for the Image and Video Picker plugin: the device picker reports the file the host names in NextImagePath.
using System;
using System.IO;
using UnityEngine;

namespace ImageAndVideoPicker
{
	public enum ImageOrientation { UNKNOWN, NORMAL, ROTATE_90, ROTATE_180, ROTATE_270 }

	public static class AndroidPicker
	{
		/// <summary>The file the user picks next; null or a missing file cancels.</summary>
		public static string NextImagePath;

		public static void BrowseImage(bool cropping, int aspectX, int aspectY)
		{
			string path = NextImagePath;
			NextImagePath = null;
			if (path == null || !File.Exists(path)) { PickerEventListener.Cancel(); return; }
			PickerEventListener.Select(path, ImageOrientation.NORMAL);
		}
	}
}

public static class PickerEventListener
{
	public static event Action<string, ImageAndVideoPicker.ImageOrientation> onImageSelect;
	public static event Action<string, Texture2D, ImageAndVideoPicker.ImageOrientation> onImageLoad;
	public static event Action<string> onVideoSelect;
	public static event Action<string> onError;
	public static event Action onCancel;

	internal static void Cancel() { Raise(onCancel); }

	internal static void Select(string path, ImageAndVideoPicker.ImageOrientation orientation)
	{
		Raise(onImageSelect, path, orientation);
		var texture = new Texture2D(2, 2);
		if (texture.LoadImage(File.ReadAllBytes(path))) Raise(onImageLoad, path, texture, orientation);
		else Raise(onError, "Cannot load " + path);
	}

	/// <summary>Calls each listener, as an event does.</summary>
	static void Raise(Delegate listeners, params object[] args)
	{
		if (listeners != null) listeners.DynamicInvoke(args);
	}
}
