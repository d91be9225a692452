/// <summary>
/// Five building types, House 0 through StonePit 4, in declaration order.
/// </summary>
public enum BuildingType
{
    House,
    Cropland,
    Sawmill,
    IronMine,
    StonePit
}
