// The host's part of loading a scene: makes the scene's objects and sets their fields as the scene file would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jallator.UIWidgets;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public class SceneBuilder
	{
		public readonly GameObject Root;
		/// <summary>Where Add puts objects when no parent is named.</summary>
		public Transform Parent;
		readonly List<Component> built = new List<Component>();

		/// <summary>Starts a scene whose objects sit under an inactive root until Activate.</summary>
		public SceneBuilder(string rootName)
		{
			Root = new GameObject(rootName);
			Root.SetActive(false);
			Parent = Root.transform;
		}

		/// <summary>Adds an object with the component T (and a CanvasGroup for windows).</summary>
		public T Add<T>(string name, Transform parent = null) where T : Component
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent ?? Parent, false);
			if (typeof(UIWidget).IsAssignableFrom(typeof(T))) go.AddComponent<CanvasGroup>();
			T component = go.AddComponent<T>();
			built.Add(component);
			return component;
		}

		/// <summary>Adds the component T to an object already in the scene.</summary>
		public T AddTo<T>(GameObject go) where T : Component
		{
			T component = go.AddComponent<T>();
			built.Add(component);
			return component;
		}

		/// <summary>A prefab: an object outside the live scene whose children are named parts (a Button, Image, InputField or Text by their names).</summary>
		public GameObject Prefab(string name, params string[] parts)
		{
			var holder = Root.transform.Find("Prefabs") ?? new GameObject("Prefabs").transform;
			holder.gameObject.SetActive(false);
			holder.SetParent(Root.transform, false);
			var prefab = new GameObject(name);
			prefab.AddComponent<RectTransform>();
			prefab.transform.SetParent(holder, false);
			prefab.AddComponent<Button>();
			prefab.AddComponent<Image>();
			foreach (string part in parts) Part(prefab.transform, part);
			return prefab;
		}

		/// <summary>A named part; "Panel/Name Text" makes the panel too.</summary>
		public static GameObject Part(Transform parent, string name)
		{
			int slash = name.IndexOf('/');
			if (slash > 0)
			{
				Transform panel = parent.Find(name.Substring(0, slash)) ?? new GameObject(name.Substring(0, slash)).transform;
				panel.SetParent(parent, false);
				return Part(panel, name.Substring(slash + 1));
			}
			var go = new GameObject(name);
			go.transform.SetParent(parent, false);
			if (name.Contains("Button") || name.Contains("Toggle")) { go.AddComponent<Button>(); Part(go.transform, "Image"); }
			else if (name.Contains("Input")) go.AddComponent<InputField>();
			else if (name.Contains("Image") || name.Contains("Icon")) go.AddComponent<Image>();
			else go.AddComponent<Text>();
			return go;
		}

		/// <summary>Fills every empty serialized reference: the scene's script of that exact type, else a new child named after the field.</summary>
		public void Wire()
		{
			for (int i = 0; i < built.Count; i++)
			{
				Component c = built[i];
				for (Type t = c.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || f.GetValue(c) != null) continue;
						object value = Make(f.FieldType, f.Name, c.transform);
						if (value != null) f.SetValue(c, value);
					}
			}
		}

		object Make(Type type, string name, Transform parent)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType) return Activator.CreateInstance(type);
			if (type == typeof(GameObject))
			{
				GameObject go = Child(name, parent).gameObject;
				if (name.Contains("Label") || name.Contains("Text")) go.AddComponent<Text>();
				if (name.Contains("Button")) go.AddComponent<Button>();
				if (name.Contains("Toggle")) go.AddComponent<Toggle>();
				return go;
			}
			if (type == typeof(RectTransform)) return Child(name, parent);
			// The scene has one wait window: every hold-on window is its HoldOn.
			if (name.StartsWith("holdonWindow")) type = typeof(Jallator.LoginSystem.UIPleaseWait);
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform)) return null;
			Component existing = type.Assembly == typeof(GameObject).Assembly ? null : built.FirstOrDefault(b => b.GetType() == type) ?? (Component)UnityEngine.Object.FindObjectOfType(type);
			if (existing != null) return existing;
			MethodInfo add = typeof(SceneBuilder).GetMethod("Add").MakeGenericMethod(type);
			return add.Invoke(this, new object[] { name, parent });
		}

		static RectTransform Child(string name, Transform parent)
		{
			var go = new GameObject(name);
			go.transform.SetParent(parent, false);
			return go.AddComponent<RectTransform>();
		}

		/// <summary>Wires the scene and wakes it (Awake and OnEnable now, Start on the first frame); windows other than shown start hidden.</summary>
		public void Activate(params UIWidget[] shown)
		{
			Wire();
			foreach (UIWidget w in built.OfType<UIWidget>()) if (System.Array.IndexOf(shown, w) < 0) w.GetComponent<CanvasGroup>().alpha = 0;
			Root.SetActive(true);
		}

		/// <summary>What the windows show: each visible window's enabled texts and its list entries.</summary>
		public static List<string> Screen()
		{
			var lines = new List<string>();
			foreach (UIWidget w in UnityEngine.Object.FindObjectsOfType<UIWidget>())
			{
				if (!Visible(w)) continue;
				var texts = w.gameObject.GetComponentsInChildren<Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text) && Owner(t) == w).Select(t => t.text);
				lines.Add(w.name + ": " + string.Join(" | ", texts));
			}
			return lines;
		}

		static UIWidget Owner(Text t)
		{
			for (Transform p = t.transform; p != null; p = p.parent) { var w = p.GetComponent<UIWidget>(); if (w != null) return w; }
			return null;
		}

		/// <summary>Shown: the window and every window around it have alpha above 0.</summary>
		public static bool Visible(Component w)
		{
			for (Transform p = w.transform; p != null; p = p.parent) { var o = p.GetComponent<CanvasGroup>(); if (o != null && o.alpha == 0) return false; }
			return w.gameObject.activeInHierarchy;
		}

		/// <summary>The names on the room list.</summary>
		public static List<string> Rooms()
		{
			return GameObject.FindGameObjectsWithTag("Temporary Button").Select(b => b.transform.FindDeepChild("Room Name Text")).Where(t => t != null).Select(t => t.GetComponent<Text>().text).ToList();
		}

		/// <summary>Runs frames until no reply has been awaited for the given number of frames in a row.</summary>
		public static void Settle(int frames)
		{
			int quiet = 0;
			EngineLoop.RunUntil(() => (quiet = EngineLoop.PendingRequests > 0 ? 0 : quiet + 1) > frames, 20000);
		}

		public static T Child<T>(Component window, string field) where T : Component { return window.transform.Find(field).GetComponent<T>(); }
	}
}
