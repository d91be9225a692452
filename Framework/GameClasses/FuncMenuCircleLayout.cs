/*
 * Places the active children on a circle around this node. Inactive children are skipped without
 * using up an angle, so the spacing stays unbroken.
 */
using UnityEngine;

/// <summary>
/// 功能菜单的环形布局：把激活的按钮从 StartAngle 起按 SpaceAngle 的间隔沿半径 Radius 的圆周排开
/// </summary>
public class FuncMenuCircleLayout : MonoBehaviour
{
    public float Radius = 150f;
    public float StartAngle = 90f;
    public float SpaceAngle = 45f;

    public void SetPosition()
    {
        int index = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            // Angles decrease from StartAngle. With the defaults, the first button sits straight
            // up at (0,150) and the second at 45°, about (106,106), so the buttons run clockwise.
            float angle = (StartAngle - SpaceAngle * index) * Mathf.Deg2Rad;
            child.localPosition = new Vector3(Mathf.Cos(angle) * Radius, Mathf.Sin(angle) * Radius, 0);
            index++;
        }
    }
}
