using System;
using YoukiaCore;
using UnityEngine;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员庚", false)]
public class RoleConfig : ItemConfig
{
    public readonly Int32 country;              //原始阵营  //country_1_int_
    public readonly Int64[] skills;             //绝技
    public readonly string otherName;           //别名
    public readonly string birth;               //出生地 //birth_Str 
    public readonly string descrInSanGuo;       //在三国中的描述
    public readonly string descrInHistory;      //武将描述       
    public readonly string descrPosition;       //武将定位描述 
    public readonly Int32 aptitude;             //武将资质
    public readonly string model;               //模型路径
    public readonly string mountModel;          //模型坐骑路径
    public readonly string soldierModel;          //模型坐骑路径
    /// <summary>
    /// For example, originalStar 1 with maxStarCount 6 leaves five stars still to gain.
    /// </summary>
    public readonly Int32 originalStar;         //武将初始星级 1星
    public readonly Int32 originalStage;        //武将初始阶级 1阶
    public readonly Int32 maxStarCount;         //总星级数量 6星
    public readonly Int32 maxStageCount;        //总阶级数  5 阶
    /// <summary>
    /// heroType codes run from 0 to 5; any other value matches none of the listed card kinds.
    /// </summary>
    public readonly Int32 heroType;             //武将类型(功能性卡牌，0 表示普通卡，1 表示发动计谋卡，2 表示治疗卡，3 表示恢复兵力卡,  4 表示打药卡，5 表示恢复内力卡)
    public readonly Int32 mainType;             //0：主城武将 1：武将移动对战武将  特使倍率修改，原先武将类型:普通卡(0),计谋卡(1),治疗卡(2),恢复兵力卡(3),打药(4),内力(5)
    public readonly Int32 commanderType;        //武将类型
    public readonly Int32 originalMaxSoldierCount;//maxValue_Soldier_int 兵力初始最大值
    public readonly Int32 originalForce;        //初始攻击攻击
    public readonly Int32 originalIntelligence; //初始智力
    public readonly Int32 originalCommanderValue;//初始统帅
    public readonly Int32 originalRoleAttack;     //初始的绝技攻击
    public readonly Int32 originalRoleDefence;//初始的绝技防御
    public readonly Int32 originalCrit;       //初始的暴击
    public readonly Int32 originalTenacity;     //初始的抗性
    public readonly Int32 CommanderGrowUpValue; //增加的统帅
    public readonly Int32 ForceGrowUpValue;     //增加的攻击
    public readonly Int32 IntelligenceGrowUpValue;//增加的智力
    public readonly Int32 MaxSoldierCountGrowUpValue;//增加的兵力值
    public readonly Int32 PoliticalPower;     //政事力
    public readonly Int32 PoliticalPowerGrowUp;  //政事力成长值
    public readonly Int32 CharmPower;            //魅力
    public readonly Int32 CharmPowerGrowUp;    //魅力成长值

    public readonly string Voice;     //语音
    public readonly Int32 CardSoul;         //将魂
    public readonly Boolean IsNeedShow;     //模型显示默认是蛋
    public readonly float RotationY;     //模型y朝向
    public readonly Int32 TreasureLimitLv; //宝物开启等级
    [ConfigComment("图标反向显示类型(0：我方为正，敌方也为正 1：我方为正，敌方翻转 2：我方翻转，敌方为正)")]
    public readonly Int32 IconShowReverseType;     //图标反向显示类型(0：我方为正，敌方也为正 1：我方为正，敌方翻转 2：我方翻转，敌方为正)
    public string smallIcon
    {
        // Suffix helpers: icon "guan" gives "guan_Small", "guan_Link" and "guan_Large"; a null
        // icon yields just the suffix.
        get { return icon + "_Small"; }
    }
    /// <summary>
    /// 链接使用的icon
    /// </summary>
    public string LinkIcon
    {
        get { return icon + "_Link"; }
    }
    /// <summary>
    /// 大icon
    /// </summary>
    public string LargeIcon
    {
        get { return icon + "_Large"; }
    }
}
