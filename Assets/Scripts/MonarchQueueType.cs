using UnityEngine;

/// <summary>
/// Values run 1 to 5, so 0 names no member.
/// </summary>
public enum MonarchQueueType
{
	/// <summary>
	/// 国策
	/// </summary>
	NationPolicy = 1,
	/// <summary>
	/// 诏书
	/// </summary>
	ImperialEdict = 2,
	/// <summary>
	/// 官位
	/// </summary>
	Office = 3,
	/// <summary>
	/// 君主宣言
	/// </summary>
	Monarch = 4,
    /// <summary>
    /// 招募门客
    /// </summary>
    King = 5

}
