/// <summary>
/// Localization is 0, the default; BattleReport is 1.
/// </summary>
public enum ShareType
{
    Localization,
    BattleReport
}
