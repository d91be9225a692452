using YoukiaCore;
using UnityEngine;


public class MyseriousShopConfig: Config
{
	/// <summary>
    /// 商店可兑换的物品ID列表
	/// </summary>
    [ConfigComment("商店可兑换的物品ID列表")]
	public readonly int itemIds;

	/// <summary>
	/// 抽取一次的消耗
	/// </summary>
    [ConfigComment("抽取一次的消耗")]
	public readonly string onceCost;

	/// <summary>
	/// 抽取十次的消耗
	/// </summary>
	[ConfigComment("抽取十次的消耗")]
	public readonly string tenTimesCost;
}
