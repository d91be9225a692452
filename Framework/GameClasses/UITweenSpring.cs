/*
 * Turns drag movement into inertia once the drag ends. While dragging, LerpMomentum builds up a
 * momentum vector. When IsUseCallBack is set, Update works out each frame's displacement in
 * SpringDampen, shrinks the momentum and passes the displacement to OnCallBack. Once the momentum
 * is almost zero, the component resets itself, disables itself and calls OnMoveEndBack.
 */
using UnityEngine;
using YoukiaCore;

/// <summary>
/// 拖动的惯性：松手后（IsUseCallBack）按剩余动量逐帧回调位移，动量按 strength 衰减，停下时回调 OnMoveEndBack
/// </summary>
public class UITweenSpring : MonoBehaviour
{
    public Vector3 Momentum = Vector3.zero;

    public float momentumAmount = 35f;

    public float strength = 9f;

    public bool IsUseCallBack;

    public CallBack<Vector3> OnCallBack;

    public CallBack OnMoveEndBack;

    /// <summary>
    /// 拖动中累积动量
    /// </summary>
    public void LerpMomentum(Vector3 offset)
    {
        // Lerping from Momentum toward Momentum plus a scaled offset at 0.67 is the same as adding
        // offset × 0.01 × momentumAmount × 0.67. With momentumAmount 35, each call adds about
        // 0.2345 × offset.
        Momentum = Vector3.Lerp(Momentum, Momentum + offset * (0.01f * momentumAmount), 0.67f);
    }

    void Update()
    {
        if (!IsUseCallBack)
        {
            return;
        }
        // 0.0001 is the cut-off for stopping; a momentum above it keeps producing displacements
        // every frame.
        if (Momentum.magnitude > 0.0001f)
        {
            Vector3 offset = SpringDampen(Time.deltaTime);
            if (OnCallBack != null)
            {
                OnCallBack(offset);
            }
            return;
        }
        Momentum = Vector3.zero;
        IsUseCallBack = false;
        // Unity stops calling Update once the component is disabled, so setting IsUseCallBack
        // again will not restart it unless enabled is also set back to true.
        enabled = false;
        if (OnMoveEndBack != null)
        {
            OnMoveEndBack();
        }
    }

    Vector3 SpringDampen(float deltaTime)
    {
        // Clamping to one second stops a long frame hitch from using up all the momentum in one
        // step.
        if (deltaTime > 1f)
        {
            deltaTime = 1f;
        }
        float dampeningFactor = 1f - strength * 0.001f;
        int ms = Mathf.RoundToInt(deltaTime * 1000f);
        float totalDampening = Mathf.Pow(dampeningFactor, ms);
        // This integrates a per-millisecond decay over the frame. With strength 9 the factor is
        // 0.991; a 16 ms frame gives 0.991^16 ≈ 0.865 and (0.865 − 1) / ln 0.991 ≈ 14.9, so the
        // returned step is about 0.894 × Momentum.
        Vector3 total = Momentum * ((totalDampening - 1f) / (float)System.Math.Log(dampeningFactor));
        Momentum = Momentum * totalDampening;
        return total * 0.06f;
    }
}
