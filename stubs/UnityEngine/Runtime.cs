// Stand-in for the Unity engine: input, application, log, textures, renderers (no drawing), animator, audio (no sound), physics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { Escape }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();

        /// <summary>Fed by the player: the key is down during the next frame.</summary>
        public static void PressKey(KeyCode key) => _down.Add(key);
        /// <summary>
        /// A key reads as down from PressKey until EndFrame clears the set, not just for the frame
        /// in which it went down as in Unity.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        /// <summary>No gamepad is fed: every axis rests at 0.</summary>
        public static float GetAxis(string axisName) => 0;
        internal static void EndFrame() => _down.Clear();
    }

    public static class Application
    {
        /// <summary>
        /// Unity fixes dataPath by platform (the Assets folder in the editor); this stub takes the
        /// UNITY_DATA_PATH environment variable, or else a Data folder under the working directory.
        /// </summary>
        public static string dataPath => Environment.GetEnvironmentVariable("UNITY_DATA_PATH") is string p && p != "" ? p : Path.Combine(Directory.GetCurrentDirectory(), "Data");
        public static event Func<bool> wantsToQuit;
        public static bool hasQuit { get; private set; }

        /// <summary>Asks every wantsToQuit handler (of objects still alive); quits when none answers false.</summary>
        public static void Quit()
        {
            bool quit = true;
            foreach (Func<bool> handler in wantsToQuit?.GetInvocationList().Cast<Func<bool>>() ?? Enumerable.Empty<Func<bool>>())
            {
                if (handler.Target is Object o && !o) { wantsToQuit -= handler; continue; }
                try { quit &= handler(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            hasQuit |= quit;
        }

        public static void Reset() => hasQuit = false;
    }

    public static class Debug
    {
        /// <summary>
        /// Messages go to standard output, with plain text prefixes, rather than to Unity's Console
        /// window or player log.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>A render texture holds a blank pixel buffer: nothing is drawn into it.</summary>
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        internal readonly Color32[] pixels;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; pixels = new Color32[width * height]; }
    }

    public class Texture2D : Texture
    {
        private Color32[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The format and mip chain arguments are ignored: every texture here keeps 32-bit pixels
        /// and has no mip levels, where Unity stores the given format.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            _pixels = Enumerable.Repeat(new Color32(205, 205, 205, 255), width * height).ToArray();
        }

        /// <summary>
        /// Unity clamps or repeats a coordinate outside the texture according to its wrap mode;
        /// here it is used as a raw index, so an x past the width lands in the next row and
        /// anything outside the array throws.
        /// </summary>
        public void SetPixel(int x, int y, Color color) => _pixels[y * width + x] = color;
        public Color GetPixel(int x, int y) => _pixels[y * width + x];
        public Color32[] GetPixels32() => (Color32[])_pixels.Clone();
        public void SetPixels32(Color32[] colors) => _pixels = (Color32[])colors.Clone();
        /// <summary>
        /// Pixels live only in the managed array, so there is nothing to upload to the GPU as Unity
        /// does here.
        /// </summary>
        public void Apply() { }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            // Unity reads the screen when no render texture is active; here a null active texture
            // throws, and an active one only ever gives its blank buffer.
            RenderTexture from = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    _pixels[(destY + y) * width + destX + x] = from.pixels[((int)source.y + y) * from.width + (int)source.x + x];
        }

        /// <summary>PNG rows run top-down, the texture's bottom-up.</summary>
        public byte[] EncodeToPNG()
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = _pixels[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 4;
                    data[i] = c.r; data[i + 1] = c.g; data[i + 2] = c.b; data[i + 3] = c.a;
                }
            using var stream = new MemoryStream();
            new StbImageWriteSharp.ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        internal static Texture2D Decode(byte[] bytes)
        {
            var image = StbImageSharp.ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            var texture = new Texture2D(image.Width, image.Height);
            for (int y = 0; y < image.Height; y++)
                for (int x = 0; x < image.Width; x++)
                {
                    int i = (y * image.Width + x) * 4;
                    texture._pixels[(image.Height - 1 - y) * image.Width + x] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            return texture;
        }
    }

    /// <summary>Loads a file URL at once: its text, and its image when it holds one. A file that can't be
    /// read is reported and gives empty data; data that is not an image gives a small blank texture.</summary>
    public class WWW : YieldInstruction, IDisposable
    {
        /// <summary>Nothing is held open: the file is read whole when the loader is made.</summary>
        public void Dispose() { }
        private readonly byte[] _bytes = new byte[0];
        public WWW(string url)
        {
            // Only local file paths are read, at once; a failure is logged and leaves the bytes
            // empty instead of setting an error property as Unity's WWW does.
            try { _bytes = File.ReadAllBytes(new Uri(url).LocalPath); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { Debug.LogError($"{url}: {e.Message}"); }
        }
        public string text => System.Text.Encoding.UTF8.GetString(_bytes);
        public Texture2D texture
        {
            get
            {
                try { return Texture2D.Decode(_bytes); }
                catch (Exception) { return new Texture2D(8, 8); }
            }
        }
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Material(Material source) { name = source.name; color = source.color; }
        internal Material(string name) { this.name = name; }
        /// <summary>A shader property: no renderer reads it.</summary>
        public void SetFloat(string propertyName, float value) { }
    }

    public class Sprite : Object
    {
        public Bounds bounds { get; private set; }
        /// <summary>
        /// The pivot is ignored, so the bounds are always centred on zero; in Unity a pivot of (0,
        /// 0) on a 2 by 2 unit sprite would centre them at (1, 1).
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { bounds = new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)), name = texture?.name };
    }

    public class Renderer : Component
    {
        [SerializeField] private Material m_Material = new Material("Default-Material");
        public Material material { get => m_Material; set => m_Material = value; }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Sprite m_Sprite;
        public Color color { get => m_Color; set => m_Color = value; }
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private List<Vector3> m_Positions = new List<Vector3>();
        public int positionCount
        {
            get => m_Positions.Count;
            set { while (m_Positions.Count < value) m_Positions.Add(Vector3.zero); if (m_Positions.Count > value) m_Positions.RemoveRange(value, m_Positions.Count - value); }
        }
        public void SetPositions(Vector3[] positions) { for (int i = 0; i < positions.Length && i < positionCount; i++) m_Positions[i] = positions[i]; }
        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private readonly List<string> _triggers = new List<string>();
        /// <summary>
        /// Any parameter name is accepted and recorded with no controller behind it, so no state
        /// ever changes and triggers are never consumed, where Unity warns about a parameter it
        /// does not have.
        /// </summary>
        public void SetBool(string name, bool value) => _bools[name] = value;
        public bool GetBool(string name) => _bools.TryGetValue(name, out bool v) && v;
        public void SetTrigger(string name) => _triggers.Add(name);
        public IReadOnlyList<string> triggers => _triggers;
        public IReadOnlyDictionary<string, bool> bools => _bools;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>Plays nothing: isPlaying holds for the clip's length.</summary>
    public class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        private float _playedAt = float.NegativeInfinity;
        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public bool isPlaying => m_Clip != null && Time.time - _playedAt < m_Clip.length;
        public void Play() => _playedAt = Time.time;
        public void Stop() => _playedAt = float.NegativeInfinity;
    }

    public class Canvas : Behaviour { }

    /// <summary>A sphere of the given radius around its transform.</summary>
    public class Collider : Component
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            foreach (GameObject go in Engine.objects.Where(o => o.activeInHierarchy))
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    Vector3 toCentre = c.transform.position - origin;
                    float along = Mathf.Clamp(Vector3.Dot(toCentre, dir), 0, maxDistance);
                    // The reported distance is how far along the ray the collider's centre lies,
                    // not how far the sphere travels before touching: a collider of radius 0.5
                    // whose centre is 5 ahead, cast with radius 0.5, gives 5 here and about 4 in
                    // Unity. No layer mask or trigger setting is applied.
                    if ((toCentre - dir * along).magnitude <= radius + c.radius)
                        hits.Add(new RaycastHit { collider = c, distance = along });
                }
            return hits.ToArray();
        }
    }
}
