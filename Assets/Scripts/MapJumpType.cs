using UnityEngine;

/// <summary>
/// None is 0, so an unset value of this type means no jump.
/// </summary>
public enum MapJumpType
{
	/// <summary>
	/// 无跳转
	/// </summary>
	None,
	/// <summary>
	/// 跳转并且选中
	/// </summary>
	JustShowSelect,
	/// <summary>
	/// 打开行军菜单
	/// </summary>
	OpenMenu,
}
