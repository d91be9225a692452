/*
 * Only holds a link to its UIScrollViewCurve and has no behaviour of its own.
 */
using UnityEngine;

/// <summary>
/// 弧形轮播（UIScrollViewCurve）的一项
/// </summary>
public class UIScrollViewCurve_Item : MonoBehaviour
{
    public UIScrollViewCurve scrollViewYx;
}
