/// <summary>
/// Recharge is 0, the default; Vip is 1.
/// </summary>
public enum VipViewTag
{
    Recharge,
    Vip
}
