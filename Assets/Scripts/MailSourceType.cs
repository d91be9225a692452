using UnityEngine;

/// <summary>
/// 邮件子类型
/// </summary>
public enum MailSourceType
{
    /// <summary>
    /// GM is -1 and sits below Unknown 0, so the default value is Unknown, not GM. No member uses
    /// 15, so a cast from 15 is undefined. Charge 4 and Recharge 18 share a summary but are
    /// distinct values.
    /// </summary>
    GM = -1,
    /// <summary>
    /// 未知
    /// </summary>
    Unknown = 0,
    /// <summary>
    /// 任务
    /// </summary>
    Task = 1,
    /// <summary>
    /// 活动
    /// </summary>
    Activity = 2,
    /// <summary>
    /// 武将
    /// </summary>
    Hero = 3,
    /// <summary>
    /// 充值
    /// </summary>
    Charge = 4,
    /// <summary>
    /// 装备
    /// </summary>
    Equipment = 5,
    /// <summary>
    /// 开宝箱
    /// </summary>
    OpenTreasure = 6,
    /// <summary>
    /// 商店
    /// </summary>
    Shop = 7,
    /// <summary>
    /// 装备分解/武将分解
    /// </summary>
    Resolve = 8,
    /// <summary>
    /// 官位
    /// </summary>
    OfficialPosition = 9,
    /// <summary>
    /// 战斗
    /// </summary>
    Fight = 10,
    /// <summary>
    /// 采集
    /// </summary>
    Collection = 11,
    /// <summary>
    /// 侦查
    /// </summary>
    Investigation = 12,
    /// <summary>
    /// 空白战报
    /// </summary>
    NullBattleReport = 13,
    /// <summary>
    /// 联盟
    /// </summary>
    Sociaty = 14,
    /// <summary>
    /// 寻访
    /// </summary>
    LookFor = 16,
    /// <summary>
    /// 攻打城墙
    /// </summary>
    AttackWall = 17,
    /// <summary>
    /// 充值
    /// </summary>
    Recharge = 18,
    /// <summary>
    /// 首占城池
    /// </summary>
    FirstTimeOccupyCity = 19,
    /// <summary>
    /// 诸侯
    /// </summary>
    Loard = 20,
    ///<summary>
    ///应用宝
    ///</summary>
    YingYongBao = 21,
    /// <summary>
    /// 攻打城池
    /// </summary>
    AttackCity = 22,
}
