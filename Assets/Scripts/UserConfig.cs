/*
 * Player record with experience; caps and recovery intervals for the PvE and PvP point pools; the
 * prosperity recovery interval; the territory limit; imperial list task and abandon counts; daily
 * city donation counts for each resource; and a level limit. Get returns Exp for the key "Exp" and
 * null for every other key. Unlike RoleExpConfig, it does not fall back to the base Get.
 */
using System;
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH)]
public class UserConfig : Config, IStringDataSource
{
    [ConfigComment("经验值")]
    public readonly int Exp;

    [ConfigComment("精力点上限")]
    public readonly int  MaxPvePoint;

    [ConfigComment("体力点上限")]
    public readonly int  MaxPvpPoint;

    [ConfigComment("精力点恢复时间间隔")]
    public readonly int  PveRecoveryInterval;

    [ConfigComment("体力点恢复时间间隔")]
    public readonly int  PvpRecoveryInterval;

    [ConfigComment("繁荣度恢复时间间隔")]
    public readonly int  FlourishRecoveryInterval;


    [ConfigComment("领地数量限制")]
    public readonly int ResCountLimit;

    [ConfigComment("皇榜任务次数")]
    public readonly int MapTownTaskCount;

    [ConfigComment("皇榜任务放弃次数")]
    public readonly int MapTownTaskAbandonCount;

    [ConfigComment("每日城池元宝捐献次数")]
    public readonly int MapTownRmbDonateCount;

    [ConfigComment("每日城池粮食捐献次数")]
    public readonly int MapTownForageDonateCount;

    [ConfigComment("每日城池木材捐献次数")]
    public readonly int MapTownWoodDonateCount;

    [ConfigComment("每日城池石料捐献次数")]
    public readonly int MapTownMineralDonateCount;

    [ConfigComment("每日城池铁矿捐献次数")]
    public readonly int MapTownIronDonateCount;

    public readonly int LevelLimit;

    public string Get(string str)
    {
        if (str.Equals("Exp")) return Exp.ToString();

        return null;
    }
}
