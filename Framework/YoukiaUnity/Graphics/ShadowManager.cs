using System.Collections.Generic;
using UnityEngine;

namespace YoukiaUnity.Graphics
{
    /// <summary>
    /// 投影阴影：投射阴影的对象、为其渲染阴影的相机
    /// </summary>
    public class ShadowManager
    {
        public readonly List<GameObject> Casters = new List<GameObject>();

        /// <summary>
        /// 阴影带透明度（界面上的模型用）
        /// </summary>
        public bool AlphaMode;

        /// <summary>
        /// 阴影渲染到贴图时所用的相机
        /// </summary>
        public Camera RenderTextureCamera;

        /// <summary>
        /// 看阴影的相机
        /// </summary>
        public Camera ShadowCamera;
    }
}
