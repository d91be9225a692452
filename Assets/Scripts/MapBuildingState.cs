using UnityEngine;

/// <summary>
/// Atk is -1, so implicit numbering makes Idle 0, the default, up to Repairing 5.
/// </summary>
public enum MapBuildingState
{

    /// <summary>
    /// 进攻战斗状态,玩家无需改变建筑状态
    /// </summary>
    Atk =-1,
    /// <summary>
    /// 空闲
    /// </summary>
    Idle,
    /// <summary>
    /// 升级状态
    /// </summary>
    Upgrade,
    /// <summary>
    /// 拆除状态
    /// </summary>
    Destory,
    /// <summary>
    /// 建造队列状态
    /// </summary>
    Building,
    /// <summary>
    /// 冷却状态
    /// </summary>
    CD,
    /// <summary>
    /// 修复中
    /// </summary>
    Repairing,
}
