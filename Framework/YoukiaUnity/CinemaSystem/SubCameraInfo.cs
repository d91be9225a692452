/*
 * On Awake, registers this object with GraphicsManager as the current sub camera, replacing any
 * earlier one. YKApplication.Instance and its GraphicsManager must already exist.
 */
using UnityEngine;
using YoukiaUnity.App;
using YoukiaUnity.Graphics;

namespace YoukiaUnity.CinemaSystem
{
    /// <summary>
    /// 标记副相机（过场、特写镜头）所在的物体；场景载入时登记为当前副相机
    /// </summary>
    public class SubCameraInfo : MonoBehaviour
    {
        void Awake()
        {
            YKApplication.Instance.GetManager<GraphicsManager>().CurrentSubCamera = this;
        }
    }
}
