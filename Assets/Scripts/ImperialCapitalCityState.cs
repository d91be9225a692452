using UnityEngine;

/// <summary>
/// Values are implicit, so Free is 0 and is the default state.
/// </summary>
public enum ImperialCapitalCityState
{
	/// <summary>
	/// 空闲 
	/// </summary>
	Free,
	/// <summary>
	/// 战斗
	/// </summary>
	Fighing,
	/// <summary>
	/// 建造阶段
	/// </summary>
	Upgrading,
	
}
