/// <summary>
/// 铸币枚举
/// </summary>
public enum MintageType
{
    /// <summary>
    /// 伐木
    /// </summary>
    Wood = 1,
    /// <summary>
    /// 种粮
    /// </summary>
    Forage = 2,
    /// <summary>
    /// 开矿
    /// </summary>
    Mineral = 3,
    /// <summary>
    /// 炼铁
    /// </summary>
    Iron = 4,
}
