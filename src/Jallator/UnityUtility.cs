using UnityEngine;

namespace Jallator
{
	public static class UnityUtility
	{
		/// <summary>
		/// Finds a descendant by name at any depth; an inactive one only when includeInactive is set.
		/// </summary>
		public static GameObject FindChild(this GameObject target, string name, bool includeInactive)
		{
			Transform found = target.transform.FindDeepChild(name);
			if (found == null || (!includeInactive && !found.gameObject.activeInHierarchy)) {
				return null;
			}
			return found.gameObject;
		}
	}
}
