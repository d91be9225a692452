using YoukiaCore;
using UnityEngine;

/// <summary>
/// 部队驻防点配置
/// </summary>
 public   class MapRoleStationConfig:Config
{
    /// <summary>
    /// 可带预备兵力与当前部队最大兵力倍数
    /// </summary>
    [ConfigComment("可带预备兵力与当前部队最大兵力倍数")]
    public readonly float IdleSoldierValue;

    /// <summary>
    /// Unlike the two float multipliers, this field holds a string naming the build animation
    /// effect.
    /// </summary>
    [ConfigComment("建造驻防点动画特效")]
    public readonly string BuildingEffect;

    /// <summary>
    /// 可带预备兵器与当前部队最大兵力倍数
    /// </summary>
    [ConfigComment("可带预备兵器与当前部队最大兵力倍数")]
    public readonly float IdleWeaponValue;
}
