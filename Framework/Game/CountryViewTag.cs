/// <summary>
/// Four tags, Basic 0 through Spy 3, in declaration order.
/// </summary>
public enum CountryViewTag
{
    Basic,
    Manor,
    Official,
    Spy
}
