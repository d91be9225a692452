using YoukiaCore;
using UnityEngine;

	/// <summary>
	/// 玩家城市配置
	/// </summary>
 public   class MapPlayerCityConfig:Config
{
	public readonly string spriteName;
    /// <summary>
    /// 跨服保护罩贴图
    /// </summary>
    public readonly string CrossServerSpriteName;
    /// <summary>
    /// 跨服资源矿次可见范围
    /// </summary>
    public readonly int CrossServerViewSize;
    /// <summary>
    /// 每级跨服资源矿容量
    /// </summary>
    public readonly long[][] CrossServerCapacity;
    /// <summary>
    /// 每级跨服资源矿产出
    /// </summary>
    public readonly long[][] CrossServerOutput;

    /// <summary>
    /// 斥候队列上限
    /// </summary>
    public readonly int SpyMaxQueueNum;

    /// <summary>
    /// 单次招募最大数量
    /// </summary>
    public readonly int SpyRecruitOnceLimit;

    /// <summary>
    /// 最大携带数
    /// </summary>
    public readonly int SpyMaxNum;

    /// <summary>
    /// 招募消耗
    /// </summary>
    public readonly long[][] RecruitOnceCost;

    /// <summary>
    /// 每次侦查花费的时间
    /// </summary>
    public readonly int SpyOnceTime;

    /// <summary>
    /// 玩家可建建筑数量
    /// </summary>
    public readonly int RoleBuildingMaxNum;

    /// <summary>
    /// 获取跨服资源点的产出上限数值（只返回第0个值，即一级时的数值）
    /// </summary>
    public long GetCrossServerCapacity(ResType type)
    {
        // Rows are [resType, value]. This returns the value of the first row whose type matches,
        // or 0 when none does. For example, row {2, 500} gives 500 for type 2.
        for (int i = 0; i < CrossServerCapacity.Length; i++)
        {
            if (CrossServerCapacity[i][0] == (int)type)
            {
                return CrossServerCapacity[i][1];
            }
        }
        return 0;
    }

    /// <summary>
    /// 获取跨服资源点的产出数值（只返回第0个值，即一级时的数值）
    /// </summary>
    public long GetCrossServerOutput(ResType type)
    {
        // Same row layout and lookup as GetCrossServerCapacity.
        for (int i = 0; i < CrossServerOutput.Length; i++)
        {
            if (CrossServerOutput[i][0] == (int)type)
            {
                return CrossServerOutput[i][1];
            }
        }
        return 0;
    }
}
