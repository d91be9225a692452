/// <summary>
/// Hero is 0, the default; Treasure is 1.
/// </summary>
public enum WineShop_Tag
{
    Hero,
    Treasure
}
