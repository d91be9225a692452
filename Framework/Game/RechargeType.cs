/// <summary>
/// LimitLiBao 0, LimitLiBaoYuanZhu 1, MonthCard 2; LimitLiBao is the default.
/// </summary>
public enum RechargeType
{
    LimitLiBao,
    LimitLiBaoYuanZhu,
    MonthCard
}
