using UnityEngine;

public enum MSGQueueSubState
{
	/// <summary>
	/// Locked is 0, so an unset sub-state reads as Locked.
	/// </summary>
	Locked,
	Canlocked,
	Idle,
	InQueue,
	Garrison,
	/// <summary>
	/// 未编辑
	/// </summary>
	NotEdited,
}
