/*
 * Holds scene-wide rendering state that other code reads and sets: cameras, darkening, quality,
 * shadow mode and casters, and exposure. StopRender switches the main camera off and on, and
 * DarkOcclusion darkens the picture while a timer started with it brings brightness back to 1.
 */
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.CinemaSystem;
using YoukiaUnity.Graphics.FastShadowProjector;

namespace YoukiaUnity.Graphics
{
    /// <summary>
    /// 画面管理器：主相机、画质、阴影与后处理设置
    /// </summary>
    public class GraphicsManager
    {
        public enum eCameraType
        {
            Main,
            Sub,
        }

        bool _stopRender;

        /// <summary>
        /// 当前的副相机
        /// </summary>
        public SubCameraInfo CurrentSubCamera;

        /// <summary>
        /// 画面压暗后的亮度（1 为不压暗），BrightLayer 层上的物体不压暗，FadeTime 为渐变时长
        /// </summary>
        public float Darkness = 1f;
        public string BrightLayer;
        public float FadeTime;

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

        /// <summary>
        /// Looked up through Camera.main on every read, so it follows whichever camera is tagged as
        /// main at that moment.
        /// </summary>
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
                // With no main camera, only the flag changes.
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
            // A caster is listed once, however often it is added.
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

        public Camera GetCameraByType(eCameraType type)
        {
            if (type == eCameraType.Sub)
            {
                // With no sub camera set this gives null, not the main camera.
                return CurrentSubCamera == null ? null : CurrentSubCamera.GetComponent<Camera>();
            }
            return MainCamera;
        }

        /// <summary>
        /// 压暗画面 time 秒（layer 层不压暗）
        /// </summary>
        public void DarkOcclusion(float lum, float time, string layer, float fade)
        {
            Darkness = lum;
            BrightLayer = layer;
            FadeTime = fade;
            // An end left pending by an earlier call is removed first, so darkening lasts time
            // seconds from the latest call: calling DarkOcclusion(0.3, 2, ...) and again one
            // second later ends three seconds after the first call.
            TimerManager.RemoveTimer(EndOcclusion);
            TimerManager.AddTimer(time, EndOcclusion, true);
        }

        void EndOcclusion()
        {
            // Only Darkness goes back to 1; BrightLayer and FadeTime keep their last values.
            Darkness = 1f;
        }
    }
}
