// Stands in for Unity's UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour (scene objects, components, messages).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public string name
		{
			get { var c = this as Component; return c != null && c.gameObjectValue != null ? c.gameObjectValue.name : objectName; }
			set { var c = this as Component; if (c != null && c.gameObjectValue != null) c.gameObjectValue.name = value; else objectName = value; }
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
		public override int GetHashCode() { return base.GetHashCode(); }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object obj) { if (!IsNull(obj)) EngineLoop.destroyQueue.Add(obj); }
		public static void DestroyObject(Object obj) { Destroy(obj); }
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.Root().gameObject.keepOnLoad = true;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			GameObject source = original as GameObject ?? (original as Component).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject clone = GameObject.CloneTree(source, null, map);
			clone.name = source.name + "(Clone)";
			foreach (var pair in map.ToList()) GameObject.CopyFields(pair.Key, pair.Value, map);
			clone.Activate(clone.activeInHierarchy);
			return (T)map[original];
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type t) { return EngineLoop.Live(t).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return EngineLoop.Live(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type t)
		{
			var found = EngineLoop.Live(t).ToArray();
			Array result = Array.CreateInstance(t, found.Length);
			Array.Copy(found, result, found.Length);
			return (Object[])result;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool keepOnLoad;
		Transform transformValue;
		string tagValue = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transformValue = new Transform();
			Attach(transformValue);
			EngineLoop.objects.Add(this);
		}

		public Transform transform { get { return transformValue; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get { return tagValue; } set { tagValue = value; } }
		public int layer { get; set; }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy { get { return activeSelfValue && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (value == activeSelfValue) return;
			bool before = activeInHierarchy;
			activeSelfValue = value;
			if (before != activeInHierarchy) Activate(activeInHierarchy);
		}

		internal void Activate(bool on)
		{
			foreach (GameObject go in transform.Tree().Select(t => t.gameObject).ToList())
			{
				if (!go.activeInHierarchy && on) continue;
				foreach (Component c in go.components.ToList())
				{
					if (on) c.Wake(); else { c.Sleep(); (c as MonoBehaviour)?.StopAllCoroutines(); }
				}
			}
		}

		void Attach(Component c)
		{
			c.gameObjectValue = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		internal Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform))
			{
				var rect = new RectTransform();
				transformValue.MoveTo(rect);
				components[components.IndexOf(transformValue)] = rect;
				rect.gameObjectValue = this;
				transformValue = rect;
				return rect;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (activeInHierarchy) c.Wake();
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T GetComponentInChildren<T>()
		{
			foreach (Transform t in transform.Tree())
				if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(typeof(T)) != null) return t.gameObject.GetComponent<T>();
			return default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return transform.Tree().Where(t => includeInactive || t.gameObject.activeInHierarchy)
				.SelectMany(t => t.gameObject.components).Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
		}

		public static GameObject Find(string name) { return EngineLoop.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return EngineLoop.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray(); }

		internal static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name) { tagValue = source.tagValue, activeSelfValue = source.activeSelfValue };
			map[source] = copy;
			if (source.transform is RectTransform) copy.AddComponent(typeof(RectTransform));
			map[source.transform] = copy.transform;
			copy.transform.CopyLocal(source.transform);
			if (parent != null) copy.transform.SetParent(parent, false);
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				Component made = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(made);
				map[c] = made;
			}
			foreach (Transform child in source.transform.children) CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		internal static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			if (from is GameObject || from is Transform) return;
			for (Type t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (t == typeof(Behaviour) || t == typeof(MonoBehaviour)) continue;
					if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly && !engine) continue;
					object value = f.GetValue(from);
					if (value is Events.UnityEventBase) continue;
					f.SetValue(to, Remap(value, map));
				}
			}
			((Component)to).enabledValue = ((Component)from).enabledValue;
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object found;
			if (value is Object o) return map.TryGetValue(o, out found) ? found : o;
			if (value is Array a && a.Rank == 1)
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(Remap(item, map));
				return copy;
			}
			return value;
		}
	}

	public class Component : Object
	{
		internal GameObject gameObjectValue;
		internal bool awoken, enabledValue = true;

		public GameObject gameObject { get { return gameObjectValue; } }
		public Transform transform { get { return gameObjectValue.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }

		internal bool Running { get { return !destroyed && enabledValue && gameObjectValue != null && gameObjectValue.activeInHierarchy; } }

		internal void Wake()
		{
			if (!awoken) { awoken = true; EngineLoop.Send(this, "Awake"); }
			if (Running && this is Behaviour && !((Behaviour)this).onEnableSent) { ((Behaviour)this).onEnableSent = true; EngineLoop.Send(this, "OnEnable"); }
		}

		internal void Sleep()
		{
			var b = this as Behaviour;
			if (b != null && b.onEnableSent) { b.onEnableSent = false; EngineLoop.Send(this, "OnDisable"); }
		}
	}

	public class Behaviour : Component
	{
		internal bool onEnableSent;
		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (value == enabledValue) return;
				enabledValue = value;
				if (gameObject == null || !gameObject.activeInHierarchy) return;
				if (value) Wake(); else Sleep();
			}
		}
		public bool isActiveAndEnabled { get { return Running; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public MonoBehaviour() { }

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine(this, routine);
			coroutines.Add(c);
			c.Advance();
			return c;
		}
		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
		public void StopAllCoroutines() { foreach (Coroutine c in coroutines.ToList()) c.Stop(); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.repeats.Add(new EngineLoop.Repeat { owner = this, method = methodName, next = Time.time + time, rate = repeatRate }); }
		public void CancelInvoke() { EngineLoop.repeats.RemoveAll(r => r.owner == this); }
	}
}
