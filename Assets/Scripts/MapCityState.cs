/// <summary>
/// 地图城池的状态
/// </summary>
public enum MapCityState
{
	//正常9
	Normalcy = 0,
	//保护5，城墙保护10
	Protect=1,
	//战斗（9*1.35） 
	Fighting=2,
	/// <summary>
	/// Fighting2 is a separate value 3, not an alias of Fighting 2.
	/// </summary>
	Fighting2=3,
	//城墙杆（9*2）
	WallAtk=4,
	//城池时提前结束的
	EarlyFinish=5,
	FightFinish=6,//攻城
    state7=7,//攻打战场
}
