/// <summary>
/// Image 0, Horse 1, HIDE_NO 2; Image is the default.
/// </summary>
public enum ETroopsHide
{
    Image,
    Horse,
    HIDE_NO
}
