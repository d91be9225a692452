/*
 * Holds the data for one row of the quick queue list: its type, the click handler bound to the
 * row, the icon name and the display name, all set once by the constructor.
 */
using Games.GlobeDefine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using YoukiaCore;

public class QuickQueuGroup
{
    public QuickQueueType QueueType;
    public UnityAction<GameObject, PointerEventData> ClickCallBack;
    public string InnerIconName;
    public string QueueName;

    public QuickQueuGroup(QuickQueueType _Type, UnityAction<GameObject, PointerEventData> _ClickCallBack, string _InnerIconName,string _QueueName)
    {
        QueueType = _Type;
        ClickCallBack = _ClickCallBack;
        InnerIconName = _InnerIconName;
        QueueName = _QueueName;
    }

}
