/// <summary>
/// City 0, Horse 1, FIRST_YES 2; City is the default.
/// </summary>
public enum EFirstHorseClick
{
    City,
    Horse,
    FIRST_YES
}
