/*
 * Row for one town on the map: display and layout data, level range, output and bonus values,
 * defence and explore timings, tech links, scores and outputs. Three computed properties read it:
 * TownPosInt packs UVCoord into one int through MapUtils, IsCapital checks the size type, and
 * IsGranary asks TileMapData about the display type.
 */
using System;
using YoukiaCore;

public class MapAreaTownConfig : Config {

    [ConfigCommentAttribute("城池名字")]
    public readonly string name;

    [ConfigCommentAttribute("规模")]
    public readonly int type;

    [ConfigCommentAttribute("地图显示类型 3x3:252： 4x4:253")]
    public readonly int mapShowType;

    [ConfigCommentAttribute("城池基础等级")]
    public readonly int minlevel;

    [ConfigCommentAttribute("城池最大等级")]
    public readonly int maxlevel;

    [ConfigCommentAttribute("势力值")]
    public readonly int Power;

    [ConfigCommentAttribute("城池位置")]
    public readonly int[] UVCoord;

    [ConfigCommentAttribute("城池Icon")]
    public readonly string cityIcon;

    [ConfigCommentAttribute("默认归属描述")]
    public readonly string owner;

    [ConfigCommentAttribute("守军刷新时间")]
    public readonly int refreshDefArmyTime;

    [ConfigCommentAttribute("副城附加属性类型")]
    public readonly int attrType;

    [ConfigCommentAttribute("副城附加产量")]
    public readonly int attrConstant;

    /// <summary>
    /// Ten-thousandths, e.g. 1500 means a 15% bonus; the next two fields use the same scale.
    /// </summary>
    [ConfigCommentAttribute("本郡城副城增产加成（万分比）")]
    public readonly int countryTownBuff;

    [ConfigCommentAttribute("主城民居产量增产（万分比）")]
    public readonly int coinBenefit;

    [ConfigCommentAttribute("本郡城内采集速度加成（万分比）")]
    public readonly int colSpeedBenefit;

    [ConfigCommentAttribute("一级界面名字显示偏移")]
    public readonly int[] FstNameOffSet;

    [ConfigCommentAttribute("二级界面名字显示偏移")]
    public readonly int[] ScdNameOffSet;

    [ConfigCommentAttribute("郡首城池占领条件")]
    public readonly long[] atkCondition;

    [ConfigCommentAttribute("攻击需求军团等级")]
    public readonly int atkArmyGroupLv;

    [ConfigCommentAttribute("城池守军头像")]
    public readonly string HeadPortrait;

    [ConfigCommentAttribute("单回合城战时间")]
    public readonly int OnceFightingTime;

    [ConfigCommentAttribute("小地图城池折线角度")]
    public readonly float FolderLineAngle;

    [ConfigCommentAttribute("小地图城池折线长度")]
    public readonly int FolderLineLength;

    [ConfigCommentAttribute("小地图城池名字线方向左true右false")]
    public readonly bool NameLineDirection;

    [ConfigCommentAttribute("小地图城池名字线长度")]
    public readonly int NameLineLength;

    [ConfigCommentAttribute("寻访点首次刷新周期")]
    public readonly int exploreFirstRefreshTime;

    [ConfigCommentAttribute("寻访点刷新周期")]
    public readonly int exploreRefreshTime;

    [ConfigCommentAttribute("城池拥有科技Id")]
    public readonly long[] TechAtrriIds;


    [ConfigCommentAttribute("城池等级对应科技等级")]
    public readonly int[][] TechLvWithCityLv;

    /// <summary>
    /// Marked Obsolete, so any code that reads it gets a compiler warning.
    /// </summary>
    [Obsolete]
    [ConfigCommentAttribute("最大寻访次数")]
    public readonly int exploreMaxNum;
    [ConfigCommentAttribute("单次最大寻访时间")]
    public readonly int exploreMaxTime;

    [ConfigCommentAttribute("地图类型 0:本服 1:跨服")]
    public readonly int mapType;

    [ConfigCommentAttribute("首站积分")]
    public readonly int FirstScoreOfGranary;

    [ConfigCommentAttribute("最终积分")]
    public readonly int LastScoreOfGranary;

    [ConfigCommentAttribute("城池产出")]
    public readonly long[] output;

    [ConfigCommentAttribute("产出描述")]
    public readonly string outdescribe;

    /// <summary>
    /// Uses UVCoord[0] as U and UVCoord[1] as V; an array with fewer than two entries throws
    /// IndexOutOfRangeException, and a null one throws NullReferenceException.
    /// </summary>
    public int TownPosInt {
        get { return MapUtils.UVToInt(UVCoord[0], UVCoord[1]); }
    }

    /// <summary>
    /// Any type other than 3 counts as capital, so a row with type 0 or 4 also returns true.
    /// </summary>
    public bool IsCapital {
        get {
            return type != 3;
        }
    }

    /// <summary>
    /// Decided from mapShowType alone, not from type.
    /// </summary>
    public bool IsGranary {
        get {
            return TileMapData.IsGranary(mapShowType);
        }
    }
} // MapAreaTownConfig
