/*
 * Base for plane drawers: it caches the MeshFilter's mesh on Awake, subclasses fill it in
 * UpdateVisuals, and RemoveVisuals empties it, skipping meshes that already have no vertices.
 */
using ValroBex.Core;
using UnityEngine;

namespace ValroBex.AR.Platform
{
    public abstract class ARPlaneDrawer : AbstractSceneObject
    {
        protected Mesh _mesh;
        public abstract void UpdateVisuals(ARPlane arPlane);

        protected override void AwakeComponent()
        {
            base.AwakeComponent();

            _mesh = GetComponent<MeshFilter>().mesh;
        }

        public void RemoveVisuals()
        {
            if (_mesh.vertexCount == 0)
            {
                return;
            }
            
            _mesh.Clear();
        }
    }
}
