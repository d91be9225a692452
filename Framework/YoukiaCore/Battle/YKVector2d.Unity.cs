using UnityEngine;

namespace YoukiaCore
{
    public partial struct YKVector2d
    {
        /// <summary>The point in Unity's world: the ground plane is x/z, height is y.</summary>
        public Vector3 ToVector3U(float height)
        {
            return new Vector3((float)x, height, (float)y);
        }

        public Vector2 ToVector2U()
        {
            return new Vector2((float)x, (float)y);
        }
    }
}
