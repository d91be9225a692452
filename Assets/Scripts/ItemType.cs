using UnityEngine;

/// <summary>
/// The explicit values skip 8 and 11, so an int cast to this type can be undefined; Enum.IsDefined
/// detects that.
/// </summary>
public enum ItemType
{
	/// <summary>
	/// 游戏货币
	/// </summary>
	resourse = 1,
	/// <summary>
	/// 状态
	/// </summary>
	状态=2,
	/// <summary>
	/// 礼包
	/// </summary>
	gift=3,
	/// <summary>
	/// 其他物品（加速道具在此）
	/// </summary>
	其他道具=4,
	/// <summary>
	/// 装备
	/// </summary>
	装备 =5,
	/// <summary>
	/// 装备碎片
	/// </summary>
	装备碎片=6,
	/// <summary>
	/// 坐骑
	/// </summary>
	mount=7,
	/// <summary>
	/// 武将
	/// </summary>
	武将 = 9,
	/// <summary>
	/// 武将碎片
	/// </summary>
	武将碎片 = 10,
	/// <summary>
	/// 宝石（坐骑装备）
	/// </summary>
	宝石 = 12,
	/// <summary>
	///珍宝
	/// </summary>
	treasure=13,
	/// <summary>
	/// 珍宝材料
	/// </summary>
	treasure_material=14,
	/// <summary>
	/// 珍宝图纸
	/// </summary>
	treasure_blueprint = 15,
	/// <summary>
	/// 坐骑装备
	/// </summary>
	mount_equipment=16,
	/// <summary>
	/// 坐骑装备碎片和坐骑装备图纸碎片
	/// </summary>
	mount_part_and_mount_equipment_part=17,
    /// <summary>
    /// 坐骑装备图纸
    /// </summary>
    mount_equipment_blueprint = 18,
    /// <summary>
    /// 坐骑装备材料
    /// </summary>
    mount_equipment_material = 19,
	/// <summary>
	/// This is 20 here, while ItemBagType and ItemChildType use 18 for the same name.
	/// </summary>
	treasure_blueprint_part = 20,
}
