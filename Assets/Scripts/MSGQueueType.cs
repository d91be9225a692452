public enum MSGQueueType
{
	/// <summary>
	/// Members are not declared in numeric order (33301 comes before 32201). Only the explicit
	/// values count, and each must stay unique.
	/// </summary>
	BuildingUpgrade = 1,
	Mintage = 33301,
	Technology = 32201,
	Armoury = 32301,	//军械
	Formation = 32302,//队伍
	Barrack = 32401,
	Invalides = 32501,
	StrategyAcademy=32801,
    DefensiveWall = 33001,
	Shop = 33002,
	Buff = 33003,
	/// <summary>
	/// 免战buff
	/// </summary>
	Protect = 33004,
	/// <summary>
	/// 极限酒/神阁 /清源
	/// </summary>
	Lottery = 33005,
	/// <summary>
	/// 地图其他城军队状态
	/// </summary>
	OtherArmyState = 33006,
	/// <summary>
	/// 其他服地图中的军队
	/// </summary>
	OtherServerOtherArmyState = 33007,
	/// <summary>
	/// 地图联盟城池状态
	/// </summary>
	MapCityState = 33008,
	/// <summary>
	/// 地图联盟城池军队刷新
	/// </summary>
	MapCityRefreshArmy = 33009,
	/// <summary>
	/// 限时活动
	/// </summary>
	Activity = 33010,

    /// <summary>
    /// 内政队列
    /// </summary>
    InternalAffair = 30001,
	/// <summary>
	/// 在线礼包
	/// </summary>
	OnlineGift = 30002,
	/// <summary>
	/// 城池寻访事件 随机刷新
	/// </summary>
	CityXunFangEventRefresh =30003,
	/// <summary>
	/// 临时建筑队列开放时间
	/// </summary>
	BuildingTempQueue = 30004,

	/// <summary>
	/// 日常任务，每日刷新时间
	/// </summary>
	DailyTaskRefresh = 30005,
	/// <summary>
	/// 地图资源自动采集
	/// </summary>
	GetMapRes = 30006,
	TreasureMaterial = 33201,//珍宝材料
	MakeTreasure = 33401,//珍宝打造图
	/// <summary>
	/// 武器工厂
	/// </summary>
	WeaponFactory = 33501,
	/// <summary>
	/// 坐骑锻造
	/// </summary>
	MountForge=33601,
	/// <summary>
	/// 地图城池建筑开放
	/// </summary>
	MapBuidingState =33602,
    /// <summary>
    /// 投降倒计时
    /// </summary>
    GivingUpCity = 33603,
    /// <summary>
    /// 地图侦查
    /// </summary>
    MapSpyQueue = 33604,
    /// <summary>
	/// 地图侦查站排队
	/// </summary>
    MapSpyStationQueue = 33605,
    /// <summary>
    /// 侦查兵招募
    /// </summary>
    MapSpyRecruitQueue = 33606,
    /// <summary>
    /// -1 lies below every other id in this enum, so it cannot collide with a specific queue type.
    /// </summary>
    All = -1,
}
