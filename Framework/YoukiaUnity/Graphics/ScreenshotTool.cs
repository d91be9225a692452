/*
 * Renders one camera frame into a new screen-sized texture, puts the camera's own target back, and
 * passes the texture, unreleased, to the callback before returning.
 */
using UnityEngine;
using YoukiaCore;

namespace YoukiaUnity.Graphics
{
    /// <summary>
    /// 截屏
    /// </summary>
    public static class ScreenshotTool
    {
        /// <summary>
        /// 把相机看到的界面渲染到一张屏幕大小的RenderTexture
        /// </summary>
        public static void GetAllImageUI(Camera camera, CallBack<RenderTexture> callBack)
        {
            RenderTexture rt = new RenderTexture(Screen.width, Screen.height, 24);
            RenderTexture old = camera.targetTexture;
            camera.targetTexture = rt;
            camera.Render();
            camera.targetTexture = old;
            callBack(rt);
        }
    }
}
