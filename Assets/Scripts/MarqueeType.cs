/// <summary>
/// 消息类型
/// </summary>
public enum MarqueeType
{
    /// <summary>
    /// -无
    /// </summary>
    None =0,
    /// <summary>
    /// 系统
    /// </summary>
    System = 1,
    /// <summary>
    /// 玩家
    /// </summary>
    Player = 2,
}
