/*
 * Bridges to the Java class com.nativegallery.AndroidGallery through JNI. The picker and
 * import-all calls register a delegate object and pass its name to Java. When Java answers, the
 * result arrives as a Hashtable whose paths entry is one semicolon-separated string, which is
 * split into an array. Loading a path asks Java for image bytes sized to the clamped texture
 * limit, decodes them into a Texture2D and calls back before returning.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using Elnonia.NativeGallery;

#region Android implementation
public class AdvancedImagePickerAndroid
{
	/// <summary>
	/// The Java class handle is created on first use and reused for every later JNI call.
	/// </summary>
	static AndroidJavaClass AndroidCls {

		get {
			if (_AndroidCls == null) {
				_AndroidCls = new AndroidJavaClass ("com.nativegallery.AndroidGallery");
			}
			return _AndroidCls;
		}
	}

	static AndroidJavaClass _AndroidCls = null;

	public static void OpenMultipleImagePicker (int maxImages, bool rotateImages, System.Action<bool, bool, string[]> callback)
	{
		if (Application.platform != RuntimePlatform.Android) {
			Debug.LogError ("AdvancedImagePickerAndroid: OpenMultipleImagePicker: Cannot do this on a non Android platform.");
		}
				
		string delegateObjName = NativeIOSDelegate.CreateNativeIOSDelegate (delegate(Hashtable args) {
			bool okay = Convert.ToBoolean (args ["succeeded"]);
			bool cancelled = Convert.ToBoolean (args ["cancelled"]);
			string concatPaths = Convert.ToString (args ["paths"]);
			// Empty entries are dropped, so "a.jpg;;b.jpg;" gives two paths and an empty string
			// gives an empty array.
			string[] paths = concatPaths.Split (new char[] {';' }, System.StringSplitOptions.RemoveEmptyEntries);
			Debug.Log ("AdvancedImagePickerAndroid: OpenMultipleImagePicker returned with ok=" + okay + "; cancelled=" + cancelled + "; paths=" + concatPaths);
					
			callback (okay, cancelled, paths);
		}).name;
				
		AndroidCls.CallStatic ("OpenMultipleImagePicker", delegateObjName, maxImages, rotateImages);
	}

	public static int ImportAllImages (System.Action<bool, bool, string[]> callback)
	{
		if (Application.platform != RuntimePlatform.Android) {
			Debug.LogError ("OpenMultipleImagePicker: Cannot do this on a non Android platform");
		}

		// The java side reports back later, so we pass it the name of a GameObject it can send a message to
		// when it has finished.
		string delegateObjName = NativeIOSDelegate.CreateNativeIOSDelegate (delegate(Hashtable args) {
			bool okay = Convert.ToBoolean (args ["succeeded"]);
			bool cancelled = Convert.ToBoolean (args ["cancelled"]);
			string concatPaths = Convert.ToString (args ["paths"]);
			string[] paths = concatPaths.Split (new char[] {';' }, System.StringSplitOptions.RemoveEmptyEntries);
			Debug.Log ("AdvancedImagePickerAndroid: ImportAllImages returned with ok=" + okay + "; cancelled=" + cancelled + "; paths=" + concatPaths);
			
			callback (okay, cancelled, paths);
		}).name;
		
		int numImages = AndroidCls.CallStatic<int> ("ImportAllImages", delegateObjName);
		Debug.Log ("Import all images; numImages=" + numImages);
		return numImages;
	}

	
	/// <summary>
	/// Returns null when Java gives back no object or a null reference; an empty array is logged
	/// but still returned.
	/// </summary>
	static byte[] LoadPngBytesFromPath (string assetUrl, int maxTextureSize)
	{
		if (assetUrl.StartsWith ("file://")) {
			assetUrl = assetUrl.Replace ("file://", string.Empty);
		}

		AndroidJavaObject jo = AndroidCls.CallStatic<AndroidJavaObject> ("LoadPngBytesFromPath", assetUrl, maxTextureSize);

		bool problem = false;
		if (jo == null) {
			Debug.LogError ("Error the returned object was null");
			problem = true;
		} else if (jo.GetRawObject () == IntPtr.Zero) {
			Debug.LogError ("Error cannot convert raw object to Int32");
			problem = true;
		}

		if (!problem) {
			Debug.Log ("Converting raw object to byte array");
			byte[] val = AndroidJNIHelper.ConvertFromJNIArray<byte[]> (jo.GetRawObject ());
			if (val == null || val.Length == 0) {
				Debug.LogError ("Error readig bytes from the asset library (1)");
			}
			// Java's byte buffer is cleared only after the bytes have been copied into the managed
			// array.
			AndroidCls.CallStatic ("ClearPngByteBuffer");
			return val;
		} else {
			Debug.LogError ("Error reading bytes from the asset library (2)");
		}

		return null;
	}

	public static void LoadAssetFromAssetLibrary (string assetUrl, Action<Texture2D> callback, int maxSize)
	{
		// The requested size is the smaller of maxSize and the GPU limit, or 1024 if that query
		// throws.
		byte[] imgBytes = LoadPngBytesFromPath (assetUrl, GetMaxTextureSize (maxSize));
		// LoadImage replaces the 2x2 size with the decoded image's size; null or undecodable bytes
		// give a null texture instead.
		Texture2D texture = new Texture2D (2, 2);
		if (imgBytes == null || !texture.LoadImage (imgBytes)) {
			texture = null;
		}
		// The callback runs synchronously, so a caller that starts its next load from it does so
		// inside this call.
		callback (texture);
	}

	/// <summary>
	/// Get the maximum texture size we support (GL_MAX_TEXTURE_SIZE)
	/// </summary>
	/// <returns>The max texture size.</returns>
	/// <param name="cap">Cap.</param>
	static int GetMaxTextureSize (int cap = 2048)
	{
		// Reads GL_MAX_TEXTURE_SIZE via glGetIntegerv into a one-element IntBuffer, then clamps it
		// to cap: a device limit of 4096 with cap 2048 gives 2048, and a limit of 1024 gives 1024.
		// Any exception falls through to 1024.
		try {
			using (var unityClass = new AndroidJavaClass ("android.opengl.GLES20"))
			using (var intBuffer = new AndroidJavaClass ("java.nio.IntBuffer")) {
				var buffer = intBuffer.CallStatic<AndroidJavaObject> ("allocate", 1);
				var enumValue = unityClass.GetStatic<int> ("GL_MAX_TEXTURE_SIZE");
				unityClass.CallStatic ("glGetIntegerv", enumValue, buffer);
				var size = buffer.Call<int> ("get", 0);
				if (size >= cap) {
					size = cap;
				}
				return size;
			}
		} catch (Exception e) {
			Debug.LogError ("Error getting maximum texture size : " + e.ToString ());
		}
		return 1024;
	}
}
#endregion
