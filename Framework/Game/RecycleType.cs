/// <summary>
/// Treasure is 0, the default; Equip is 1.
/// </summary>
public enum RecycleType
{
    Treasure,
    Equip
}
