/*
 * Vector distance, plus a spring easing that steps per millisecond so it behaves nearly alike at
 * any frame rate.
 */
using UnityEngine;

/// <summary>
/// 数学工具
/// </summary>
public static class MathUtils
{
    public static float GetDistance(Vector2 a, Vector2 b)
    {
        return Vector2.Distance(a, b);
    }

    /// <summary>
    /// 弹性插值：以 strength 的力度，按每毫秒一步从 from 趋近 to（deltaTime 最多按1秒算）
    /// </summary>
    public static float SpringLerp(float from, float to, float strength, float deltaTime)
    {
        // The cap limits the loop to 1000 steps after a long stall.
        if (deltaTime > 1f)
        {
            deltaTime = 1f;
        }
        // One Lerp per millisecond gives close results whether time arrives in one call or
        // several. For example, 0.016 s runs 16 steps, each of 0.001·strength.
        int ms = Mathf.RoundToInt(deltaTime * 1000f);
        float step = 0.001f * strength;
        for (int i = 0; i < ms; i++)
        {
            from = Mathf.Lerp(from, to, step);
        }
        return from;
    }
}
