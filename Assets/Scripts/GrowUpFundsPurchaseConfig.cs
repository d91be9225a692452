using YoukiaCore;
using UnityEngine;


/// <summary>
/// Read-only config row for the growth fund, holding purchase price and required VIP level.
/// </summary>
public class GrowUpFundsPurchaseConfig : Config
{
    /// <summary>
    /// 成长基金-购买价格
    /// </summary>
	public readonly int price;

    /// <summary>
    /// 成长基金-购买条件 vip等级
    /// </summary>
	public readonly int vipLv;
}
