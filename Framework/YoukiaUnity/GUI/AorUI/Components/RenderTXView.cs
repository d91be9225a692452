/*
 * Shows what RenderCamera sees on the RawImage beside it. RenderTexInit releases any earlier
 * texture, builds a new one with the given size and settings, points the camera at it and gives it
 * to the RawImage; OnDestroy releases the last one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace YoukiaUnity.GUI.AorUI.Components
{
    /// <summary>Shows on its RawImage what RenderCamera sees (a model), through a render texture made by RenderTexInit.</summary>
    public class RenderTXView : MonoBehaviour
    {
        public Camera RenderCamera;
        private RenderTexture _texture;

        public void RenderTexInit(Vector2 size, int antiAliasing, int depth, TextureWrapMode wrapMode = TextureWrapMode.Clamp, FilterMode filterMode = FilterMode.Bilinear, int anisoLevel = 1)
        {
            if (_texture != null)
            {
                _texture.Release();
            }
            // Size is cut to whole pixels: 300.7 by 200.2 gives 300 by 200.
            _texture = new RenderTexture((int)size.x, (int)size.y, depth);
            _texture.antiAliasing = antiAliasing;
            _texture.wrapMode = wrapMode;
            _texture.filterMode = filterMode;
            _texture.anisoLevel = anisoLevel;
            _texture.Create();
            // RenderCamera must be assigned before RenderTexInit is called.
            RenderCamera.targetTexture = _texture;
            GetComponent<RawImage>().texture = _texture;
        }

        private void OnDestroy()
        {
            if (_texture != null)
            {
                _texture.Release();
            }
        }
    }
}
