/*
 * Builds a named GameObject for a given PrimitivePlus shape, with its mesh, a new Standard-shader
 * material and the PrimitivePlusMaterial component. The collider type depends on the shape's name,
 * and some meshes get no collider.
 */
using UnityEngine;

namespace PrimitivePlus{
	public static class PrimitivePlusObject{

		public static GameObject CreatePrimitivePlus(PrimitivePlusType type)
		{
			string primitivePlusName = type.ToString();
			GameObject primitivePlusObject = new GameObject (primitivePlusName);
			MeshFilter filter = primitivePlusObject.AddComponent<MeshFilter>();
			filter.sharedMesh = PrimitivePlusMeshes.GetMeshType(type);
			filter.sharedMesh.name = primitivePlusName;
			Material ObjMaterial = new Material (Shader.Find ("Standard"));
			MeshRenderer renderer = primitivePlusObject.AddComponent<MeshRenderer>();
			renderer.sharedMaterial = ObjMaterial;
			// Cube gets a box collider, and Sphere and Heart get sphere colliders; every other
			// shape falls through to the triangle check.
			if(primitivePlusName == "Cube")
				primitivePlusObject.AddComponent<BoxCollider>();
			else if(primitivePlusName == "Sphere" || primitivePlusName == "Heart")
				primitivePlusObject.AddComponent<SphereCollider>();
			else{
				// Triangle count is index count over three: 762 indices gives 254 triangles and a
				// mesh collider, while 765 gives 255 and no collider at all.
				if(filter.sharedMesh.triangles.Length / 3 < 255)
					primitivePlusObject.AddComponent<MeshCollider>();
			}
			primitivePlusObject.AddComponent<PrimitivePlusMaterial>();
			return primitivePlusObject;
		}
	}
}
