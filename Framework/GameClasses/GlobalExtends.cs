using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 节点工具（扩展方法）
/// </summary>
public static class GlobalExtends
{
    /// <summary>
    /// 自身及全部子节点（含隐藏的）上的组件，按层级从上到下的顺序
    /// </summary>
    public static List<T> FindAllComponentsInChildrenInOrder<T>(GameObject root)
    {
        return new List<T>(root.GetComponentsInChildren<T>(true));
    }

    /// <summary>
    /// 把自身及全部子节点设为 layer；层为 exceptLayer 的节点（连同其子节点）不改
    /// </summary>
    public static void SetLayer(this Transform target, int layer, int exceptLayer = int.MinValue)
    {
        if (target.gameObject.layer == exceptLayer)
        {
            return;
        }
        target.gameObject.layer = layer;
        for (int i = 0; i < target.childCount; i++)
        {
            target.GetChild(i).SetLayer(layer, exceptLayer);
        }
    }
}
