using UnityEngine;

/// <summary>
/// Each member's number is a key, not a position. Values skip numbers and must not be renumbered.
/// </summary>
public enum GlobalDef
{
	Bag_MaxCount=1,//背包容量
	Technology_ResetBack=2,//科技重置返还比例
	Strategy_ResetBack=3,//策略研究重置返还比例
	Armament_ResetBack=4,//军械制造重置返还比例
	CityDefence_ResetBack=5,//城池防御重置返还比例
	Wisdom_ResetCost=6,//智略天赋重置花费元宝
	Internal_AffairTimes=7,//内政次数
	Task_HangUpTaskRefreshTime=8,//挂机任务刷新时间
	Task_HangUpTaskResetCost = 9,//挂机任务重置需要元宝
	Official_RefreshDay=10,//官府刷新时间
	Flourish_DeductionAfterFail = 16,//突袭失败扣除（繁荣度）万分比
	GarrisonNPCID = 18,//驻防NPCID
	Advance_CityMoveCost=19,//珍宝迁城费用
	Pve_Max=20,//pve次数上限
	Pvp_Max=21,//pvp次数上限
	MapNorSize = 25,//地图默认大小
	VIPBuildingUpgradeQueueCount=26,//VIP额外的建筑队列（固定免费）
	SpyOnCost=27,//鞭尸消耗元宝
	ChangeNickNameCost=28,//改名消耗元宝
	Country_MaxSpyNum=29,//国家最大斥候数量
	Lottery_GoldLotteryAwardInternal=30,//橙将免费间隔
	MapArmyShowDis = 32,//部队加载距离
	MapArmyShowCount =33, //部队加载数量
	CityLvUseTileDataType=34,//主城等级使用的地表需求
	MapBridMoveSpeed=37,//地图鸟运动速度
	MapCloudMoveSpeed=38,//云的运动速度
	ChangeNickInterval=39,//改名间隔
	RankModelRefreshTimes = 40,//排行榜数据请求间隔 毫秒
	TempBuildingQueue=41,//临时建筑开放的队列 
	AutoSupplyLv=42,//一键补兵的次数
	FormationBaseSpeed=43,//基础地图部队移动速度
	MapResGetInterval=44,//地图采集时间
	StoryFadeOutTime=45,//剧情消失时间 s
	StoryFadeInTime=46,//剧情淡入时间 s
	FirstJoinSocityAwaedSid=47,//第一次加入联盟奖励
	MapCityModeLimitSize=61,//主城模式范围大小
	CB_SpyOnCost=70,//跨服战侦查单个武将需要的元宝
	WuChaoAttackColdTime=71,//无双击次数 
	CrossBattleProtectForage=74,//跨服战发起保护需要的粮草
	CrossBattlePvpRivalDesc=76,//跨服战刷对手需要的元宝
	/// <summary>
	/// The value is read as a comma-separated list of message IDs.
	/// </summary>
	GameNetMaskIgoneCmds=77,//部分消息ID忽略loading, 用逗号分隔
	CrossServerFreeMoveCityCD=78,//免费迁宫CD
	CrossServerMoveCityCD=79,//付费迁宫CD
	RedPack=87,//红包
	ywzdStart = 89,//袁绍组队开始时间（配置号取在用者之后）
	ywzdEnd = 90,//袁绍组队持续时间

	/// <summary>
	/// 是否显示元旦活动特效：1，表示开启；否则关闭
	/// </summary>
	IsShowNewYearEffect = 200, 
}
