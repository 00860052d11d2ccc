/*
 * Switches a mesh, also in edit mode, between its own copy of a material and a given shared
 * material. Awake caches the MeshRenderer that both setters use, so Awake must run before either
 * is called. SetNewMaterial clones the current shared material, names it New Material and assigns
 * the copy. Later edits to the copy do not affect other objects that use the original.
 */
namespace PrimitivePlus
{
	using UnityEngine;

	[ExecuteInEditMode]
	[RequireComponent(typeof(MeshRenderer))]
	public class PrimitivePlusMaterial : MonoBehaviour
	{
		//================================
		// Private
		//================================
		private MeshRenderer m_Renderer;
		private Material m_Material;

		//--------------------------------
		// Initialize
		//--------------------------------
		private void Awake()
		{
			m_Renderer = GetComponent<MeshRenderer>();
		}

		
		//--------------------------------
		// Destory
		//--------------------------------
		private void OnDestroy()
		{
			m_Material = null;
			m_Renderer = null;
		}
		
		//--------------------------------
		// Initialize
		//--------------------------------
        public void SetNewMaterial()
		{
			m_Material = new Material(m_Renderer.sharedMaterial);
			m_Renderer.sharedMaterial = m_Material;
		m_Material.name = "New Material";
	    }
		
		//--------------------------------
		// Initiallize with material
		//--------------------------------
		public void SetSharedMaterial(Material material)
		{
			m_Material = material;
			m_Renderer.sharedMaterial = m_Material;
		}
	}
}
