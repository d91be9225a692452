using YoukiaCore;
using System;
using UnityEngine;

/// <summary>
/// 成长基金
/// </summary>
public class GrowUpFundsConfig : Config

{
    /// <summary>
    /// 物品
    /// </summary>
	public readonly long propSid;

    /// <summary>
    /// 数量
    /// </summary>
	public readonly int count;

    /// <summary>
    /// 描述
    /// </summary>
    public readonly string DescExtra;

    /// <summary>
    /// 0 is the level-based growth fund; 1 is based on the server-wide purchase count.
    /// </summary>
    public readonly int Type;

    /// <summary>
    /// A player level when Type is 0; a purchase count when Type is 1.
    /// </summary>
    public readonly int Condition;

}
