/// <summary>
/// Forage 0, Wood 1, Mineral 2, Iron 3, in declaration order.
/// </summary>
public enum WorshipResType
{
    Forage,
    Wood,
    Mineral,
    Iron
}
