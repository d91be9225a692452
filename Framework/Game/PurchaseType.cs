/// <summary>
/// Single member Flourish, equal to 0 and so the default.
/// </summary>
public enum PurchaseType
{
    Flourish
}
