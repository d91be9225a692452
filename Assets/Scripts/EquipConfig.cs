/*
 * Extends the item row with equipment data: part, tier, level limit, strengthening caps, attribute
 * grids, exclusive groups and a show flag.
 */
using System;
using YoukiaCore;


public class EquipConfig : ItemConfig {
     [ConfigCommentAttribute("装备部位")]
     public readonly int equipPart;

     [ConfigCommentAttribute("阶级")]
     public readonly int starLv;

    public readonly int limitLevel;

     public readonly int StrengthenMax;

     public readonly float StrengthenMaxForPlayer;

     public readonly string[][] Attribute;



     public readonly string[][] OffsetAttribute;

    ////装备排他组
    public readonly long[] ExclusiveArray;

    /// <summary>
    /// 各个等级要读取的属性
    /// startIndex,endIndex,property
    /// </summary>
    public readonly string[][] lvDescValue;

    public readonly bool NeedShow;

    /// <summary>
    /// Appends "_Large" to the icon field inherited from the base class, so icon "sword" gives
    /// "sword_Large" and a null icon gives just "_Large".
    /// </summary>
    public string LargeIcon {
        get {
            return icon + "_Large";
        }
    }
} // EquipConfig
