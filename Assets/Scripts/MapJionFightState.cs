/// <summary>
/// 将领在攻城战中状态
/// </summary>
public enum MapJionFightState
{
	/// <summary>
	/// 攻方将领
	/// </summary>
	Atk,
	/// <summary>
	/// 守方将领
	/// </summary>
	Def,
	/// <summary>
	/// 协防将领
	/// </summary>
	HelpDef,
	/// <summary>
	/// 其他
	/// </summary>
	Other,
}
