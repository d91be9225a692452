/*
 * Scales the effect's width by the camera's aspect over 16:9: a 4:3 camera gives 1.333 / 1.778, so
 * x shrinks to 0.75 of its current value.
 */
using UnityEngine;

namespace YoukiaUnity.Misc
{
    /// <summary>
    /// 全屏特效按相机画面的宽高比适配（特效按 16:9 制作）
    /// </summary>
    public class EffectAdapter : MonoBehaviour
    {
        const float DesignAspect = 16f / 9f;

        public void AdapterScreen(Camera camera)
        {
            Vector3 scale = transform.localScale;
            scale.x *= camera.aspect / DesignAspect;
            transform.localScale = scale;
        }
    }
}
