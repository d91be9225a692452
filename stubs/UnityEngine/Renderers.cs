// Stand-in for Unity: renderers, meshes, particles and render settings as plain state holders (nothing is drawn).
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_Material;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get; set; }

        /// <summary>Like Unity, the first read makes this renderer's own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (m_Material == null && sharedMaterial != null)
                {
                    m_Material = new Material(sharedMaterial);
                    sharedMaterial = m_Material;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                sharedMaterial = value;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, value); }
        }

        public void SetVertexCount(int count)
        {
            positionCount = count;
        }

        public void SetPosition(int index, Vector3 position)
        {
            m_Positions[index] = position;
        }

    }

    public sealed class Mesh : Object
    {
        /// <summary>
        /// The arrays are stored and handed back by reference in this stub, so editing a returned
        /// array changes the mesh, unlike Unity, whose mesh array getters and setters copy.
        /// </summary>
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        /// <summary>
        /// The normals can only be filled by RecalculateNormals in this stub, unlike Unity, where
        /// they can be assigned directly.
        /// </summary>
        public Vector3[] normals { get; private set; } = new Vector3[0];

        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                Vector3 a = vertices[triangles[i]], b = vertices[triangles[i + 1]], c = vertices[triangles[i + 2]];
                Vector3 face = Vector3.Cross(b - a, c - a);
                n[triangles[i]] += face;
                n[triangles[i + 1]] += face;
                n[triangles[i + 2]] += face;
            }
            for (int i = 0; i < n.Length; i++)
            {
                n[i] = n[i].normalized;
            }
            normals = n;
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;

        /// <summary>As in Unity: the filter's own mesh, made on first use</summary>
        public Mesh mesh
        {
            get { return m_Mesh ?? (m_Mesh = new Mesh()); }
            set { m_Mesh = value; }
        }
    }

    public sealed class ParticleSystem : Component
    {
        public float startSize { get; set; } = 1f;
        public bool enableEmission { get; set; } = true;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        /// <summary>
        /// The withChildren argument is ignored in this stub, unlike Unity, which starts child
        /// particle systems when it is true.
        /// </summary>
        public void Play(bool withChildren)
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        /// <summary>
        /// The withChildren argument is ignored in this stub, unlike Unity, which stops child
        /// particle systems when it is true.
        /// </summary>
        public void Stop(bool withChildren)
        {
            isPlaying = false;
        }

    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public static class Graphics
    {
        /// <summary>
        /// Both Blit overloads have empty bodies in this stub, so dest keeps its contents, unlike
        /// Unity, which draws source into dest (through mat when one is given).
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    public static class ImageConversion
    {
        /// <summary>Encodes the texture's pixels as an 8-bit RGBA PNG.</summary>
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int w = tex.width, h = tex.height;
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
            {
                for (int y = h - 1; y >= 0; y--)
                {
                    z.WriteByte(0);
                    for (int x = 0; x < w; x++)
                    {
                        Color32 c = tex.GetPixel(x, y);
                        z.Write(new[] { c.r, c.g, c.b, c.a }, 0, 4);
                    }
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            byte[] header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, w);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), h);
            header[8] = 8;
            header[9] = 6;
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", raw.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] buf = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(buf, data.Length);
            s.Write(buf, 0, 4);
            byte[] body = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
            data.CopyTo(body, 4);
            s.Write(body, 0, body.Length);
            BinaryPrimitives.WriteUInt32BigEndian(buf, Crc32(body));
            s.Write(buf, 0, 4);
        }

        static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return ~crc;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }
}
