/// <summary>
/// Normal is 0 and the default; UseGold is 1.
/// </summary>
public enum BuildingDevelopmentType
{
    Normal,
    UseGold
}
