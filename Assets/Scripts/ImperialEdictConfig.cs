using YoukiaCore;
using UnityEngine;

/// <summary>
/// 帝国命令配置
/// </summary>
public class ImperialEdictConfig : Config
{
    /// <summary>
    /// 名称
    /// </summary>
    [ConfigComment("名称")]
    public readonly string name;

    /// <summary>
    /// 描述
    /// </summary>
    [ConfigComment("描述")]
    public readonly string desc;

    /// <summary>
    /// 类型
    /// </summary>
    [ConfigComment("类型")]
    public readonly int type;

    /// <summary>
    /// BuffId
    /// </summary>
    [ConfigComment("BuffId")]
    public readonly long[] BuffId;

    /// <summary>
    /// 准备时间
    /// </summary>
    [ConfigComment("准备时间")]
    public readonly int readyTime;

    /// <summary>
    /// 冷却时间
    /// </summary>
    [ConfigComment("冷却时间")]
    public readonly int cd;

    /// <summary>
    /// 排序
    /// </summary>
    [ConfigComment("排序")]
    public readonly int sortId;

    /// <summary>
    /// A type of 1 marks a buff edict; every other value is not a buff.
    /// </summary>
    public bool IsBuff { get { return type == 1; } }
}
