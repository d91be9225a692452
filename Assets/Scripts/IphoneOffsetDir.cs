/// <summary>
/// Iphone平移方向
/// </summary>
public enum IphoneOffsetDir
{
    /// <summary>
    /// None is 0, the value of an unset field of this type.
    /// </summary>
    None,
    LeftMove,
    RightMove,
    LeftWidth,
    RightWidth,
    CircleLeft,
}
