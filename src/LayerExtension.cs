/*
 * Sets the layer of a GameObject and, if recursive, of every descendant.
 */
using UnityEngine;

public static class LayerExtension
{
	public static void SetLayer(this GameObject target, int layer, bool recursive)
	{
		target.layer = layer;
		if (recursive) {
			foreach (Transform child in target.transform) {
				child.gameObject.SetLayer(layer, true);
			}
		}
	}
}
