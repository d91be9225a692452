public enum SociatyLogType
{
    Annoucement,
    City,
    Task,
    Donate,
    Other
}
