/// <summary>
/// Round is 0, the default; Season is 1.
/// </summary>
public enum ShowTag
{
    Round,
    Season
}
