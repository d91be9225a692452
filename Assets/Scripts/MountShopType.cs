using UnityEngine;



/// <summary>
/// Without an Item member, Coin is 2 and Gold is 3, one lower than in LotteryCost.
/// </summary>
public enum MountShopCost
{
	None = 0,
	FreeTime,
	Coin,
	Gold,
}
/// <summary>
/// This has the same values as LotteryIndex but is a separate type.
/// </summary>
internal enum MountShopIndex
{
	Free = 1,
    ResOnce =2,
    ResTenTimes = 3,
    ItemOnce = 4,
}
public enum MountShopType
{
	/// <summary>
	/// 战马积分抽奖-铜币
	/// </summary>
	Mount_CoinLottery = 1,
	/// <summary>
	/// 战马积分抽奖-元宝
	/// </summary>
	Mount_GoldLottery = 2,
   
    /// <summary>
    ///  限时宝箱
    /// </summary>
    TimeLimitLottery = 5,
    /// <summary>
    /// 新手招募令
    /// </summary>
    GuideLottery = 10000,
}
