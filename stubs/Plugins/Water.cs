// Stands in for Unity Standard Assets' water: reflection and base components that render nothing.
using UnityEngine;

namespace UnityStandardAssets.Water
{
	public class PlanarReflection : MonoBehaviour
	{
		public void WaterTileBeingRendered(Transform tr, Camera currentCam) { }
	}

	public class WaterBase : MonoBehaviour
	{
		public void WaterTileBeingRendered(Transform tr, Camera currentCam) { }
	}
}
