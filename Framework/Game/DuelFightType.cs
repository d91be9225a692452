/// <summary>
/// Left is 0, the default; Right is 1.
/// </summary>
public enum DuelFightType
{
    Left,
    Right
}
