using UnityEngine;

/// <summary>
/// 建筑效果类型
/// </summary>
public enum MapBuildingEffectType
{
	/// <summary>
	/// 无功能
	/// </summary>
	None = 0,
	/// <summary>
	/// 箭塔
	/// </summary>
	Tower = 1,
	/// <summary>
	/// 瞭望台
	/// </summary>
	WatchTower = 2,
	/// <summary>
	/// 联盟军械厂
	/// </summary>
	SocArmament = 3,
	/// <summary>
	/// 联盟校场
	/// </summary>
	SocMustere = 4,
	/// <summary>
	/// 联盟养伤营
	/// </summary>
	SocInvalides = 5,
	/// <summary>
	/// 联盟巡营
	/// </summary>
	PatrolTheCamp = 7,
    /// <summary>
    /// 侦查站
    /// </summary>
    SpyStation = 8,
    /// <summary>
    /// 哨所
    /// </summary>
    Outposts =10,
    /// <summary>
    /// 资源建筑A
    /// </summary>
    RoleRes_A = 90011,
    /// <summary>
    /// 资源建筑B
    /// </summary>
    RoleRes_B = 90012,
    /// <summary>
    /// 资源建筑C
    /// </summary>
    RoleRes_C = 90013,
}
