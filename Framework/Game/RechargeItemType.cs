/// <summary>
/// RechargeConfig.type: 1 a month card, 2 a plain recharge (the ingots' goods that the VIP view's recharge page lists)
/// </summary>
public enum RechargeItemType
{
    /// <summary>
    /// Starts at 1 to match the config numbers. 0 has no member.
    /// </summary>
    Card = 1,
    Normal = 2
}
