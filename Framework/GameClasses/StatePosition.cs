/// <summary>
/// 阵型位置的状态（PositionData.State）
/// </summary>
public static class StatePosition
{
    /// <summary>
    /// Null is the int 0, not a null reference.
    /// </summary>
    public const int Lock = -1;
    public const int Null = 0;
    public const int Work = 1;
}
