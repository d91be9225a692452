using UnityEngine;

public enum MapBuildingAttributeType
{
    Area = 1,//buffEffectParams
    /// <summary>
    /// 箭塔
    /// </summary>
    Atk =2,
    /// <summary>
    /// 容量
    /// </summary>
    Times = 3,
    /// <summary>
    /// 冷却阶段
    /// </summary>
    CD = 4,//冷却时间
    HP = 5,
    ViewSize = 6,//视野范围
    CurCapacity =7,//当前容量
    OncePatrolforces=8,//战力
    ResOut = 9,//掠夺效率
    /// <summary>
    /// The Yusnshao_ values start at 100 and skip 101, and 10 to 99 are unused.
    /// </summary>
    Yusnshao_SeedSpace = 100,//种子间隔时间
    Yusnshao_AttackNum = 102,
    Yusnshao_MaxNum = 103,//袁绍最大次数
    Yusnshao_ArmyNum = 104,
    Yusnshao_WheelTime = 105,//当前动画时间


}
