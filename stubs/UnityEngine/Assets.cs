// Stand-in for the Unity engine: asset types (ScriptableObject, TextAsset, textures, sprites). Nothing is drawn: art is a blank placeholder.
using System;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type, true);

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;

        public TextAsset() : this(Array.Empty<byte>()) { }

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? "")) { }

        internal TextAsset(byte[] bytes) { m_bytes = bytes; }

        public byte[] bytes => m_bytes;

        public string text => Encoding.UTF8.GetString(m_bytes);

        public override string ToString() => text;
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, BGRA32 = 14 }

    public enum FilterMode { Point, Bilinear, Trilinear }

    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] m_pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            m_pixels = new Color[Math.Max(0, width * height)];
        }

        public TextureFormat format { get; }

        /// <summary>
        /// Coordinates out of range are always clamped here, whatever wrapMode says; Unity clamps
        /// or repeats them by the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => m_pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height) m_pixels[y * width + x] = color;
        }

        // Nothing is rendered, so reading the screen or a render texture gives blank (transparent black) pixels.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.clear);
        }

        public void Apply() { }

        // There is no image encoder in this stand-in: the encoded image is empty.
        public byte[] EncodeToJPG() => Array.Empty<byte>();
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int depth { get; set; }

        public static RenderTexture active { get; set; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public Rect rect { get; private set; }

        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
            => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name };

        // A blank sprite standing for art this stand-in does not have.
        internal static Sprite Placeholder(string name)
            => new Sprite { texture = new Texture2D(1, 1) { name = name }, rect = new Rect(0, 0, 1, 1), pivot = new Vector2(0.5f, 0.5f), name = name };
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }
}
