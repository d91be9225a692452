using YoukiaCore;
using UnityEngine;

/// <summary>
/// 跨服周军团排名奖励
/// </summary>
public class CrossBattleRoundUnionRankAwardConfig : Config

{
	/// <summary>
	/// 排名描述
	/// </summary>
	[ConfigComment("排名描述")]
	public readonly string rankDesc;

	/// <summary>
	/// 开始排名
	/// </summary>
	[ConfigComment("开始排名")]
	public readonly int startRank;

	/// <summary>
	/// 结束排名
	/// </summary>
	[ConfigComment("结束排名")]
	public readonly int endRank;

	/// <summary>
	/// 奖励
	/// </summary>
	[ConfigComment("奖励")]
	public readonly long[][] award;
}
