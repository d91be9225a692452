using UnityEngine;

namespace YoukiaUnity.CinemaSystem
{
    /// <summary>
    /// 标记副相机（过场、特写镜头）所在的物体
    /// </summary>
    public class SubCameraInfo : MonoBehaviour
    {
    }
}
