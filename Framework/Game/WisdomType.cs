// Wisdom tabs 1, 2.
public enum WisdomType
{
    /// <summary>
    /// Starts at 1, so Military is 1 and Affair is 2.
    /// </summary>
    Military = 1,
    Affair
}
