/// <summary>
/// The values are implicit, 0 to 3 in declaration order, so reordering changes them.
/// </summary>
public enum MainGame
{
	/// <summary>
	/// 跳转到建筑
	/// </summary>
	GotoBuilding,
	/// <summary>
	/// 收获资源
	/// </summary>
	Harvest,
	/// <summary>
	/// 一键飞资源
	/// </summary>
	OneKeyShowHarvestFly,
	/// <summary>
	/// 打开轮盘功能
	/// </summary>
	OpenCircleFunctionn,
}
