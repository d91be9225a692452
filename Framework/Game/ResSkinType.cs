/// <summary>
/// MapCity 0, HAIR 1, Chat 2; MapCity is the default.
/// </summary>
public enum ResSkinType
{
    MapCity,
    HAIR,
    Chat
}
