/*
 * Loads a story clip by path through the application's ResourcesManager and handles the loaded
 * object in a callback. The object is unwrapped from its FResourceRefKeeper to its GameObject, and
 * a finish callback is registered on the DemoCinemaBridge component if the GameObject has one. The
 * screen flash, background and finish entries have empty bodies, so calling them does nothing.
 */
using System;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.App;
using YoukiaUnity.Resource;

/// <summary>
/// 剧情动作表中对应播放动画动作的方法调用
/// </summary>
public class AnimationAction
{
    /// <summary>
    /// 屏幕闪白
    /// </summary>
    /// <param name="effectColor"></param>
    /// <param name="fadeInTime"></param>
    /// <param name="duraTime"></param>
    /// <param name="fadeOutTime"></param>
    public void ScreenFadeInEffect(string effectColor, float duraTime, float fadeInTime, float fadeOutTime)
    {
    }
    /// <summary>
    /// 设置故事对应的背景图片
    /// </summary>
    /// <param name="path"></param>
    public void SetBackTexture(string path)
    {
    }

    /// <summary>
    /// 并播放剧情动画 
    /// </summary>
    /// <param name="path"></param>
    public void PlayStoryClip(string path)
    {
        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject(path, (obj) =>
        {
            // A null load result ends the callback here, so nothing is destroyed and no bridge is
            // touched.
            if (obj == null)
            {
                return;
            }
            if (this == null)
            {
                // The loaded GameObject is destroyed on this path so it does not stay in the scene
                // without a handler.
                UnityEngine.Object.Destroy((obj as FrameWork.FResourceRefKeeper).gameObject);
                return;
            }

            // The load result must be an FResourceRefKeeper; any other type makes the as-cast
            // yield null and the gameObject access throw.
            GameObject demoCinemaBridgeObj = (obj as FrameWork.FResourceRefKeeper).gameObject; ;
            DemoCinemaBridge demoCinemaBridge = demoCinemaBridgeObj.GetComponent<DemoCinemaBridge>();
            // A clip without a DemoCinemaBridge component is left as loaded, with no finish
            // callback registered.
            if (demoCinemaBridge != null)
            {
                demoCinemaBridge.SetFinishCallBack(() => {
                    
                });
            }

        });
    }

    /// <summary>
    /// 关闭剧情动画
    /// </summary>
    public void Finish()
    {
    }
}
