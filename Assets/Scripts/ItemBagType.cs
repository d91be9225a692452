using UnityEngine;

/// <summary>
/// Numbering starts at 1, so 0 is not a member.
/// </summary>
public enum ItemBagType
{
	/// <summary>
	/// 装备
	/// </summary>
	equipment = 1,
	/// <summary>
	/// 物品
	/// </summary>
	goods =2,
	/// <summary>
	/// 武将碎片
	/// </summary>
	card_part = 3,
	/// <summary>
	/// 武将详情
	/// </summary>
	card = 4,
	/// <summary>
	/// 装备碎片
	/// </summary>
	equipment_part = 5,
	/// <summary>
	/// 坐骑
	/// </summary>
	mount = 6,
	/// <summary>
	/// 坐骑碎片
	/// </summary>
	mount_part = 7,
	/// <summary>
	/// 宝石
	/// </summary>
	宝石 = 8,
	/// <summary>
	/// 材料
	/// </summary>
	material = 9,
	/// <summary>
	/// 珍宝
	/// </summary>
	treasure = 10,
	/// <summary>
	/// 珍宝材料
	/// </summary>
	treasure_material = 11,
	/// <summary>
	/// 珍宝图纸
	/// </summary>
	treasure_blueprint = 12,
	/// <summary>
	/// 坐骑装备
	/// </summary>
	mount_equipment = 13,
	/// <summary>
	/// 坐骑装备碎片和坐骑装备图纸碎片
	/// </summary>
	mount_part_and_mount_equipment_part = 14,
	/// <summary>
	/// 坐骑装备图纸
	/// </summary>
	mount_equipment_blueprint = 15,
	/// <summary>
	/// 坐骑装备材料
	/// </summary>
	mount_equipment_material = 16,
	/// <summary>
	/// 武器
	/// </summary>
	weapon = 17,
	/// <summary>
	/// This value is 18, and end after it implicitly becomes 19.
	/// </summary>
	treasure_blueprint_part = 18,
	/// <summary>
	/// end takes the next implicit value, so it moves if members are inserted before it.
	/// </summary>
	end,
}
