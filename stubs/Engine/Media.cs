// Stand-in for the Unity engine (UnityEngine): textures, sprites, renderers, text, animation,
// particles, audio, the camera and 2D hit tests. Nothing is drawn and no sound is played: the
// state the game sets is kept so that it can be read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height) { Resize(width, height); }
        /// <summary>
        /// The format and mipChain are ignored, where Unity keeps the format and builds mip levels
        /// when asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        /// <summary>Coordinates outside the texture repeat, the default wrap mode.</summary>
        public void SetPixel(int x, int y, Color color) { pixels[Index(x, y)] = color; }
        int Index(int x, int y) { return ((y % height + height) % height) * width + (x % width + width) % width; }
        /// <summary>
        /// Empty, where Unity uploads the set pixels to the graphics card.
        /// </summary>
        public void Apply() { }

        /// <summary>Decodes a PNG or JPG, resizing the texture; row 0 is the bottom row, as in Unity.</summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            Resize(image.Width, image.Height);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f, image.Data[i + 2] / 255f, image.Data[i + 3] / 255f);
                }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color c = pixels[y * width + x];
                    int i = ((height - 1 - y) * width + x) * 4;
                    data[i] = (byte)(c.r * 255); data[i + 1] = (byte)(c.g * 255); data[i + 2] = (byte)(c.b * 255); data[i + 3] = (byte)(c.a * 255);
                }
            var png = new MemoryStream();
            new ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
            return png.ToArray();
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect textureRect { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(textureRect.width / pixelsPerUnit, textureRect.height / pixelsPerUnit, 0)); } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // The pivot is dropped, so bounds here are centred on the object, where Unity offsets
            // them by the pivot.
            return new Sprite { texture = texture, textureRect = rect, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader, where Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        [NonSerialized] private readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader;
        public Color color { get { return (Color)(properties.TryGetValue("_Color", out object c) ? c : new Color(1, 1, 1)); } set { properties["_Color"] = value; } }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public void SetVector(string name, Vector4 value) { properties[name] = value; }
        public void SetTexture(string name, Texture value) { properties[name] = value; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
        }

        /// <summary>
        /// Empty: this Mesh keeps no bounds, where Unity recomputes them from the vertices.
        /// </summary>
        public void RecalculateBounds() { }
    }

    public static class Graphics
    {
        /// <summary>No renderer is rebuilt: nothing is drawn.</summary>
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
    }

    public class Renderer : Component
    {
        [NonSerialized] private Material instance;
        public Material material { get { return instance ?? (instance = new Material(Shader.Find("Sprites/Default"))); } set { instance = value; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;

        public override Bounds bounds
        {
            get
            {
                Vector3 size = sprite == null ? Vector3.zero : sprite.bounds.size, scale = transform.localScale;
                return new Bounds(transform.position, new Vector3(size.x * Math.Abs(scale.x), size.y * Math.Abs(scale.y), 0));
            }
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    /// <summary>Keeps the triggers and integers set; there are no clips to play.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] private readonly Dictionary<string, int> integers = new Dictionary<string, int>();
        [NonSerialized] private readonly List<string> triggers = new List<string>();
        public void SetTrigger(string name) { triggers.Add(name); }
        public void SetInteger(string name, int value) { integers[name] = value; }
    }

    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public int maxParticles = 1000;
        public void Play() { }
    }

    public class AudioClip : Object { }

    /// <summary>Plays nothing; isPlaying follows Play and Stop.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, playOnAwake = true;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void PlayDelayed(float delay) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    /// <summary>An orthographic camera; Camera.main is the first enabled camera of an active object.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0, 0, 1, 1);

        /// <summary>
        /// No tag is checked, where Unity returns the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return (Camera)Object.FindObjectsOfType(typeof(Camera)).FirstOrDefault(c => ((Camera)c).enabled); } }

        float PixelWidth { get { return rect.width * Screen.width; } }
        float PixelHeight { get { return rect.height * Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float vx = (p.x - rect.x * Screen.width) / PixelWidth * 2 - 1, vy = (p.y - rect.y * Screen.height) / PixelHeight * 2 - 1;
            Vector3 eye = transform.position;
            return new Vector3(eye.x + vx * orthographicSize * PixelWidth / PixelHeight, eye.y + vy * orthographicSize, eye.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 eye = transform.position;
            float vx = (p.x - eye.x) / (orthographicSize * PixelWidth / PixelHeight), vy = (p.y - eye.y) / orthographicSize;
            return new Vector3(rect.x * Screen.width + (vx + 1) / 2 * PixelWidth, rect.y * Screen.height + (vy + 1) / 2 * PixelHeight, p.z - eye.z);
        }
    }

    public class Collider2D : Behaviour
    {
        internal virtual bool Contains(Vector2 point) { return false; }
    }

    /// <summary>A box of size (local units, scaled by the transform) centred on the object.</summary>
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public Vector2 offset;

        /// <summary>
        /// Only the object's own localScale is applied and rotation is ignored, where Unity tests
        /// the box in world space with the scale and rotation of every parent.
        /// </summary>
        internal override bool Contains(Vector2 point)
        {
            Vector3 c = transform.position, s = transform.localScale;
            return Math.Abs(point.x - c.x - offset.x) <= size.x * Math.Abs(s.x) / 2 && Math.Abs(point.y - c.y - offset.y) <= size.y * Math.Abs(s.y) / 2;
        }
    }

    public static class Physics2D
    {
        /// <summary>The front-most (lowest z) enabled collider of an active object under the point.</summary>
        public static Collider2D OverlapPoint(Vector2 point)
        {
            return Object.FindObjectsOfType(typeof(Collider2D)).Cast<Collider2D>()
                .Where(c => c.enabled && c.Contains(point)).OrderBy(c => c.transform.position.z).FirstOrDefault();
        }
    }
}
