// AR surfaces in the example scene: the host's planes reach the plane drawers, placement keeps the Female in reach,
// and the app's pause and resume reach the AR session.
using System.Collections.Generic;
using System.Linq;
using GoogleARCore;
using UnityEngine;
using ValroBex.AR.Platform;
using Xunit;

namespace Tests
{
    public class ArSurfaceTests
    {
        private static AndroidHost.Plane Plane(string id, float x, float y, float z)
            => new AndroidHost.Plane { Id = id, Center = new Vector3(x, y, z), Rotation = Quaternion.identity, ExtentX = 1, ExtentZ = 1 };

        private static Mesh MeshAround(float x, float z) => Object.FindObjectsOfType(typeof(ARPlaneDrawer))
            .Select(drawer => ((Component)drawer).GetComponent<MeshFilter>().mesh)
            .Single(mesh => mesh.vertexCount > 0 && Mathf.Abs(mesh.vertices.Average(v => v.x) - x) < 0.01f && Mathf.Abs(mesh.vertices.Average(v => v.z) - z) < 0.01f);

        [Fact]
        public void PlanesAddedUpdatedAndRemovedGiveAndClearDrawerMeshes()
        {
            SceneRun.Open("host-lesson.json");
            AndroidHost.Planes.Add(Plane("wall", 3, 0, 3));
            AndroidHost.Planes.Add(Plane("table", -3, 0.7f, 3));
            ARCoreDevice.SetPoints(new[] { Vector3.one, Vector3.up });
            EngineHost.Frame();
            Mesh floor = MeshAround(0, 1.8f), table = MeshAround(-3, 3);
            Assert.Equal(new[] { 8, 30 }, new[] { table.vertexCount, table.triangles.Length });

            AndroidHost.Planes[2] = Plane("table", -3, 0.9f, 3); // floor and wall stay as they are, before it
            ARCoreDevice.LightPixelIntensity = 0.4f;
            EngineHost.Frame();
            Assert.All(table.vertices, v => Assert.True(Mathf.Abs(v.y - 0.9f) < 1e-5f));
            Assert.Equal(2, Object.FindObjectOfType<ARPointCloudVisualizer>().GetComponent<ParticleSystem>().particleCount);
            Assert.Equal(0.4f, Object.FindObjectOfType<ARLight>().GetComponent<Light>().intensity);

            AndroidHost.Planes.RemoveAt(2);
            EngineHost.Frame();
            Assert.Equal(0, table.vertexCount);
            Assert.Equal(8, floor.vertexCount);
            ARSessionManager.Instance.HidePlanes();
            Assert.Equal(0, floor.vertexCount);
        }

        private static Mesh Drawn<T>(params ARPlane[] updates) where T : ARPlaneDrawer
        {
            EngineHost.Reset();
            var drawer = new GameObject("ARPlane", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<T>();
            foreach (var plane in updates) drawer.UpdateVisuals(plane);
            return drawer.GetComponent<MeshFilter>().mesh;
        }

        private static ARPlane Square(int corners) => new ARPlane
        {
            Rotation = Quaternion.identity,
            PlaneGeometry = new PlaneGeometry
            {
                Vertices = new List<Vector3> { new Vector3(-1, 0, -1), new Vector3(1, 0, -1), new Vector3(1, 0, 1), new Vector3(-1, 0, 1) }.Take(corners).ToList(),
                TextureCoordinates = Enumerable.Repeat(Vector2.zero, corners).ToList(),
                TriangleIndices = corners == 4 ? new List<int> { 0, 1, 2, 0, 2, 3 } : new List<int> { 0, 1, 2 }
            }
        };

        [Fact]
        public void ARCoreDrawerGivenTheSamePlaneTwiceLeavesItsBoundaryAndMeshAlone()
        {
            var plane = Square(4);
            Mesh mesh = Drawn<ARCorePlaneDrawer>(plane, plane);
            Assert.Equal((4, 8), (plane.PlaneGeometry.Vertices.Count, mesh.vertexCount));
        }

        [Fact]
        public void ARKitDrawerTakesABoundaryWithFewerVertices()
        {
            Assert.Equal(3, Drawn<ARKitPlaneDrawer>(Square(4), Square(3)).vertexCount);
        }

        [Fact]
        public void FarPlacementIsPulledBackToTwoAndAHalfMetresFacingTheCamera()
        {
            var manager = SceneRun.Open("host-lesson.json");
            AndroidHost.Planes[0].Center = new Vector3(0, -3, 1.8f);
            SceneRun.RunUntil(() => manager.Female.transform.position.y < -2.9f, 5);
            Vector3 camera = Camera.main.transform.position, female = manager.Female.transform.position;
            Vector3 toCamera = new Vector3(camera.x - female.x, 0, camera.z - female.z);
            Assert.Equal(2.5f, toCamera.magnitude, 3);
            Assert.True(Vector3.Dot(manager.Female.transform.forward, toCamera.normalized) > 0.999f);
        }

        [Fact]
        public void PauseAndResumeReachTheSession()
        {
            var manager = SceneRun.Open("host-lesson.json");
            EngineHost.Frame();
            var seen = new List<string>();
            ARSessionManager.Instance.ARSession.OnTrackingStateChanged += state => seen.Add(state.ToString());
            manager.OnPauseEvent.AddListener(() => seen.Add("paused"));
            manager.OnResumeEvent.AddListener(() => seen.Add("resumed"));
            EngineHost.SetApplicationPause(true);
            EngineHost.Frame();
            EngineHost.SetApplicationPause(false);
            EngineHost.Frame();
            Assert.Equal(new[] { "paused", "Limited", "resumed", "Normal" }, seen);
        }
    }
}
