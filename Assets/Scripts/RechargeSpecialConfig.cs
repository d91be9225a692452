using YoukiaCore;
using UnityEngine;

/// <summary>
/// 不同渠道对充值物品的特殊处理
/// </summary>
public class RechargeSpecialConfig : Config

{
	/// <summary>
	/// 赠送物品id
	/// </summary>
	public readonly string[] ItemId;
}
