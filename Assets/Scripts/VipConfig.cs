/*
 * VIP level record. It holds the experience, NeedIngot and NeedRMB thresholds for the level and
 * its description texts. It also holds the privileges the level grants: building queues, free
 * speed-up time, stamina and token caps, purchase and reset counts, refresh counts for three soul
 * shops, a gift bag, an attribute bonus, extra task and donation counts, search range, free world
 * chat count and a combat-power flag. Get lets string lookups read the level and its experience;
 * the level text comes from the inherited id rather than from a stored column.
 */
using System;
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH)]
public class VipConfig : Config, IStringDataSource
{
    [ConfigComment("VIP相应等级需要的VIP经验")]
    public readonly int VipExp;

    [ConfigComment("升级所需钻石")]
    public readonly int NeedIngot;

    [ConfigComment("升级所需RMB")]
    public readonly int NeedRMB;

    [ConfigComment("vip描述")]
    public readonly string Description;

    [ConfigComment("vip升级描述")]
    public readonly string[][] LVUPDescription;

    [ConfigComment("建筑升级队列")]
    public readonly int BuildingQueue;

    [ConfigComment("可免费加速时间")]
    public readonly int FreeSpeedTime;

    [ConfigComment("体力上限")]
    public readonly int StaminaLimit;

    [ConfigComment("令牌上限")]
    public readonly int TokenLimit;

    [ConfigComment("体力丹购买限制")]
    public readonly Int64[][] AffectShopGoodsBuyLimit;

    [ConfigComment("日常任务重置次数")]
    public readonly int DailtyTaskResetCount;

    [ConfigComment("免费祭祀次数")]
    public readonly int WorshipIngotCount;

    [ConfigComment("可收藏坐标数量")]
    public readonly int CoordCollectCount;

    [ConfigComment("副本购买次数")]
    public readonly int DuplicateBuyCount;

    [ConfigComment("单次行军可使用加速道具次数")]
    public readonly int ArmySpeedTime;

    [ConfigComment("祭祀次数")]
    public readonly int WorshipCount;

    [ConfigComment("将魂商店刷新次数")]
    public readonly int CardSoulShopRefreshCount;
    /// <summary>
    /// Horse and Flare counterparts of the card soul shop refresh count, without labels of their
    /// own.
    /// </summary>
    public readonly int HorseSoulShopRefreshCount;
    public readonly int FlareSoulShopRefreshCount;

    [ConfigComment("将魂商店刷新次数")]
    public readonly int CardSoulShopFreeRefreshCount;
    public readonly int HorseSoulShopFreeRefreshCount;
    public readonly int FlareSoulShopFreeRefreshCount;

    [ConfigComment("副本重置次数")]
    public readonly int levelReset;

    [ConfigComment("礼包")]
    public readonly Int64 GiftBag;

    [ConfigComment("属性加成")]
    public readonly Int64 AttrAddition;

    /// <summary>
    /// By their labels, these Addition fields are extra amounts on top of the matching MapTown
    /// counts kept in UserConfig.
    /// </summary>
    [ConfigComment("皇榜任务额外增加次数")]
    public readonly int MapTownTaskCountAddition;

    [ConfigComment("皇榜任务放弃额外增加次数")]
    public readonly int MapTownTaskAbandonCountAddition;

    [ConfigComment("每日城池元宝捐献额外增加次数")]
    public readonly int MapTownRmbDonateCountAddition;

    [ConfigComment("每日城池粮食捐献额外增加次数")]
    public readonly int MapTownForageDonateCountAddition;

    [ConfigComment("每日城池木材捐献额外增加次数")]
    public readonly int MapTownWoodDonateCountAddition;

    [ConfigComment("每日城池石材捐献额外增加次数")]
    public readonly int MapTownMineralDonateCountAddition;

    [ConfigComment("每日城池铁矿捐献额外增加次数")]
    public readonly int MapTownIronDonateCountAddition;

    [ConfigComment("是否影响战斗力")]
    public readonly bool ifChangeFightValue;


    [ConfigComment("附近搜索范围")]
    public readonly int NeedLargerMapInfoSize;

    [ConfigComment("每日世界聊天免费次数")]
    public readonly int worldChatTime;


    public string Get(string key)
    {
        // A null key matches no case label, so it falls through and returns null.
        switch (key)
        {
            case "lv":
                // The level is not a column: the inherited id is stored in a long and formatted,
                // so row id 3 yields "3".
                long level = base.id;
                return level.ToString();
            case "Exp":
                return VipExp.ToString();
        }
        // Any other key, including "VipExp", returns null instead of being passed to a base
        // lookup.
        return null;
    }
}
