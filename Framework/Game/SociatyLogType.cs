// Log tabs 1..5 (SociatyLogType_1..5).
public enum SociatyLogType
{
    /// <summary>
    /// Starts at 1. City is 2, Task 3, Donate 4 and Other 5.
    /// </summary>
    Annoucement = 1,
    City,
    Task,
    Donate,
    Other
}
