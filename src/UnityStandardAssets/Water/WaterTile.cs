/*
 * Connects a water tile to its PlanarReflection and WaterBase, which are taken from the parent
 * when one exists. Before each camera renders the tile, it tells both components which tile and
 * camera are involved.
 */
using System;
using UnityEngine;
using Object = System.Object;

namespace UnityStandardAssets.Water
{
    [ExecuteInEditMode] // Make water live-update even when not in play mode
    public class WaterTile : MonoBehaviour
    {
    	public PlanarReflection reflection;
        public WaterBase waterBase;

        /// <summary>
        /// Because of ExecuteInEditMode, this also runs in the editor.
        /// </summary>
        public void Start()
        {
            AcquireComponents();
        }

        /// <summary>
        /// Fills only references that are unset. A tile with a parent looks only on the parent,
        /// never on itself.
        /// </summary>
        void AcquireComponents()
        {
      		
            if (!reflection)
            {
                if (transform.parent)
                {
                    reflection = transform.parent.GetComponent<PlanarReflection>();
                }
                else
                {
                    reflection = transform.GetComponent<PlanarReflection>();
                }
            }

            if (!waterBase)
            {
                if (transform.parent)
                {
                    waterBase = transform.parent.GetComponent<WaterBase>();
                }
                else
                {
                    waterBase = transform.GetComponent<WaterBase>();
                }
            }
        }


        /// <summary>
        /// Unity calls this once for each camera that renders the tile, so Camera.current lets each
        /// component prepare for that camera.
        /// </summary>
        public void OnWillRenderObject()
        {


            if (reflection)
            {
                reflection.WaterTileBeingRendered(transform, Camera.current);
            }
            if (waterBase)
            {
                waterBase.WaterTileBeingRendered(transform, Camera.current);
            }
        }
    }
}
