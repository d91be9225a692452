/*
 * Each guide flag is a distinct power of two, so several flags can share one integer bitmask.
 */
using UnityEngine;

/// <summary>
/// 变量缓存
/// </summary>
public enum GuideDataType
{
	TROOPPOSTIONOPEN = 1,
	USESHEILDTOKEN =2,
	DEFENCEWALLGARRISION = 4,
	ARMSTURY = 8,
	ARMEQUIP =16,
	STRATEGYSTUDY = 32,
	STRATEGYEQUIP = 64,
	HERORISESTAGE = 128,
    HERORISESTAR = 256,


}
