// Stand-in for Unity: asset types (textures, sprites, materials, fonts, text, sound, animation clips) as plain data holders.
using System;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    public sealed class Texture2D : Texture
    {
        Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            m_Pixels = new Color[width * height];
        }

        public TextureFormat format { get; private set; }

        /// <summary>
        /// Out-of-range coordinates always clamp to the edge here, while Unity clamps or repeats
        /// them according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return m_Pixels.Length == 0 ? Color.clear : m_Pixels[y * width + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                m_Pixels[y * width + x] = color;
            }
        }

        /// <summary>
        /// Unity blends the four nearest texels, while this stub returns the single texel that the
        /// scaled coordinates fall in: u 0.5 on a width of 4 gives x 2.
        /// </summary>
        public Color GetPixelBilinear(float u, float v)
        {
            return GetPixel(Mathf.FloorToInt(u * width), Mathf.FloorToInt(v * height));
        }

        /// <summary>
        /// The body is empty, unlike Unity's Apply, which uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
        }

    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; internal set; }
        public Rect rect { get; internal set; }
        public Vector2 pivot { get; internal set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
        }
    }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, object> m_Properties = new System.Collections.Generic.Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source.m_Properties)
            {
                m_Properties[p.Key] = p.Value;
            }
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        T Get<T>(string name)
        {
            object v;
            return m_Properties.TryGetValue(name, out v) && v is T t ? t : default(T);
        }

        /// <summary>White when never set, as shaders default their colours.</summary>
        public Color GetColor(string name)
        {
            object v;
            return m_Properties.TryGetValue(name, out v) && v is Color c ? c : Color.white;
        }

        public void SetColor(string name, Color value)
        {
            m_Properties[name] = value;
        }

        public float GetFloat(string name)
        {
            return Get<float>(name);
        }

        public void SetFloat(string name, float value)
        {
            m_Properties[name] = value;
        }

        public Texture GetTexture(string name)
        {
            return Get<Texture>(name);
        }

        public void SetTexture(string name, Texture value)
        {
            m_Properties[name] = value;
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, whereas Unity returns null for a shader it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name)
        {
            return new Shader { name = name };
        }

    }

    public sealed class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }

    }

    public class TextAsset : Object
    {
        byte[] m_Bytes;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public byte[] bytes
        {
            get { return m_Bytes; }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp,
        Mirror,
        MirrorOnce
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7
    }
}
