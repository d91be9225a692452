/*
 * Extension helpers for transform trees: collecting components, setting layers recursively, and a
 * coroutine that eases one transform onto another until they match.
 */
using System;
using System.Collections;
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
        // A node on exceptLayer returns before recursing, so its whole subtree keeps its layers.
        // The default int.MinValue matches no real layer.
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

    /// <summary>
    /// 协程：每帧以 speed 的比例把自身的世界位置与朝向移向 target，到达后对齐并回调
    /// </summary>
    public static IEnumerator WorldTransformFadeTo(this Transform self, Transform target, float speed, Action onFinish)
    {
        // Proportional steps only approach the target and never reach it, so the loop ends within
        // 0.01 units and 0.1 degrees. The target is read again each frame, so a moving target is
        // followed.
        while (Vector3.Distance(self.position, target.position) > 0.01f || Quaternion.Angle(self.rotation, target.rotation) > 0.1f)
        {
            // Clamping to 1 keeps a long frame or a large speed from overshooting. At speed 5 and
            // 0.02 s, each frame covers 10% of the remaining way.
            float t = Mathf.Clamp01(speed * Time.deltaTime);
            self.position = Vector3.Lerp(self.position, target.position, t);
            self.rotation = Quaternion.Slerp(self.rotation, target.rotation, t);
            yield return null;
        }
        // Snapping at the end removes the small leftover gap before onFinish runs.
        self.position = target.position;
        self.rotation = target.rotation;
        if (onFinish != null)
            onFinish();
    }
}
