using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The kit's scroll view: a drag that ends pulled past the head (top / left) or the foot (bottom / right) of the
/// content asks for more data there, with the content. In the global namespace: its callers import no namespace for it.
/// </summary>
public class AorScrollRect : ScrollRect
{
    public class ContentEvent : UnityEvent<RectTransform>
    {
    }

    public class DragEvent : UnityEvent<PointerEventData>
    {
    }

    public ContentEvent onEnableHeadUpdateUnityEvent = new ContentEvent();
    public ContentEvent onEnableFootUpdateUnityEvent = new ContentEvent();
    public DragEvent onEndDragUnityEvent = new DragEvent();

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        onEndDragUnityEvent.Invoke(eventData);
        float head = vertical ? verticalNormalizedPosition : 1f - horizontalNormalizedPosition;
        if (head > 1f)
        {
            onEnableHeadUpdateUnityEvent.Invoke(content);
        }
        else if (head < 0f)
        {
            onEnableFootUpdateUnityEvent.Invoke(content);
        }
    }
}
