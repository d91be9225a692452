/// <summary>
/// CropLand 0 through House 4; the order differs from BuildingType's.
/// </summary>
public enum ResBuildingType
{
    CropLand,
    Sawmill,
    StonePit,
    IronMine,
    House
}
