// The player's `plane` commands: the host's AR device changes while the scene runs (GAPS §4), and what the scene makes
// of it is printed as `ar:` lines when it changes (plane drawer meshes, point cloud particles, light, the Female).
// plane add|update ID X Y Z EXTENTX EXTENTZ | plane remove ID | plane points N | plane light INTENSITY | plane hide
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GoogleARCore;
using UnityEngine;
using ValroBex.AR.Character;
using ValroBex.AR.Platform;

namespace Player
{
    public static class ArCommands
    {
        private static readonly Dictionary<string, string> Shown = new Dictionary<string, string>();

        public static void Execute(string argument)
        {
            var words = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries).Append(string.Empty).ToArray();
            var n = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0f).ToArray();
            Array.Resize(ref n, Math.Max(n.Length, 6)); // missing numbers count as 0, as unreadable ones do
            switch (words[0])
            {
                case "add":
                case "update":
                case "remove":
                    AndroidHost.Planes.RemoveAll(plane => plane.Id == words[1]);
                    if (words[0] == "remove") break;
                    AndroidHost.Planes.Add(new AndroidHost.Plane
                    {
                        Id = words[1], Center = new Vector3(n[1], n[2], n[3]), Rotation = Quaternion.identity, ExtentX = n[4], ExtentZ = n[5]
                    });
                    break;
                case "points":
                    ARCoreDevice.SetPoints(Enumerable.Range(0, (int)n[0]).Select(i => new Vector3(i % 10 * 0.1f - 0.5f, 0f, 1.5f + i / 10 * 0.1f)));
                    break;
                case "light":
                    ARCoreDevice.LightPixelIntensity = n[0];
                    break;
                case "hide":
                    ARSessionManager.Instance.HidePlanes();
                    break;
                default:
                    Console.WriteLine("unknown plane command: " + words[0]);
                    break;
            }
            EngineHost.OnFrame -= Print;
            EngineHost.OnFrame += Print;
        }

        private static void Print()
        {
            var meshes = UnityEngine.Object.FindObjectsOfType(typeof(ARPlaneDrawer)).Select(drawer => ((Component)drawer).GetComponent<MeshFilter>().mesh);
            Show("plane meshes", string.Join(" | ", meshes.Select(mesh => mesh.vertexCount == 0 ? "cleared" : $"{mesh.vertexCount} vertices " +
                $"x {mesh.vertices.Min(v => v.x):0.00}..{mesh.vertices.Max(v => v.x):0.00} y {mesh.vertices[0].y:0.00} z {mesh.vertices.Min(v => v.z):0.00}..{mesh.vertices.Max(v => v.z):0.00}")));
            Show("point cloud", UnityEngine.Object.FindObjectOfType<ARPointCloudVisualizer>()?.GetComponent<ParticleSystem>().particleCount + " particles");
            Show("light intensity", UnityEngine.Object.FindObjectOfType<ARLight>()?.GetComponent<Light>().intensity.ToString(CultureInfo.InvariantCulture));
            var female = UnityEngine.Object.FindObjectOfType<Female>();
            var camera = Camera.main.transform.position;
            var position = female.transform.position;
            var distance = new Vector2(position.x - camera.x, position.z - camera.z).magnitude;
            Show("Female", $"{(female.IsPlacing ? "placing" : "placed")} at {position}, {distance:0.00} m from the camera");
        }

        private static void Show(string what, string state)
        {
            if (Shown.TryGetValue(what, out var last) && last == state) return;
            Shown[what] = state;
            Console.WriteLine($"ar: {what}: {state}");
        }
    }
}
