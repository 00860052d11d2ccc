/*
 * First looks for a direct child by name, then searches each child's subtree in turn. Returns the
 * first match, or null if there is none.
 */
using UnityEngine;

public static class TransformDeepChildExtension {
	public static Transform FindDeepChild(this Transform aParent, string aName) {
		Transform result = aParent.Find(aName);
		if (result != null)
			return result;
		foreach (Transform child in aParent) {
			result = child.FindDeepChild(aName);
			if (result != null)
				return result;
		}
		return null;
	}

}
