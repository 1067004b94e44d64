/*
 * Draws a plane from the triangles and texture coordinates the plane geometry supplies, placing
 * this object at the plane center and rotation. It owns a mesh that it creates in Awake and
 * destroys on teardown.
 */
using UnityEngine;

namespace ValroBex.AR.Platform
{
    public sealed class ARKitPlaneDrawer : ARPlaneDrawer
    {
        private MeshFilter _meshFilter;
        
        protected override void AwakeComponent()
        {
            base.AwakeComponent();
            
            // Replaces the mesh cached by the base class with a fresh one assigned to the filter.
            Destroy(_mesh);
            _mesh = new Mesh();
            _meshFilter = GetComponent<MeshFilter>();
            _meshFilter.mesh = _mesh;
        }

        public override void UpdateVisuals(ARPlane arPlane)
        {
            transform.position = arPlane.Center;
            transform.rotation = arPlane.Rotation;

            _mesh.Clear();
            _mesh.vertices = arPlane.PlaneGeometry.Vertices.ToArray();
            _mesh.triangles = arPlane.PlaneGeometry.TriangleIndices.ToArray();
            _mesh.uv = arPlane.PlaneGeometry.TextureCoordinates.ToArray();
            
            // Bounds and normals are rebuilt because every array was replaced.
            _mesh.RecalculateBounds();
            _mesh.RecalculateNormals();
        }

        protected override void DestroyComponent()
        {
            base.DestroyComponent();

            Destroy(_mesh);
        }
    }

}
