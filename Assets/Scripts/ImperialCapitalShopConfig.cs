using YoukiaCore;
using UnityEngine;


/// <summary>
/// One exchange shop row. Both costs are kept as raw strings exactly as read from config.
/// </summary>
public class ImperialCapitalShopConfig : Config
{
	/// <summary>
	/// 商店可兑换的物品ID列表
	/// </summary>
    [ConfigComment("商店可兑换的物品ID列表")]
	public readonly long[] itemIds;

	/// <summary>
	/// 兑换一次的消耗
	/// </summary>
	[ConfigComment("兑换一次的消耗")]
	public readonly string onceCost;

	/// <summary>
	/// 兑换十次的消耗
	/// </summary>
	[ConfigComment("兑换十次的消耗")]
	public readonly string tenTimesCost;
}
