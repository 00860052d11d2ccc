// Stands in for PrimitivePlus's meshes: blank placeholder meshes named after their shape.
using UnityEngine;

namespace PrimitivePlus
{
	public enum PrimitivePlusType { Cube, Sphere, Cylinder, Cone, Torus, Heart, Star, Pyramid }

	public static class PrimitivePlusMeshes
	{
		public static Mesh GetMeshType(PrimitivePlusType type) { return new Mesh { name = type.ToString() }; }
	}
}
