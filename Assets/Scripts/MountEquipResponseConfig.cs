using YoukiaCore;
using System;
using UnityEngine;


/// <summary>
/// Config row extending ItemConfig. Every field is readonly and is never assigned in this class.
/// </summary>
public class MountEquipResponseConfig : ItemConfig
{
    /// <summary>
    /// 所需数量
    /// </summary>
    public readonly int NeedCount;
    
    /// <summary>
    /// 需要强化等级
    /// </summary>
    public readonly int StrengthLv;
    
    /// <summary>
    /// 跌落属性
    /// </summary>
    public readonly string[][] Attribute;

}
