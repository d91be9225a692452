using YoukiaCore;
using System;
using UnityEngine;


/// <summary>
/// Config row extending ItemConfig. Every field is readonly and is never assigned in this class.
/// </summary>
public class MountEquipStrengthConfig : ItemConfig
{
    /// <summary>
    /// 名称
    /// </summary>
    public readonly string name;

    /// <summary>
    /// 强化消耗
    /// </summary>
    public readonly int[] Money;

    /// <summary>
    /// 坐骑锻造
    /// </summary>
    public readonly int[] Iron;
    
    /// <summary>
    /// 属性
    /// </summary>
    public readonly string[][] Attribute;

}
