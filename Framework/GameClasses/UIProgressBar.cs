/*
 * Keeps a clamped fraction and shows it both as this node's Image fill and as the pointer's x
 * position along the node's rect.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 进度条：填充图（本节点的 Image）按进度填充，指针（pointer）跟在填充的末端
/// </summary>
public class UIProgressBar : MonoBehaviour
{
    public Transform pointer;

    float m_Percent;

    public void SetPercent(float percent)
    {
        // Out-of-range values are clamped, so -0.5 shows empty and 2 shows full.
        m_Percent = Mathf.Clamp01(percent);
        UpdatePercent();
    }

    public void UpdatePercent()
    {
        Image fill = GetComponent<Image>();
        if (fill != null)
        {
            fill.fillAmount = m_Percent;
        }
        if (pointer != null)
        {
            Rect rect = ((RectTransform)transform).rect;
            Vector3 pos = pointer.localPosition;
            // x is measured from the rect's left edge. A 200-wide rect with a centred pivot at
            // 0.25 gives -100 + 50 = -50.
            pos.x = rect.xMin + rect.width * m_Percent;
            pointer.localPosition = pos;
        }
    }
}
