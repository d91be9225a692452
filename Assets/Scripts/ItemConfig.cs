/*
 * Shared item record covering name, icon, quality, bag and menu categories, stacking, use effects,
 * drop sources, use requirements and trade flags; MountConfig, RoleConfig, WeaponConfig and
 * WeaponFactoryConfig extend it with their own columns. A few computed properties turn raw columns
 * into direct answers: whether the item stacks, the no-background icon path and whether it can be
 * traded. MountViewConfig, declared alongside, is a separate record holding only a model path with
 * a default value.
 */
using System;
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员乙", false)]
public class ItemConfig : Config
{
    [ConfigComment("合成对应Id")]
    public readonly Int64 roleId;               //instance_type_1_base 实例化系式编号
    [ConfigComment("名称")]
    public readonly string name;                //物品名称
    [ConfigComment("图标路径")]
    public readonly string icon;                //图标路径
    [ConfigComment("品质")]
    public readonly int quality;              //物品品质
    [ConfigComment("背包类型")]
    public readonly int bagType;                //bag_type_1_int 小图标对应类型
    [ConfigComment("显示分类")]
    public readonly int showType;               //所属物品的大类型，一级菜单类型
    [ConfigComment("子分类")]
    public readonly int childType;              //二级菜单类型
    [ConfigComment("出售价值")]
    public readonly String[][] propValue;        //value_type_3_int_i 评价等级 value_type_1_int: 1; 一星 value_type_2_int: 2;二星 value_type_3_int: 3;三星
    [ConfigComment("可堆叠数量")]
    public readonly int canPileNum;             //可堆叠数量

    [System.Obsolete("使用roleId代替")]
    [ConfigComment("可合成道具")]
    public readonly Int64[] compositeIds;       //compositeIds_i_ro_goods 可以和这个道具合成的其他道具
    [ConfigComment("使用效果")]
    public readonly String[][] useResult;        //use_result_i_str[]_2 是一个2为数组，第一个是使用功效，第二个是功效的数值，如果这个物品是装备：则效果有：enhance增加强化等级（暂时规定一个物品同时只有一个使用效果）
    [ConfigComment("排序字段")]
    public readonly int sort;
    [ConfigComment("使用产生buff")]
    public readonly Int64 buffId;
    [ConfigComment("掉落途径")]
    public readonly int[] dropTypes;
    [ConfigComment("掉落关卡")]
    public readonly Int64[] dropLevels;
    [ConfigComment("最大单次使用次数")]
    public readonly int onceUse;
    [ConfigComment("默认使用数量")]
    public readonly int usualUseCount;//默认使用数量
    [ConfigComment("物品分解后获得的道具id 和 数量")]
    public readonly Int64[] resolveItem;
    [ConfigComment("使用需求")]
    public readonly Int64[] useRequirement; //物品的使用需求 {Level,20} 等级20级时可以使用
    [ConfigComment("是否可交易")]
    public readonly Int32 canDeal; //物品是否可交易暂时不用规定类型，因为大多数都可交易。后期不可交易的道具才需要增加字段。1代表可以交易，0或不写该字段代表不可交易
    [ConfigComment("是否有透明背景图")]
    public readonly Int32 HasAlpha;
    [ConfigComment("是否在跨服战可划拨")]
    public readonly bool IsCanRemoval;
    
    /// <summary>
    /// Reads the inherited describe member, so this property has no stored column of its own.
    /// </summary>
    [ConfigComment("描述")]
    public string desc {
        get { return this.describe; }
    }

    /// <summary>
    /// True only when canPileNum is 2 or more; both 0 and 1 mean the item does not stack.
    /// </summary>
    public bool canDuiDie
    {
        get { return canPileNum > 1; }
    }

    /// <summary>
    /// Builds the no-background icon path; an icon of "x" gives "x_NoBack", and a null icon gives
    /// just "_NoBack".
    /// </summary>
    public string alphaIcon { get { return this.icon + "_NoBack"; } }
    
    /// <summary>
    /// Only the exact value 1 counts as tradable, so 0, 2 or -1 all read false.
    /// </summary>
    public bool CanDeal { get {return canDeal.Equals(1);} }
}

/// <summary>
/// A separate record that does not derive from ItemConfig and holds only a model path, whose
/// initializer supplies a starting value.
/// </summary>
[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员乙", false)]
public class MountViewConfig : Config
{
    [ConfigComment("模型资源")]
    public readonly string modelPath = "Role/ma/ma_hong_Prefab";
}
