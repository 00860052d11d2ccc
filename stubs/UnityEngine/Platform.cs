// Stands in for Unity's Application, Screen, Time, Debug, PlayerPrefs, Input, audio, physics, Android bridge and attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isEditor { get { return EngineLoop.IsEditor; } }
		public static RuntimePlatform platform { get { return EngineLoop.Platform; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string persistentDataPath { get { string p = Path.Combine(Path.GetTempPath(), "unity-persistent"); Directory.CreateDirectory(p); return p; } }
		public static int targetFrameRate { get; set; }
		public static void Quit() { EngineLoop.Log.WriteLine("Application.Quit"); }
		public static void OpenURL(string url) { EngineLoop.Log.WriteLine("Application.OpenURL " + url); }

		public static void CaptureScreenshot(string filename)
		{
			string path = Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename);
			File.WriteAllBytes(path, new Texture2D(Screen.width / 8, Screen.height / 8).EncodeToPNG());
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
	public enum ScreenOrientation { Portrait = 1, LandscapeLeft = 3 }

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static ScreenOrientation orientation { get { return ScreenOrientation.LandscapeLeft; } }
		public static bool fullScreen { get; set; }
	}

	public static class QualitySettings
	{
		public static void SetQualityLevel(int index) { }
	}

	public static class Time
	{
		public static float deltaTime { get { return EngineLoop.DeltaTime; } }
		public static float time { get { return EngineLoop.time; } }
	}

	public static class Debug
	{
		public static void Log(object message) { EngineLoop.Log.WriteLine(message); }
		public static void LogWarning(object message) { EngineLoop.Log.WriteLine("Warning: " + message); }
		public static void LogError(object message) { EngineLoop.Log.WriteLine("Error: " + message); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		/// <summary>The file that keeps the values between starts, read on first use and written on each change.</summary>
		static string Stored { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static string GetString(string key) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : ""; }
		public static int GetInt(string key) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : 0; }
		public static float GetFloat(string key) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : 0f; }
		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }

		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				if (!File.Exists(Stored)) return values;
				foreach (string[] v in JsonSerializer.Deserialize<string[][]>(File.ReadAllText(Stored)))
					values[v[0]] = v[1] == "i" ? int.Parse(v[2], CultureInfo.InvariantCulture) : v[1] == "f" ? float.Parse(v[2], CultureInfo.InvariantCulture) : (object)v[2];
				return values;
			}
		}

		static void Set(string key, object value)
		{
			object old;
			if (Values.TryGetValue(key, out old) && Equals(old, value)) return;
			values[key] = value;
			File.WriteAllText(Stored, JsonSerializer.Serialize(values.Select(p => new[] { p.Key, p.Value is int ? "i" : p.Value is float ? "f" : "s", Convert.ToString(p.Value, CultureInfo.InvariantCulture) })));
		}

		/// <summary>Starts from no values: forgets them and deletes their file.</summary>
		internal static void Clear()
		{
			values = null;
			File.Delete(Stored);
		}
	}

	public static class Input
	{
		public static bool GetKey(KeyCode key) { return EngineLoop.Keys.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return EngineLoop.MouseButtonsDown.Contains(button); }
		public static int touchCount { get { return EngineLoop.Touches.Count; } }
		public static Touch GetTouch(int index) { return EngineLoop.Touches[index]; }
		public static Touch[] touches { get { return EngineLoop.Touches.ToArray(); } }
		public static float GetAxis(string axisName) { float v; return EngineLoop.Axes.TryGetValue(axisName, out v) ? v : 0; }
	}

	public enum KeyCode
	{
		Backspace = 8, Space = 32, Plus = 43, Comma = 44, Minus = 45, Period = 46, D = 100, F = 102, G = 103, I = 105, L = 108, M = 109, N = 110,
		R = 114, S = 115, U = 117, Y = 121, Z = 122, Escape = 27, Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304
	}

	public struct Touch
	{
		public Touch(Vector2 position, Vector2 deltaPosition, TouchPhase phase) { this.position = position; this.deltaPosition = deltaPosition; this.phase = phase; }
		public Vector2 position { get; }
		public Vector2 deltaPosition { get; }
		public TouchPhase phase { get; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public class AudioSource : Behaviour
	{
		public float volume { get; set; } = 1;
		public bool mute { get; set; }
		public AudioClip clip { get; set; }
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1;
		public static void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
	}

	public class AudioClip : Object { }

	public static class Microphone
	{
		static bool recording;
		public static bool IsRecording(string deviceName) { return recording; }
		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency) { recording = true; return new AudioClip { name = "Microphone" }; }
		public static void End(string deviceName) { recording = false; }
	}

	public class Rigidbody : Component
	{
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public bool freezeRotation { get; set; }
	}

	public class Collider : Component
	{
		public bool enabled { get { return enabledValue; } set { enabledValue = value; } }
		public bool isTrigger { get; set; }
	}

	public class BoxCollider : Collider { }
	public class SphereCollider : Collider { }
	public class CapsuleCollider : Collider { }
	public class MeshCollider : Collider
	{
		public bool convex { get; set; }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) { return true; }
	}

	public enum FullScreenMovieControlMode { Full }
	public enum FullScreenMovieScalingMode { AspectFill = 2 }

	// Off Android there is no Java side: calls do nothing and return defaults.
	public class AndroidJavaObject : IDisposable
	{
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public IntPtr GetRawObject() { return IntPtr.Zero; }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
	}

	public static class AndroidJNIHelper
	{
		public static T ConvertFromJNIArray<T>(IntPtr array) { return default(T); }
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }
	[AttributeUsage(AttributeTargets.Field)] public abstract class PropertyAttribute : Attribute { protected PropertyAttribute() { } }
	public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
}
