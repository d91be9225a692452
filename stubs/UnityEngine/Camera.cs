// Stand-in for Unity: Camera, its projection maths only (nothing is rendered).
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        float m_Aspect = -1f;

        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight; }
            set { m_Aspect = value; }
        }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
            }
        }

        public int pixelWidth
        {
            get { return (int)pixelRect.width; }
        }

        public int pixelHeight
        {
            get { return (int)pixelRect.height; }
        }

        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.enabled)
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The body is empty, while Unity would draw the camera's view into its target, so no
        /// texture is written.
        /// </summary>
        public void Render()
        {
        }

        // Viewport: (0,0) bottom-left to (1,1) top-right; z is the distance in front of the camera.
        /// <summary>Camera space to world space; camera space looks down -z, as in Unity.</summary>
        public Matrix4x4 cameraToWorldMatrix
        {
            get { return Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1f, 1f, -1f)); }
        }

        /// <summary>The perspective (or orthographic) projection of the camera's settings, OpenGL style as Unity gives it.</summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                Matrix4x4 m = new Matrix4x4();
                if (orthographic)
                {
                    m.m00 = 1f / (orthographicSize * aspect);
                    m.m11 = 1f / orthographicSize;
                    m.m22 = -2f / (farClipPlane - nearClipPlane);
                    m.m23 = -(farClipPlane + nearClipPlane) / (farClipPlane - nearClipPlane);
                    m.m33 = 1f;
                }
                else
                {
                    float f = 1f / Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                    m.m00 = f / aspect;
                    m.m11 = f;
                    m.m22 = (farClipPlane + nearClipPlane) / (nearClipPlane - farClipPlane);
                    m.m23 = 2f * farClipPlane * nearClipPlane / (nearClipPlane - farClipPlane);
                    m.m32 = -1f;
                }
                return m;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfH = orthographic ? orthographicSize : v.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfW = halfH * aspect;
            return new Vector3((v.x / halfW + 1f) * 0.5f, (v.y / halfH + 1f) * 0.5f, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfH = orthographic ? orthographicSize : position.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfW = halfH * aspect;
            Vector3 v = new Vector3((position.x * 2f - 1f) * halfW, (position.y * 2f - 1f) * halfH, position.z);
            return transform.position + transform.rotation * v;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 vp = WorldToViewportPoint(position);
            Rect r = pixelRect;
            return new Vector3(r.x + vp.x * r.width, r.y + vp.y * r.height, vp.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 vp = ScreenToViewportPoint(position);
            Vector3 near = ViewportToWorldPoint(new Vector3(vp.x, vp.y, nearClipPlane));
            Vector3 far = ViewportToWorldPoint(new Vector3(vp.x, vp.y, farClipPlane));
            return new Ray(near, far - near);
        }
    }

    public struct Ray
    {
        Vector3 m_Origin;
        Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

        public Vector3 GetPoint(float distance)
        {
            return m_Origin + m_Direction * distance;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
            : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool isCreated { get; private set; }

        public static RenderTexture active { get; set; }

        /// <summary>
        /// This only sets the flag, while Unity allocates the texture on the GPU.
        /// </summary>
        public bool Create()
        {
            isCreated = true;
            return true;
        }

        public void Release()
        {
            isCreated = false;
        }

        /// <summary>
        /// This always builds a new texture, where Unity reuses a matching one from its pool of
        /// released temporaries.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height)
        {
            return new RenderTexture(width, height, 0);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            return new RenderTexture(width, height, depthBuffer, format);
        }

        /// <summary>
        /// This only clears isCreated, while Unity returns the texture to its pool for later
        /// GetTemporary calls; no such pool exists here.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
            temp.Release();
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7
    }
}
