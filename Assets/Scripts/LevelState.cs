using UnityEngine;

// 关卡状态
public enum LevelState
{
	// 未开启
	Closed = 0,
	// 开启（未通过）
	Open,
	// 已通过
	Passed,
	/// <summary>
	/// end is 3, one past Passed, and counts the states.
	/// </summary>
	end,
}
