using YoukiaCore;
using UnityEngine;

/// <summary>
/// 跨服周个人分数奖励
/// </summary>
public class CrossBattleRoundPersonalScoreAwrdConfig : Config

{
    /// <summary>
    /// 排名描述
    /// </summary>
    [ConfigComment("排名描述")]
	public readonly string rankDesc;

    /// <summary>
    /// 奖励
    /// </summary>
    [ConfigComment("奖励")]
	public readonly long[][] award;
}
