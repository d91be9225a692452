/// <summary>
/// Pairs a town's map-area config with its current state, both given at construction.
/// </summary>
public class NationalTerritoryTownData
{
    public MapAreaTownConfig ThisMapAreaTownConfig = null;
    public TownState ThisTownState;

    public NationalTerritoryTownData(MapAreaTownConfig _Config, TownState _TownState)
    {
        ThisMapAreaTownConfig = _Config;
        ThisTownState = _TownState;
    }
}
