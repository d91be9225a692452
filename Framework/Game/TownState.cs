/// <summary>
/// Owned 0, Attacking 1, Defencing 2; Owned is the default.
/// </summary>
public enum TownState
{
    Owned,
    Attacking,
    Defencing
}
