/*
 * Snaps a ScrollRect's content so that one child lands at the origin of the content's parent. When
 * a drag ends, OnEndDrag picks the nearest active child and passes it to CenterOnIndex, which can
 * also be called directly. CenterOnIndex stops the scroll's inertia, moves the content along its
 * scrolling axes and reports the child through onCenter.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using YoukiaCore;

/// <summary>
/// 挂在 ScrollRect 上：拖动结束时把离视口中心最近的子项移到中心，并回调 onCenter(该子项)
/// </summary>
public class CenterOnChild : MonoBehaviour, IEndDragHandler
{
    public CallBack<GameObject> onCenter;

    public void OnEndDrag(PointerEventData eventData)
    {
        RectTransform content = GetComponent<ScrollRect>().content;
        // When there are no active children, nearest stays -1 and nothing moves.
        int nearest = -1;
        float best = float.MaxValue;
        for (int i = 0; i < content.childCount; i++)
        {
            Transform child = content.GetChild(i);
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            // This sums the child's local offset and the content's local offset. Squared length is
            // enough for comparing; for example, content at (-300,0) and a child at (280,0) give
            // 400.
            float distance = (content.localPosition + child.localPosition).sqrMagnitude;
            if (distance < best)
            {
                best = distance;
                nearest = i;
            }
        }
        if (nearest >= 0)
        {
            CenterOnIndex(nearest);
        }
    }

    /// <summary>
    /// 把第 index 个子项移到视口中心
    /// </summary>
    public void CenterOnIndex(int index)
    {
        ScrollRect scroll = GetComponent<ScrollRect>();
        RectTransform content = scroll.content;
        if (index < 0 || index >= content.childCount)
        {
            return;
        }
        // Stopping the movement first keeps leftover inertia from carrying the content away from
        // the snapped position.
        scroll.StopMovement();
        Transform child = content.GetChild(index);
        Vector3 pos = content.localPosition;
        if (scroll.horizontal)
        {
            // Negating the child's position brings it to the origin. An axis that doesn't scroll
            // keeps its current offset.
            pos.x = -child.localPosition.x;
        }
        if (scroll.vertical)
        {
            pos.y = -child.localPosition.y;
        }
        content.localPosition = pos;
        if (onCenter != null)
        {
            onCenter(child.gameObject);
        }
    }
}
