using YoukiaCore;
using UnityEngine;

	/// <summary>
	/// 壮军令活动配置
	/// </summary>
 public   class RewardTroopsActivityConfig:Config
{
    /// <summary>
    /// 每轮计数上限
    /// </summary>
    public readonly int xcount;
    /// <summary>
    /// 刷新最大次数
    /// </summary>
    public readonly int count;
    /// <summary>
    /// 刷新花费钻石
    /// </summary>
    public readonly int cost;

}
