/// <summary>
/// Buff kinds: None 0, MonarchBenefit 1, FightBenefit 2.
/// </summary>
public enum BuffType
{
    None,
    MonarchBenefit,
    FightBenefit
}
