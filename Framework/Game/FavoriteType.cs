// The favourite window's buttons 1..3.
public enum FavoriteType
{
    Resourse = 1,
    Friend,
    Hostility,
    Other
}
