using YoukiaCore;
using System;
using UnityEngine;


/// <summary>
/// Mount equipment row. Base quality plus StrengthenMax gives MaxQuality, and a non-zero
/// StrengthenMaxForPlayer times the player level caps strengthening.
/// </summary>
public class MountEquipConfig : ItemConfig
{
    /// <summary>
    /// 装备部位
    /// </summary>
    [ConfigComment("装备部位")]
    public readonly int equipPart;

    /// <summary>
    /// 被替换的等级
    /// </summary>
    public readonly int limitLevel;
    
    /// <summary>
    /// 强化等级
    /// </summary>
    public readonly int StrengthenMax;
    
    /// <summary>
    /// 开服限制最大强化等级
    /// </summary>
    public readonly float StrengthenMaxForPlayer;
    
    /// <summary>
    /// 属性列
    /// </summary>
    public readonly string[][] Attribute;

    /// <summary>
    /// 属性偏移
    /// </summary>
    public readonly string[][] OffsetAttribute;
    
    /// <summary>
    /// 唯一性
    /// </summary>
    public readonly long[] ExclusiveArray;

    /// <summary>
    /// 是否显示
    /// </summary>
    public readonly bool NeedShow;
    
    /// <summary>
    /// 界面大图
    /// </summary>
    public string LargeIcon { get { return icon + "_Large"; } }

}
