/*
 * At the start of each drag, decides whether the drag belongs to this ScrollRect or to the outer
 * anotherScrollRect. It compares the drag's main axis with the axes this one scrolls. While that
 * choice holds, it forwards the begin, drag and end events to the outer rect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 挂在嵌套在另一个滚动区（anotherScrollRect）里的 ScrollRect 上：沿自己不滚的方向拖动时，拖动交给外层；
/// SingleDrag 时这次拖动只由外层滚动，否则两者一起滚
/// </summary>
public class NestedScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public ScrollRect anotherScrollRect;

    public bool SingleDrag = true;

    bool m_RouteToAnother;

    public void OnBeginDrag(PointerEventData eventData)
    {
        ScrollRect own = GetComponent<ScrollRect>();
        // Ties count as vertical; a delta of (3,3) is treated as a vertical drag.
        bool alongX = Mathf.Abs(eventData.delta.x) > Mathf.Abs(eventData.delta.y);
        // With no outer rect, nothing is routed and the inner rect handles the drag alone.
        m_RouteToAnother = anotherScrollRect != null && (alongX ? !own.horizontal : !own.vertical);
        if (!m_RouteToAnother)
        {
            return;
        }
        if (SingleDrag)
        {
            // Disabling the inner ScrollRect keeps it from scrolling too. OnEndDrag enables it
            // again.
            own.enabled = false;
        }
        anotherScrollRect.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (m_RouteToAnother)
        {
            anotherScrollRect.OnDrag(eventData);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!m_RouteToAnother)
        {
            return;
        }
        anotherScrollRect.OnEndDrag(eventData);
        GetComponent<ScrollRect>().enabled = true;
        m_RouteToAnother = false;
    }
}
