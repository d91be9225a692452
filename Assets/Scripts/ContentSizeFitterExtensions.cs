/*
 * Lets a ContentSizeFitter report its size. ChangeCallBack reuses or adds a ContentSizeFitterEvent
 * on the same GameObject and stores the callback. The component then calls it with the
 * RectTransform's sizeDelta each time Unity reports a dimension change, in edit mode as well.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
/// <summary>
/// 扩展物体的大小
/// </summary>
public static class ContentSizeFitterExtensions
{
    /// <summary>
    /// 变化了会回调,但不做任何处理
    /// </summary>
    public static void ChangeCallBack(this ContentSizeFitter contentSizeFitter, Action<Vector2> change)
    {
        var size = contentSizeFitter.GetComponent<ContentSizeFitterEvent>();
        if (size == null)
            size = contentSizeFitter.gameObject.AddComponent<ContentSizeFitterEvent>();
        // Plain assignment replaces any earlier callback, so only the most recently registered one
        // fires.
        size.change = change;
    }

    /// <summary>
    /// 挂在脚本
    /// </summary>
    [ExecuteInEditMode]
    public class ContentSizeFitterEvent : UIBehaviour
    {
        public Action<Vector2> change;
        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            if (this.change != null)
            {
                var rect = this.transform as RectTransform;
                this.change(rect.sizeDelta);
            }
        }
    }
}
