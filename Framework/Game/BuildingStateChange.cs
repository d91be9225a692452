// Global event keys.
public enum BuildingStateChange
{
    /// <summary>
    /// Order fixes the key values: NormalUpgradeTimeOver 0 and LVChange 1.
    /// </summary>
    NormalUpgradeTimeOver,
    LVChange
}
