/// <summary>
/// Bag view kinds, numbered from 0 (None) in this order.
/// </summary>
public enum BagViewType
{
    None,
    info,
    treasure,
    goods,
    mount,
    equipment,
    material
}
