/// <summary>
/// Text 0, Item 1, Attr 2; Text is the default.
/// </summary>
public enum FloatTipType
{
    Text,
    Item,
    Attr
}
