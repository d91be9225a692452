/*
 * Two internal enums: payment kinds starting at None zero, and draw indices starting at one.
 */
using UnityEngine;


internal enum LotteryCost
{
	None = 0,
	FreeTime,
	Item,
	Coin,
	Gold,
}
internal enum LotteryIndex
{
	Free = 1,
    ResOnce =2,
    ResTenTimes = 3,
    ItemOnce = 4,
}
