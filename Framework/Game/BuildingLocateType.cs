/// <summary>
/// Four locate types, UpgradeView 0 through MainRoadMiddle 3.
/// </summary>
public enum BuildingLocateType
{
    UpgradeView,
    Rewind,
    CentreView,
    MainRoadMiddle
}
