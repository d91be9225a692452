/// <summary>
/// DirectlyFinish is 0, so it is the default; NormalUpgrade is 1.
/// </summary>
public enum BuildingUpgradeType
{
    DirectlyFinish,
    NormalUpgrade
}
