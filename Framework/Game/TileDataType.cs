public enum TileDataType
{
    none,
    // the map's sprite ids of the roles' cities (TileMapData.IsPlayerCity, IsCrossServerPlayerCity); ChengZhen is the first city's
    ChengZhen = 240,
    city_1x1_1 = 239,
    city_2x2_1 = 240,
    city_2x2_2,
    city_2x2_3,
    city_2x2_4
}
