// Stand-in for the Unity engine's assets and rendering components (UnityEngine): Resources.Load (prefabs the host
// registers, else a blank placeholder), Texture2D (PNG/JPEG size from the header, PNG encoding), Sprite, Material,
// Mesh, renderers, Light, Animator (records triggers), ParticleSystem. Data only: nothing draws.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> Registered = new Dictionary<string, Object>();
        private static readonly Dictionary<(string, Type), Object> Placeholders = new Dictionary<(string, Type), Object>();

        // Host call: makes `asset` what Load(path) answers. A GameObject becomes a prefab asset: out of the scene,
        // inert (no messages), cloned into the scene by Instantiate.
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject go)
            {
                go.transform.SetParent(null, false);
                Lifecycle.ChangeHierarchy(go, () => go._isAsset = true);
            }
            Registered[path] = asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            if (Registered.TryGetValue(path, out Object asset))
            {
                if (asset is T t) return t;
                if (asset is GameObject g && typeof(Component).IsAssignableFrom(typeof(T))) return g.GetComponent<T>();
            }
            if (Placeholders.TryGetValue((path, typeof(T)), out Object p) && p) return (T)p;
            Object blank;
            if (typeof(T) == typeof(GameObject) || typeof(Component).IsAssignableFrom(typeof(T)))
            {
                var go = new GameObject(Path.GetFileName(path), false) { _isAsset = true };
                Lifecycle.Register(go);
                blank = typeof(T) == typeof(GameObject) ? go : (Object)go.AddComponent(typeof(T));
            }
            else
            {
                blank = (Object)Activator.CreateInstance(typeof(T), true);
                blank.name = Path.GetFileName(path);
            }
            Placeholders[(path, typeof(T))] = blank;
            return (T)blank;
        }

        internal static void Clear()
        {
            Registered.Clear();
            Placeholders.Clear();
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private byte[] _pixels;   // RGBA32, bottom row first
        private byte[] _encoded;  // the file bytes last loaded, while the pixels are unchanged

        public Texture2D(int width, int height) { Resize(width, height); }
        private Texture2D() : this(2, 2) { }

        private void Resize(int w, int h)
        {
            this.width = Math.Max(1, w);
            this.height = Math.Max(1, h);
            _pixels = new byte[this.width * this.height * 4];
        }

        // Reads the size from a PNG or JPEG header; the pixels stay blank (no image decoding in the stand-in).
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            int w = 0, h = 0;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            else if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 8 < data.Length;)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    byte marker = data[i + 1];
                    int len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        h = (data[i + 5] << 8) | data[i + 6];
                        w = (data[i + 7] << 8) | data[i + 8];
                        break;
                    }
                    i += 2 + len;
                }
            }
            if (w <= 0 || h <= 0) return false;
            Resize(w, h);
            _encoded = data;
            return true;
        }

        // The screen has no rendered pixels in the stand-in: the read area becomes opaque black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            _encoded = null;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int px = destX + x, py = destY + y;
                    if (px < 0 || py < 0 || px >= width || py >= height) continue;
                    int i = (py * width + px) * 4;
                    _pixels[i] = _pixels[i + 1] = _pixels[i + 2] = 0;
                    _pixels[i + 3] = 255;
                }
        }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            if (_encoded != null && _encoded[0] == 0x89) return _encoded;
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                raw.Write(_pixels, y * width * 4, width * 4);
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var ihdr = new byte[13];
            BigEndian(ihdr, 0, width); BigEndian(ihdr, 4, height);
            ihdr[8] = 8; ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void BigEndian(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
        private static void Chunk(Stream s, string type, byte[] data)
        {
            var head = new byte[8];
            BigEndian(head, 0, data.Length);
            for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
            s.Write(head);
            s.Write(data);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in head.Skip(4).Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            var tail = new byte[4];
            BigEndian(tail, 0, (int)~crc);
            s.Write(tail);
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = texture?.name ?? "" };
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
        public Color color { get; set; } = Color.white;
        public void SetTextureOffset(string name, Vector2 value) => _offsets[name] = value;
        public Vector2 GetTextureOffset(string name) => _offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;
    }

    public enum MeshTopology { Triangles = 0 }

    public sealed class Mesh : Object
    {
        private int[] _triangles = new int[0];
        private Vector3[] _vertices = new Vector3[0];
        // As the engine: vertices fewer than the triangles reference are refused with an error.
        public Vector3[] vertices
        {
            get => _vertices;
            set
            {
                if (_triangles.Length > 0 && _triangles.Max() >= (value?.Length ?? 0)) { Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array."); return; }
                _vertices = value ?? new Vector3[0];
            }
        }
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get => _triangles; set => _triangles = value ?? new int[0]; }
        public int vertexCount => vertices.Length;
        // Host-settable (a character model's blend shapes).
        public int blendShapeCount { get; set; }

        public void Clear()
        {
            _vertices = new Vector3[0];
            uv = new Vector2[0];
            _triangles = new int[0];
        }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => _triangles = indices.ToArray();
        // Bounds and normals feed only the renderer, which the stand-in does not have.
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh _mesh;
        public Mesh mesh { get => _mesh ??= new Mesh { name = name + " Instance" }; set => _mesh = value; }
        public Mesh sharedMesh { get => _mesh; set => _mesh = value; }
    }

    public class Renderer : Component
    {
        private Material _material;
        public bool enabled { get; set; } = true;
        public Material material { get => _material ??= new Material { name = "Default-Material" }; set => _material = value; }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        private readonly Dictionary<int, float> _weights = new Dictionary<int, float>();
        public Mesh sharedMesh { get; set; } = new Mesh();
        public float GetBlendShapeWeight(int index) => _weights.TryGetValue(index, out float w) ? w : 0f;
        public void SetBlendShapeWeight(int index, float value) => _weights[index] = value;
    }

    public sealed class Light : Behaviour
    {
        public float intensity = 1f;
        public float colorTemperature = 6570f;
        public Color color = Color.white;
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; } // host-settable, seconds
    }

    public class RuntimeAnimatorController : Object
    {
        // Host-settable (the clips of a character's controller).
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    // Plays nothing: keeps, for the host, the log of trigger calls.
    public sealed class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();
        public List<string> CallLog { get; } = new List<string>();
        public void SetTrigger(string name) => CallLog.Add("SetTrigger " + name);
        public void ResetTrigger(string name) => CallLog.Add("ResetTrigger " + name);
    }

    public sealed class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Color startColor { get; set; }
            public float startSize { get; set; }
        }

        private Particle[] _particles = new Particle[0];
        public int particleCount => _particles.Length;
        public void SetParticles(Particle[] particles, int size) => _particles = particles.Take(size).ToArray();
        public void Clear() => _particles = new Particle[0];
    }
}
