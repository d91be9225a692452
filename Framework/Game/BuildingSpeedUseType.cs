/// <summary>
/// ItemSpeed is 0, the default; RMBSpeed is 1.
/// </summary>
public enum BuildingSpeedUseType
{
    ItemSpeed,
    RMBSpeed
}
