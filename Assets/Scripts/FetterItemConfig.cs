using System;
using YoukiaCore;
/// <summary>
/// 羁绊配置表
/// </summary>
public class FetterItemConfig : Config {

    [ConfigCommentAttribute("羁绊名称")]
    public readonly string name;

    ////类型 1-英雄 2-装备 3-坐骑
    public readonly int type;
        
    [ConfigCommentAttribute("加成")]
    public readonly string[][] Attribute;   

    [ConfigCommentAttribute("羁绊英雄的id")]
    public readonly long[] fetterHeroArray;

    [ConfigCommentAttribute("羁绊坐骑的id")]
    public readonly long[] fetterMountsArray;

    [ConfigCommentAttribute("羁绊装备的id")]
    public readonly long[] fetterEquipmentArray;

    /// <summary>
    /// 羁绊条件： 自己， 自己+、
    /// </summary>
    [ConfigCommentAttribute("羁绊效果")]
    public readonly string desc;

    /// <summary>
    /// 激活条目
    /// </summary>
    public readonly string ActiveCondition;

    /// <summary>
    /// 最小英雄数目
    /// </summary>
    public readonly int MinHeroCount;

} // FetterItemConfig
