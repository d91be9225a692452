/// <summary>
/// AbandonChange 0, BelongChange 1, LVChange 2, in declaration order.
/// </summary>
public enum TownEventType
{
    AbandonChange,
    BelongChange,
    LVChange
}
