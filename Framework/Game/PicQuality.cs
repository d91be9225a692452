/// <summary>
/// Normal 0, Better 1, Quality_High 2; Normal is the default.
/// </summary>
public enum PicQuality
{
    Normal,
    Better,
    Quality_High
}
