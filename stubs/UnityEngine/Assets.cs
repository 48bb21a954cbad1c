// Stand-in for Unity's asset types: Texture, Texture2D, Sprite, Material, Shader, AudioClip, TextAsset: plain holders of what the code reads and sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture2D : Texture
    {
        Color[] m_pixels;
        byte[] m_encoded;

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            m_pixels = new Color[width * height];
        }

        internal Texture2D() : this(2, 2, TextureFormat.RGBA32, true) { }

        static Texture2D s_white;
        public static Texture2D whiteTexture
        {
            get
            {
                if (s_white == null)
                {
                    s_white = new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = "UnityWhite" };
                    for (int i = 0; i < s_white.m_pixels.Length; i++) s_white.m_pixels[i] = Color.white;
                }
                return s_white;
            }
        }

        /// Nothing is drawn, so the screen read back is black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int px = destX + x, py = destY + y;
                    if (px < width && py < height) m_pixels[py * width + px] = Color.black;
                }
        }

        /// <summary>
        /// Empty here, whereas Unity's Apply uploads pixel changes to the GPU.
        /// </summary>
        public void Apply() { }

        /// Keeps the encoded image; its size is read from a PNG or JPEG header when there is one.
        internal bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            m_encoded = data;
            int w, h;
            if (ImageSize(data, out w, out h))
            {
                width = w;
                height = h;
                m_pixels = new Color[w * h];
            }
            // Returns true for any non-empty bytes and never decodes pixels, whereas Unity decodes
            // the image and returns false when it can't.
            return true;
        }

        /// <summary>
        /// Gives back the bytes LoadImage kept, or null if there are none, whereas Unity encodes
        /// the current pixels as a new PNG.
        /// </summary>
        public byte[] EncodeToPNG() { return m_encoded; }

        static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d.Length > 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 9 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte marker = d[i + 1];
                    int len = (d[i + 2] << 8) | d[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), name = texture != null ? texture.name : "" };
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();

        public Material(Shader shader) { this.shader = shader; }

        internal Material(Material source)
        {
            shader = source.shader;
            foreach (var c in source.m_colors) m_colors[c.Key] = c.Value;
        }

        internal Material() { }

        public Shader shader { get; set; }
        public void SetColor(string name, Color value) { m_colors[name] = value; }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader, whereas Unity's Find returns null for a name it doesn't know.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class TextAsset : Object
    {
        readonly string m_text;
        internal TextAsset(string text) { m_text = text ?? ""; }
        public string text { get { return m_text; } }
        public override string ToString() { return m_text; }
    }
}
