using UnityEngine;

namespace YoukiaCore
{
    /// <summary>A quad cut from a sprite sheet (Material): its four corners, their texture coordinates and colours.</summary>
    public class YKSprite : MonoBehaviour
    {
        public readonly Vector3[] Vertices = new Vector3[4];
        public readonly Vector2[] TexCoords = new Vector2[4];
        public readonly Color[] Colors = { Color.white, Color.white, Color.white, Color.white };
        public Material Material;
    }
}
