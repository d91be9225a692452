/*
 * Names the two shadow modes a scene can use: none or projector.
 */
namespace YoukiaUnity.Graphics.FastShadowProjector
{
    /// <summary>
    /// 阴影投射
    /// </summary>
    public class GlobalProjectorManager
    {
        public enum ShadowType
        {
            NONE,
            PROJECTOR,
        }
    }
}
