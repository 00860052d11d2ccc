// Stands in for Unity's Transform and RectTransform: the hierarchy and local/world pose.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentValue;
		Vector3 localPositionValue, localScaleValue = new Vector3(1, 1, 1);
		Quaternion localRotationValue = Quaternion.identity;

		public Transform parent { get { return parentValue; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
		public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; } }
		public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }
		public Vector3 localEulerAngles { get { return localRotationValue.eulerAngles; } set { localRotationValue = Quaternion.Euler(value.x, value.y, value.z); } }

		internal Vector3 lossyScale { get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); } }

		public Vector3 position
		{
			get { return parent == null ? localPosition : parent.position + parent.rotation * Vector3.Scale(parent.lossyScale, localPosition); }
			set { localPosition = parent == null ? value : Vector3.Divide(parent.rotation.Inverse() * (value - parent.position), parent.lossyScale); }
		}

		public Quaternion rotation
		{
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : parent.rotation.Inverse() * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value.x, value.y, value.z); } }
		public Vector3 forward { get { return rotation * new Vector3(0, 0, 1); } }
		public Vector3 right { get { return rotation * new Vector3(1, 0, 0); } }
		public Vector3 up { get { return rotation * new Vector3(0, 1, 0); } }

		public void SetParent(Transform parent) { SetParent(parent, true); }
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			Vector3 p = position, s = lossyScale;
			Quaternion r = rotation;
			// A root stays in the scene it was in, DontDestroyOnLoad's among them.
			if (parent == null && parentValue != null) gameObject.keepOnLoad = Root().gameObject.keepOnLoad;
			if (parentValue != null) parentValue.children.Remove(this);
			parentValue = parent;
			if (parent != null) parent.children.Add(this);
			if (!worldPositionStays) return;
			rotation = r;
			position = p;
			localScale = parent == null ? s : Vector3.Divide(s, parent.lossyScale);
		}

		public void SetSiblingIndex(int index)
		{
			// A root is left in place in this stub, unlike Unity, which reorders root objects in
			// the scene.
			if (parent == null) return;
			parent.children.Remove(this);
			parent.children.Insert(System.Math.Max(0, System.Math.Min(index, parent.children.Count)), this);
		}
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void DetachChildren()
		{
			foreach (Transform child in children.ToList()) child.SetParent(null);
		}

		/// <summary>
		/// Only a direct child with that exact name matches here; Unity also follows paths such as
		/// "a/b".
		/// </summary>
		public Transform Find(string name) { return children.FirstOrDefault(c => c.gameObject.name == name); }
		public Transform FindChild(string name) { return Find(name); }

		public void Rotate(float xAngle, float yAngle, float zAngle) { localRotation = localRotation * Quaternion.Euler(xAngle, yAngle, zAngle); }
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			Quaternion q = Quaternion.Axis(axis.x / axis.magnitude, axis.y / axis.magnitude, axis.z / axis.magnitude, angle);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target)
		{
			Vector3 d = target.position - position;
			if (d.magnitude < 1e-6f) return;
			float yaw = (float)(System.Math.Atan2(d.x, d.z) * 180 / System.Math.PI);
			float pitch = (float)(-System.Math.Asin(d.y / d.magnitude) * 180 / System.Math.PI);
			rotation = Quaternion.Euler(pitch, yaw, 0);
		}

		internal Transform Root() { return parent == null ? this : parent.Root(); }

		internal IEnumerable<Transform> Tree()
		{
			yield return this;
			foreach (Transform child in children.ToList())
				foreach (Transform t in child.Tree()) yield return t;
		}

		internal void CopyLocal(Transform other)
		{
			localPositionValue = other.localPositionValue;
			localRotationValue = other.localRotationValue;
			localScaleValue = other.localScaleValue;
		}

		internal void MoveTo(Transform other)
		{
			other.CopyLocal(this);
			other.parentValue = parentValue;
			if (parentValue != null) parentValue.children[parentValue.children.IndexOf(this)] = other;
			other.children.AddRange(children);
			foreach (Transform child in children) child.parentValue = other;
			children.Clear();
		}
	}

	/// <summary>
	/// Anchors, offsets and sizeDelta are only stored here; no layout moves or resizes the
	/// transform as Unity's would.
	/// </summary>
	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin { get; set; }
		public Vector2 anchorMax { get; set; }
		public Vector2 offsetMin { get; set; }
		public Vector2 offsetMax { get; set; }
		public Vector2 sizeDelta { get; set; }
	}
}
