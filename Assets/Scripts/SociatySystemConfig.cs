using System;
using YoukiaCore;

//配置表格式
//变量名
//类型
//用户保护标记
//注释

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员己", false)]
public class SociatySystemConfig : Config
{
    
    /// <summary>
    /// 经验
    /// </summary>
    [YoukiaCore.ConfigComment("经验")]
    public readonly int       exp;

    /// <summary>
    /// Total member cap. SociatyPositionNumArray below gives counts per position in seven entries,
    /// from leader down to ordinary member.
    /// </summary>
    [YoukiaCore.ConfigComment("最大成员数")]
    public readonly int       maxMember;

    /// <summary>
    /// Vice-leader cap; the vice leader is also the second entry of SociatyPositionNumArray.
    /// </summary>
    [YoukiaCore.ConfigComment("最大副会长数")]
    public readonly int       maxFuHuiZhang;

    /// <summary>
    /// 可占领的城池数上限
    /// </summary>
    [YoukiaCore.ConfigComment("可占领的城池数上限")]
    public readonly int       MaxCityCount;

    /// <summary>
    /// 每日弃城数量
    /// </summary>
    [YoukiaCore.ConfigComment("每日弃城数量")]
    public readonly int      DayGiveUpCityCount;

    /// <summary>
    /// 弃城持续时间
    /// </summary>
    [YoukiaCore.ConfigComment("弃城持续时间")]
    public readonly int      GiveUpCityTime;
    /// <summary>
    /// 对应职位人数
    /// </summary>
    [YoukiaCore.ConfigComment("对应职位人数（团长， 副团长, 精英A，精英B，精英C，精英D，普通）")]
    public readonly int[]       SociatyPositionNumArray;

    /// <summary>
    /// 单日最大捐献次数
    /// </summary>
    [YoukiaCore.ConfigComment("单日最大捐献次数")]
    public readonly Int64[][] maxDonateTime;
}
