// 0 (default) is "not read from the config yet" for MiniMapTownData.
public enum TownType
{
    /// <summary>
    /// Starts at 1, leaving 0 free. PrimaryTown is 8.
    /// </summary>
    SmallTown = 1,
    MiddleTown,
    BigTown,
    City,
    KingCity,
    ImperialCapital,
    Country,
    PrimaryTown
}
