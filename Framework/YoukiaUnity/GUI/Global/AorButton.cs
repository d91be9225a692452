using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The kit's button. It can be grayed (and still be clicked unless made not interactable), all buttons can be switched
/// off at once, and a click right after a click on the map (lastClickTime) is not taken as a second one.
/// In the global namespace: most callers import no namespace for it.
/// </summary>
public class AorButton : Button
{
    public static bool IsDisableAllBtn;
    public static float lastClickTime = -1f;

    public bool IsGray { get; private set; }

    public void SetGray(bool gray)
    {
        IsGray = gray;
        GrayManager.SetGaryWithAllChildren(transform, gray);
    }

    public void SetGrayWithInteractable(bool gray)
    {
        SetGray(gray);
        interactable = !gray;
    }

    public void JustAddOneButtonEvent(UnityAction call)
    {
        onClick.RemoveAllListeners();
        onClick.AddListener(call);
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (IsDisableAllBtn || Time.realtimeSinceStartup - lastClickTime < 0.2f)
        {
            return;
        }
        base.OnPointerClick(eventData);
    }
}
