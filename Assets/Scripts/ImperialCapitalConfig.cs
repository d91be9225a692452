using YoukiaCore;
using UnityEngine;


/// <summary>
/// Holds the fight and upgrade durations as raw config integers.
/// </summary>
public class ImperialCapitalConfig : Config
{
	/// <summary>
    /// 守城时间
	/// </summary>
    [ConfigComment("守城时间")]
	public readonly int fightTime;

	/// <summary>
	/// 升级时间
	/// </summary>
    [ConfigComment("升级时间")]
	public readonly int upgradeTime;
}
