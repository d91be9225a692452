using UnityEngine;

/// <summary>
/// 物品子类型
/// </summary>
public enum ItemChildType
{
		/// <summary>
		/// 阅历
		/// </summary>
		role_Exp = 1,
		/// <summary>
		/// 物品 
		/// </summary>
		prop = 2,
		/// <summary>
		/// 恢复道具
		/// </summary>
		recovery_goods = 3,
		/// <summary>
		/// 宝箱道具
		/// </summary>
		box_goods = 4,
	    /// <summary>
	    /// 等级礼包道具
	    /// </summary>
	    level_box_goods=5,
		/// <summary>
		/// 装备碎片
		/// </summary>
		equipment_part = 6,
		/// <summary>
		/// 武将碎片
		/// </summary>
		card_part = 7,
		/// <summary>
		/// 军营补兵道具
		/// </summary>
		barracks_goods = 8,
		/// <summary>
		/// buff道具
		/// </summary>
		buff_goods = 9,
		/// <summary>
		/// 免战道具
		/// </summary>
		protect_goods = 10,
		/// <summary>
		/// 刷新令
		/// </summary>
		market_refresh = 11,
		/// <summary>
		/// 高级迁城令
		/// </summary>
		adv_city_move = 12,
		/// <summary>
		/// 普通迁城令
		/// </summary>
		city_move = 13,
		/// <summary>
		/// 军队加速道具
		/// </summary>
		army_speedup = 14,
		/// <summary>
		/// 军队召回
		/// </summary>
		army_callback = 15,
		box_Res = 16, 
		/// <summary>
		/// 改名狗
		/// </summary>
		change_player_nick_name=17,
		/// <summary>
		/// This has the same name and value 18 as ItemBagType.treasure_blueprint_part, but the two
		/// enums are distinct types and need a cast between them.
		/// </summary>
		treasure_blueprint_part = 18,
		/// <summary>
		/// 钥匙宝箱
		/// </summary>
		lock_Box = 50,

		/// <summary>
		/// 钥匙
		/// </summary>
		lock_Box_Key = 51,
		/// <summary>
		/// 等级宝箱
		/// </summary>
		lv_Lock_Box = 52,
		/// <summary>
		/// 喇叭
		/// </summary>
		trumpet = 55,
		/// <summary>
		/// 活动包裹
		/// </summary>
		activity_box = 56,
		/// <summary>
		/// 武器宝箱
		/// </summary>
		weapon_goods = 57,
		/// <summary>
		/// 复仇券
		/// </summary>
		revenge=60,
		/// <summary>
		/// 换肤
		/// </summary>
		skin_goods=70,
		/// <summary>
		/// 只能由协议改变而不能使用的道具
		/// </summary>
		buff_goods_res = 100,
		/// <summary>
		/// 珍宝
		/// </summary>
		treasure = 200,
		/// <summary>
		/// 珍宝材料
		/// </summary>
		treasure_material = 201,
		/// <summary>
		/// 珍宝打造图
		/// </summary>
		treasure_blueprint = 202,
        /// <summary>
        /// 活动，合成，内政
        /// </summary>
		activity_prop = 203,
		/// <summary>
		/// 加速道具(建造，联盟捐献)
		/// </summary>
		speed_item = 300,
		/// <summary>
		/// 坐骑装备
		/// </summary>
		mount_equipment = 400,
        /// <summary>
        /// 401 to 403 continue the 400 block. Values elsewhere jump (18 to 50, then 60, 70, 100),
        /// so stepping by one hits undefined numbers.
        /// </summary>
        mount_equipment_part = 401,
        mount_equipment_blueprint = 402,
        mount_equipment_material = 403,
        /// <summary>
        /// This member is declared out of numeric order. Every member has an explicit value, so
        /// position does not matter, but a new value must not repeat one already used.
        /// </summary>
        change_sociaty_name = 250,

		/// <summary>
		/// 铜钱（称号）
		/// </summary>
		PalaceTreasure_Coin=500,

		red_pack = 600,
		/// <summary>
		/// 错误道具
		/// </summary>
		error_mod = 100000,
}
