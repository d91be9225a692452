/*
 * Rotates a ring of items through fixed slots recorded by Init. Each slot keeps a position, a
 * scale and a sibling index, and m_ItemSlot maps each item to its current slot. Init must run
 * after the items are laid out and before either button is used. A move tweens every item one slot
 * along, wrapping at the ends. Further clicks are ignored until the item entering the centre slot
 * finishes, and then the finished callback runs.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using YoukiaCore;

/// <summary>
/// 弧形轮播：各项轮流占据 Init 时各项所在的位置（位置、缩放、层级）；左/右切换时每项移到下一个位置，移完回调
/// </summary>
public class UIScrollViewCurve : MonoBehaviour
{
    public List<UIScrollViewCurve_Item> scrollViewItems = new List<UIScrollViewCurve_Item>();

    public UIScrollViewCurve_Item centerItem;

    public float duration = 0.3f;

    readonly List<Vector3> m_SlotPos = new List<Vector3>();
    readonly List<Vector3> m_SlotScale = new List<Vector3>();
    readonly List<int> m_SlotSibling = new List<int>();
    int[] m_ItemSlot;
    int m_CenterSlot;
    CallBack m_OnFinished;
    bool m_Moving;

    public void SetOnFinished(CallBack onFinished)
    {
        m_OnFinished = onFinished;
    }

    /// <summary>
    /// 记下各项当前的位置作为轮播的位置，centerItem 所在的为中心
    /// </summary>
    public void Init()
    {
        m_SlotPos.Clear();
        m_SlotScale.Clear();
        m_SlotSibling.Clear();
        m_ItemSlot = new int[scrollViewItems.Count];
        for (int i = 0; i < scrollViewItems.Count; i++)
        {
            Transform t = scrollViewItems[i].transform;
            m_SlotPos.Add(t.localPosition);
            m_SlotScale.Add(t.localScale);
            m_SlotSibling.Add(t.GetSiblingIndex());
            // Each item starts in its own slot, so item i is in slot i.
            m_ItemSlot[i] = i;
        }
        // A centerItem that is null or not in the list gives -1, which is clamped to slot 0.
        m_CenterSlot = Mathf.Max(0, scrollViewItems.IndexOf(centerItem));
    }

    /// <summary>
    /// 向右转：每项移到后一个位置，左边的一项到中心
    /// </summary>
    public void OnBtnRightClick()
    {
        Move(1);
    }

    /// <summary>
    /// 向左转：每项移到前一个位置，右边的一项到中心
    /// </summary>
    public void OnBtnLeftClick()
    {
        Move(-1);
    }

    void Move(int step)
    {
        int count = scrollViewItems.Count;
        // With no items, no tween would reach the centre, so m_Moving would never clear.
        if (m_Moving || count == 0)
        {
            return;
        }
        // m_Moving blocks further moves until OnMoveComplete clears it.
        m_Moving = true;
        for (int i = 0; i < count; i++)
        {
            // Adding count before the modulo keeps a step of -1 from going negative. With 5 items,
            // slot 0 moves to (0 - 1 + 5) % 5 = 4.
            int slot = (m_ItemSlot[i] + step + count) % count;
            m_ItemSlot[i] = slot;
            Transform t = scrollViewItems[i].transform;
            // The slot's recorded sibling index gives the item that slot's drawing order.
            t.SetSiblingIndex(m_SlotSibling[slot]);
            t.DOScale(m_SlotScale[slot], duration);
            Tween move = t.DOLocalMove(m_SlotPos[slot], duration);
            // Only the tween into the centre slot gets the callback. All tweens share the same
            // duration, so it ends together with the rest.
            if (slot == m_CenterSlot)
            {
                // centerItem follows whichever item now holds the centre slot.
                centerItem = scrollViewItems[i];
                move.OnComplete(OnMoveComplete);
            }
        }
    }

    void OnMoveComplete()
    {
        m_Moving = false;
        if (m_OnFinished != null)
        {
            m_OnFinished();
        }
    }
}
