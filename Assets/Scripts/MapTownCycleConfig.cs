using YoukiaCore;
using UnityEngine;

/// <summary>
/// 按时间增长的增益
/// </summary>
public class MapTownCycleConfig : Config
{
    /// <summary>
    /// 每次跳动条数
    /// </summary>
    public readonly int addtionOnce;

    /// <summary>
    /// 最大条数
    /// </summary>
    public readonly int addtionMax;
}
