using YoukiaCore;
using UnityEngine;

/// <summary>
/// 玩家建筑物世界地图配置表
/// </summary>
public class BuildingsInfoForLvConfig : Config
{
    /// <summary>
    /// 宝物-解锁材料
    /// </summary>
    [ConfigComment("宝物-解锁材料")]
    public readonly long[] deblockingMaterial;

    /// <summary>
    /// 宝物-解锁队列数量
    /// </summary>
    [ConfigComment("宝物-解锁队列数量")]
    public readonly int deblockingQueueNum;  
}
