using UnityEngine;
using YoukiaUnity.Graphics.FastShadowProjector;

namespace YoukiaUnity.Graphics
{
    /// <summary>
    /// 画面管理器：主相机、画质、阴影与后处理设置
    /// </summary>
    public class GraphicsManager
    {
        bool _stopRender;

        /// <summary>
        /// 画面后处理（由游戏设置）
        /// </summary>
        public object DrawCard;

        /// <summary>
        /// 画质：0 一般，1 高
        /// </summary>
        public int GraphicsQuality;

        public GlobalProjectorManager.ShadowType ShadowType;

        public readonly ShadowManager ShadowMgr = new ShadowManager();

        /// <summary>
        /// 曝光度
        /// </summary>
        public float Exposure = 1f;

        public Camera MainCamera
        {
            get { return Camera.main; }
        }

        /// <summary>
        /// 停止主相机渲染
        /// </summary>
        public bool StopRender
        {
            get { return _stopRender; }
            set
            {
                _stopRender = value;
                if (MainCamera != null)
                {
                    MainCamera.enabled = !value;
                }
            }
        }

        /// <summary>
        /// 让对象投射阴影
        /// </summary>
        public void AddShadow(GameObject caster)
        {
            if (!ShadowMgr.Casters.Contains(caster))
            {
                ShadowMgr.Casters.Add(caster);
            }
        }

        public void SetShadowCamera(Camera camera)
        {
            ShadowMgr.ShadowCamera = camera;
        }

        public void SetExposure(float exposure)
        {
            Exposure = exposure;
        }
    }
}
