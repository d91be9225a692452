public enum TileDataType
{
    none,
    ChengZhen,
    city_1x1_1,
    city_2x2_1,
    city_2x2_2,
    city_2x2_3,
    city_2x2_4
}
