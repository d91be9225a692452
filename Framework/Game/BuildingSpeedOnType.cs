/// <summary>
/// BuildingFunction is 0, the default; BuildingUpgrade is 1.
/// </summary>
public enum BuildingSpeedOnType
{
    BuildingFunction,
    BuildingUpgrade
}
