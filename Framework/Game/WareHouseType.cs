/// <summary>
/// Null is 0, so an unset WareHouseType reads as Null.
/// </summary>
public enum WareHouseType
{
    Null,
    Forage,
    Mineral,
    IronGain,
    WoodGain
}
