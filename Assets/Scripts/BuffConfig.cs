using YoukiaCore;
using UnityEngine;

/// <summary>
/// 增益减益效果
/// </summary>
public class BuffConfig : Config
{
    /// <summary>
    /// 名称
    /// </summary>
    [ConfigComment("名称")]
    public readonly string name;

    /// <summary>
    /// 描述
    /// </summary>
    public readonly string desc;

    /// <summary>
    /// 属性
    /// </summary>
    public readonly long attr;

    /// <summary>
    /// 图标路径
    /// </summary>
    [ConfigComment("图标路径")]
    public readonly string icon;

    /// <summary>
    /// 品质
    /// </summary>
    [ConfigComment("品质")]
    public readonly int quality;

    /// <summary>
    /// 持续时间
    /// </summary>
    public readonly int time;

    /// <summary>
    /// Readonly like every field here. No code in this class assigns it, so its value comes only
    /// from the config row.
    /// </summary>
    public readonly bool ifChangeFightValue;

    /// <summary>
    /// Buff类型 1-增益 2-减益
    /// </summary>
    public readonly int buffType;
}
