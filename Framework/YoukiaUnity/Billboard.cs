/*
 * In each LateUpdate, copies the assigned camera's rotation and then applies InitialRotation, so
 * the object turns with the camera. Nothing happens while no camera is set.
 */
using UnityEngine;

namespace YoukiaUnity
{
    /// <summary>
    /// 公告板：每帧朝向摄像机（摄像机的朝向再乘上初始旋转）
    /// </summary>
    public class Billboard : MonoBehaviour
    {
        public Camera Camera;
        public Quaternion InitialRotation = Quaternion.identity;

        public void SetCamera(Camera camera)
        {
            Camera = camera;
        }

        /// <summary>
        /// LateUpdate runs after Update, so camera moves made in Update are already applied.
        /// </summary>
        protected void LateUpdate()
        {
            if (Camera != null)
            {
                transform.rotation = Camera.transform.rotation * InitialRotation;
            }
        }
    }
}
