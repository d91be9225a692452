/*
 * Row for one town level: exp needed, wall hp by town kind, explore counts, donation arrays, NPC
 * and defender limits, first occupy awards, build area size and unlock limits. GetAwardList turns
 * one donation award id into awards through AwardConfig, and Get exposes Exp by name through
 * IStringDataSource.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;

public class MapTownLvConfig : Config, IStringDataSource {
    [ConfigCommentAttribute("升级经验")]
    public readonly int Exp;

    [ConfigCommentAttribute("县城血量")]
    public readonly int Town3WallHP;

    [ConfigCommentAttribute("郡城血量")]
    public readonly int Town4WallHP;

    [ConfigCommentAttribute("跨服城池血量")]
    public readonly int CrossServerTownWallHP;

    [ConfigCommentAttribute("跨服粮仓血量")]
    public readonly int CrossServerGranaryWallHP;

    [ConfigCommentAttribute("县城寻访次数")]
    public readonly int Town3ExploreNum;

    [ConfigCommentAttribute("郡城寻访次数")]
    public readonly int Town4ExploreNum;

    [ConfigCommentAttribute("捐献Sids")]
    public readonly int[] DonateSids;

    [ConfigCommentAttribute("捐献类型")]
    public readonly long[] DonateResType;

    [ConfigCommentAttribute("捐献数量")]
    public readonly int[] DonateResNum;

    [ConfigCommentAttribute("捐献数量奖励")]
    public readonly long[] DonateAwardIds;

    [ConfigCommentAttribute("郡城单队NPC兵力")]
    public readonly int mainTownNpcFightValue;

    [ConfigCommentAttribute("县城单队NPC兵力")]
    public readonly int subTownNpcFightValue;

    [ConfigCommentAttribute("郡城驻守部队数量上限")]
    public readonly int mainTownDefencerNum;

    [ConfigCommentAttribute("县城驻守部队数量上限")]
    public readonly int subTownDefencerNum;

    [ConfigCommentAttribute("首次占领奖励-攻城")]
    public readonly string[][] firstOccupyAwardForWall;

    [ConfigCommentAttribute("首次占领奖励-杀敌")]
    public readonly string[][] firstOccupyAwardForArmy;

    [ConfigCommentAttribute("可建筑区域大小")]
    public readonly int canBuildAreaSize;

    [ConfigCommentAttribute("解锁公共城池限制等级")]
    public readonly int unlockCommonTownLimitLv;

    [ConfigCommentAttribute("单日最大捐献次数")]
    public readonly int maxDonateTime;

    /// <summary>
    /// Looks up the AwardConfig whose id is DonateAwardIds[index] and parses its normal awards;
    /// index must lie inside the array, e.g. with three ids only 0 to 2 are valid.
    /// </summary>
    public List<AwardData> GetAwardList(int index) {
        return ConfigManager.Instance.GetConfigFromDic<AwardConfig>(DonateAwardIds[index],
         (VaryingExtension)null).ParseItemToAwardData();
    }
    /// <summary>
    /// Only the key "Exp" is known and the match is case-sensitive, e.g. with Exp 1200, Get("Exp")
    /// returns "1200" while Get("exp") or any other key returns null.
    /// </summary>
    public string Get(string str) {
        if ("Exp".Equals(str)) {
            return Exp.ToString();
        }
        return null;
    }
} // MapTownLvConfig
