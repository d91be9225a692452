using UnityEngine;

/// <summary>
/// Values 1 to 7 are contiguous, but GuideLottery jumps to 10000, so a loop over 1..7 misses it.
/// </summary>
public enum LotteryType
{
	/// <summary>
	/// 铜钱 - 武将
	/// </summary>
	Hero_CoinLottery = 1,
	/// <summary>
	/// 元宝 - 武将
	/// </summary>
	Hero_GoldLottery = 2,
	/// <summary>
	/// 铜钱 - 珍宝
	/// </summary>
	Treasure_CoinLottery = 3,
	/// <summary>
	/// 元宝 - 珍宝
	/// </summary>
	Treasure_GoldLottery = 4,
    /// <summary>
    ///  限时宝箱
    /// </summary>
    TimeLimitLottery = 5,
	/// <summary>
	/// 元宝高级 - 武将
	/// </summary>
	Hero_GoldLottery_High = 6,


	/// <summary>
	/// 神秘商人
	/// </summary>
	Mysterious = 7,

    /// <summary>
    /// 新手招募令
    /// </summary>
    GuideLottery = 10000,
}
