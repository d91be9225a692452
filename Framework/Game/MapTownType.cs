/// <summary>
/// Three town types, 0 to 2, PlayerTown_OpturningIn the default.
/// </summary>
public enum MapTownType
{
    PlayerTown_OpturningIn,
    PlayerTown_OpturningOut,
    PlayerTown_Junction
}
