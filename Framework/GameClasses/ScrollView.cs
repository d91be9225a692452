using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 可缩放的滚动区：content 按 scaleZoom 缩放，最大到 maxScale；screenPoint 为缩放中心的屏幕坐标
/// </summary>
public class ScrollView : ScrollRect
{
    /// <summary>
    /// Both default to 1, which means no zoom until they are set.
    /// </summary>
    public float maxScale = 1f;

    public float scaleZoom = 1f;

    public Vector2 screenPoint;
}
