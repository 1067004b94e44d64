/*
 * Builds a feathered mesh from an AR plane's boundary polygon. Each boundary point is kept, and a
 * copy of it is pulled toward the plane center. The pulled-in ring is filled with a triangle fan,
 * and the strip between the two rings is closed with quads. UpdateVisuals skips the whole rebuild
 * when the boundary equals the copy cached at the last rebuild.
 */
using System.Collections.Generic;
using System.Linq;
using ValroBex.Core;
using UnityEngine;

namespace ValroBex.AR.Platform
{
    public sealed class ARCorePlaneDrawer : ARPlaneDrawer
    {
        private const float kFeatherLength = 0.2f;

        private MeshRenderer _meshRenderer;

        /// <summary>
        /// The vertices on the previous frame.
        /// </summary>
        private Array<Vector3> _previousFrameMeshVertices = new Array<Vector3>();

        protected override void AwakeComponent()
        {
            base.AwakeComponent();
            
            _meshRenderer = GetComponent<MeshRenderer>();
        }

        public override void UpdateVisuals(ARPlane arPlane)
        {
            // Do not update if the boundary polygon has not changed.
            if (AreVerticesEqual(_previousFrameMeshVertices, arPlane.PlaneGeometry.Vertices))
            {
                return;
            }
            
            List<Vector3> boundaryVertices = new List<Vector3>(arPlane.PlaneGeometry.Vertices);
            List<int> triangleIndices = new List<int>();
            Vector3 trackablesCenter = arPlane.Center;

            // Copy to cache
            _previousFrameMeshVertices.Clear();
            _previousFrameMeshVertices.AddRange(boundaryVertices);

            int numBoundaryVertices = boundaryVertices.Count;
            // The loop bound is taken before appending, so the copies added inside the loop are
            // not themselves visited.
            for (int i = 0; i < numBoundaryVertices; ++i)
            {
                Vector3 boundaryPoint = boundaryVertices[i];
                Vector3 displacement = boundaryPoint - trackablesCenter;

                float magnitude = displacement.magnitude;
                // The pull-in factor lies in [0.8, 1). A point 2 units out gives 0.2/2 = 0.1, so
                // it keeps 0.9 of its distance. At 0.5 units, 0.4 is capped to 0.2, giving 0.8. A
                // point on the center yields infinity, is capped the same way and stays on the
                // center.
                float amount = 1.0f - Mathf.Min(kFeatherLength / magnitude, kFeatherLength);
                boundaryVertices.Add((amount * displacement) + trackablesCenter);
            }


            triangleIndices.Clear();
            int firstInnerVertex = 0;
            // Indices 0..n-1 are the boundary points and n..2n-1 are their pulled-in copies, in
            // the same order.
            int firstOuterVertex = numBoundaryVertices;

            // Fans out from the first pulled-in copy, giving n-2 triangles; for n = 4 these are
            // (4,5,6) and (4,6,7), and fewer than three points add none.
            for (int i = 0; i < numBoundaryVertices - 2; ++i)
            {
                triangleIndices.Add(firstOuterVertex);
                triangleIndices.Add(firstOuterVertex + i + 1);
                triangleIndices.Add(firstOuterVertex + i + 2);
            }

            for (int i = 0; i < numBoundaryVertices; ++i)
            {
                int innerIndexA = firstInnerVertex + i;
                // The modulo joins the last point back to the first so the strip closes; each step
                // adds two triangles, 2n in all.
                int innerIndexB = firstInnerVertex + ((i + 1) % numBoundaryVertices);
                int outerIndexA = firstOuterVertex + i;
                int outerIndexB = firstOuterVertex + ((i + 1) % numBoundaryVertices);

                triangleIndices.Add(innerIndexA);
                triangleIndices.Add(innerIndexB);
                triangleIndices.Add(outerIndexA);

                triangleIndices.Add(outerIndexA);
                triangleIndices.Add(innerIndexB);
                triangleIndices.Add(outerIndexB);
            }

            _mesh.Clear();
            _mesh.SetVertices(boundaryVertices);
            _mesh.SetIndices(triangleIndices.ToArray(), MeshTopology.Triangles, 0);
        }

        private bool AreVerticesEqual(List<Vector3> list1, List<Vector3> list2)
        {
            return list1.Count == list2.Count && list1.SequenceEqual(list2);
        }
    }
}
