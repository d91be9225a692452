/// <summary>
/// Six qualities, white 0 through purple 5, in declaration order.
/// </summary>
public enum eEquipmentQuality
{
    white,
    green,
    blue,
    orange,
    gold,
    purple
}
