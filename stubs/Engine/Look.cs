// Stand-in for Unity's look: textures, sprites, meshes, materials, shaders, renderers, trails (with
// AnimationCurve) and particle systems. Nothing is drawn: each keeps the values given to it, so they
// can be read back. A Texture2D holds PNG bytes and reads its size from them; a mesh is a unit box.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class Font : Object
    {
        public Font() { }

        public Font(string name)
        {
            this.name = name;
        }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        private byte[] png;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Takes a PNG: its size comes from the IHDR chunk. Other data is refused.</summary>
        public bool LoadImage(byte[] data)
        {
            byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
            if (data == null || data.Length < 24 || !new ReadOnlySpan<byte>(data, 0, 8).SequenceEqual(signature))
            {
                return false;
            }
            width = BigEndian(data, 16);
            height = BigEndian(data, 20);
            png = (byte[])data.Clone();
            return true;
        }

        /// <summary>The loaded PNG, or a transparent PNG of this size.</summary>
        public byte[] EncodeToPNG()
        {
            if (png != null)
            {
                return (byte[])png.Clone();
            }
            MemoryStream file = new MemoryStream();
            file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            WriteBigEndian(header, 0, width);
            WriteBigEndian(header, 4, height);
            header[8] = 8;  // 8 bits per channel
            header[9] = 6;  // RGBA
            Chunk(file, "IHDR", header);
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + width * 4];  // filter byte 0, then transparent pixels
                for (int y = 0; y < height; y++)
                {
                    zlib.Write(row);
                }
            }
            Chunk(file, "IDAT", pixels.ToArray());
            Chunk(file, "IEND", new byte[0]);
            return file.ToArray();
        }

        private static int BigEndian(byte[] b, int at)
        {
            return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
        }

        private static void WriteBigEndian(byte[] b, int at, int value)
        {
            b[at] = (byte)(value >> 24);
            b[at + 1] = (byte)(value >> 16);
            b[at + 2] = (byte)(value >> 8);
            b[at + 3] = (byte)value;
        }

        private static void Chunk(Stream file, string type, byte[] data)
        {
            byte[] head = new byte[8];
            WriteBigEndian(head, 0, data.Length);
            for (int i = 0; i < 4; i++)
            {
                head[4 + i] = (byte)type[i];
            }
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < 8; i++)
            {
                crc = Crc(crc, head[i]);
            }
            foreach (byte b in data)
            {
                crc = Crc(crc, b);
            }
            byte[] tail = new byte[4];
            WriteBigEndian(tail, 0, (int)~crc);
            file.Write(head);
            file.Write(data);
            file.Write(tail);
        }

        private static uint Crc(uint crc, byte b)
        {
            crc ^= b;
            for (int k = 0; k < 8; k++)
            {
                crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            return crc;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// pivot reads back the value passed to Create. Create takes it relative to the rect, where
        /// (0.5, 0.5) is the center. Unity instead reports Sprite.pivot in pixels within the rect,
        /// so a 64 by 64 rect with pivot (0.5, 0.5) reads (32, 32) there but (0.5, 0.5) here.
        /// </summary>
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }

    /// <summary>Mesh data is not shipped: every mesh is a unit box.</summary>
    public class Mesh : Object
    {
        public Bounds bounds { get { return new Bounds(Vector3.zero, Vector3.one); } }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        /// <summary>
        /// Reading mesh here returns sharedMesh itself. In Unity, reading MeshFilter.mesh gives the
        /// filter its own copy of a shared mesh, so editing it would not change other filters.
        /// </summary>
        public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, object> globals = new Dictionary<string, object>();

        /// <summary>
        /// Any name finds a shader here: an unknown name makes and caches a new one, and later
        /// calls return that same object. Unity's Shader.Find gives null for a shader it cannot
        /// find, so a null check after Find never fires in this stub.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!shaders.TryGetValue(name, out shader))
            {
                shader = new Shader { name = name };
                shaders[name] = shader;
            }
            return shader;
        }

        public static void SetGlobalColor(string name, Color value) { globals[name] = value; }
        public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
        public static Color GetGlobalColor(string name) { return Global<Color>(name); }
        public static float GetGlobalFloat(string name) { return Global<float>(name); }

        private static T Global<T>(string name)
        {
            object value;
            return globals.TryGetValue(name, out value) && value is T ? (T)value : default(T);
        }
    }

    /// <summary>Keeps the properties set on it; a property never set reads as zero.</summary>
    public class Material : Object
    {
        private readonly Dictionary<string, object> properties;
        internal int ownerId;  // the renderer that made this copy for itself (Renderer.material)

        public Shader shader;
        public int renderQueue = 2000;

        public Material(Shader shader)
        {
            this.shader = shader;
            properties = new Dictionary<string, object>();
        }

        public Material(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            properties = new Dictionary<string, object>(source.properties);
            name = source.name;
        }

        public void SetColor(string name, Color value) { properties[name] = value; }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public void SetInt(string name, int value) { properties[name] = (float)value; }
        public void SetVector(string name, Vector4 value) { properties[name] = value; }
        public Color GetColor(string name) { return Get<Color>(name); }
        public float GetFloat(string name) { return Get<float>(name); }
        public int GetInt(string name) { return (int)Get<float>(name); }

        private T Get<T>(string name)
        {
            object value;
            return properties.TryGetValue(name, out value) && value is T ? (T)value : default(T);
        }
    }

    public class Renderer : Component
    {
        private Material[] sharedMats = new Material[1];

        public string sortingLayerName = "Default";
        public int sortingOrder;

        public Material sharedMaterial
        {
            get { return sharedMats.Length > 0 ? sharedMats[0] : null; }
            set { sharedMaterials = new[] { value }; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])sharedMats.Clone(); }
            set { sharedMats = (Material[])value.Clone(); }
        }

        /// <summary>This renderer's own copy of its first material, made on first use.</summary>
        public Material material
        {
            get { return materials.Length > 0 ? sharedMats[0] : null; }
            set { sharedMaterial = value; }
        }

        /// <summary>This renderer's own copies of its materials, made on first use.</summary>
        public Material[] materials
        {
            get
            {
                Material[] own = (Material[])sharedMats.Clone();
                for (int i = 0; i < own.Length; i++)
                {
                    if (own[i] != null && own[i].ownerId != GetInstanceID())
                    {
                        own[i] = new Material(own[i]) { name = own[i].name + " (Instance)", ownerId = GetInstanceID() };
                    }
                }
                sharedMats = own;
                return (Material[])own.Clone();
            }
            set { sharedMaterials = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>Remembers where its object has been over the last `time` seconds, sampled whenever its bounds are read.</summary>
    public class TrailRenderer : Renderer
    {
        private List<Vector3> points = new List<Vector3>();
        private List<float> times = new List<float>();

        public float time = 5f;
        public float widthMultiplier = 1f;
        public Color startColor = Color.white;

        public Bounds bounds
        {
            get
            {
                points.Add(transform.position);
                times.Add(Time.time);
                while (times.Count > 1 && times[0] < Time.time - time)
                {
                    points.RemoveAt(0);
                    times.RemoveAt(0);
                }
                Bounds b = new Bounds(points[0], Vector3.zero);
                foreach (Vector3 p in points)
                {
                    b.Encapsulate(p);
                }
                b.extents += Vector3.one * (widthMultiplier / 2f);
                return b;
            }
        }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>A curve kept as its keys (a trail's size over its life).</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }
    }

    public class ParticleSystem : Component
    {
        private bool playing;
        private Color startColor = Color.white;
        private float rateOverTime = 10f;

        public float time;

        public bool isPlaying { get { return playing; } }
        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        /// <summary>
        /// Play and Stop only flip isPlaying. Unlike Unity, no particles are emitted or simulated,
        /// and time does not advance while playing; it changes only when set directly.
        /// </summary>
        public void Play() { playing = true; }
        public void Stop() { playing = false; }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public MinMaxGradient startColor { get { return system.startColor; } set { system.startColor = value.color; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public MinMaxCurve rateOverTime { get { return system.rateOverTime; } set { system.rateOverTime = value.constant; } }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient { color = color }; }
        }

        public struct MinMaxCurve
        {
            public float constant;

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve { constant = constant }; }
        }
    }
}
