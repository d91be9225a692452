/// <summary>
/// NONE is 0, so an unset POP_TYPE reads as NONE.
/// </summary>
public enum POP_TYPE
{
    NONE,
    BazaarRefresh,
    ExchangeActivity
}
