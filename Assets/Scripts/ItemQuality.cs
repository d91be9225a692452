/// <summary>
/// 物品品质
/// </summary>
public enum ItemQuality
{
	/// <summary>
	/// 白
	/// </summary>
	gray,
	/// <summary>
	/// 绿
	/// </summary>
	green,
	/// <summary>
	/// 蓝
	/// </summary>
	blue,
	/// <summary>
	/// 紫
	/// </summary>
	purple,
	/// <summary>
	/// 橙
	/// </summary>
	yellow,
    /// <summary>
    /// 红/金
    /// </summary>
    red,
}
