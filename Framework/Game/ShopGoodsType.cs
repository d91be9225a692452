/// <summary>
/// Buff 0, All 1, Res 2; Buff, not All, is the default.
/// </summary>
public enum ShopGoodsType
{
    Buff,
    All,
    Res
}
