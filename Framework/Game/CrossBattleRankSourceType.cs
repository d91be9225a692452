/// <summary>
/// Person is 0, the default; Union is 1.
/// </summary>
public enum CrossBattleRankSourceType
{
    Person,
    Union
}
