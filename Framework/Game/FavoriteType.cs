public enum FavoriteType
{
    Other,
    Resourse,
    Friend,
    Hostility
}
