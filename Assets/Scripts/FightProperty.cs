/*
 * Defines how fight attributes are stored, turned into a combat-power score and rendered as text,
 * and defines the base record for an item in the backpack. FightProperty keeps one int per
 * BasePropertyType in an array indexed by the enum value, and getSize and getPower skip slot 0.
 * getPower scores each slot through getZhanLiByPropertyType, and the static GetPropertyName and
 * GetPropertyValue feed the two ProTypeToDes formatters. ItemData wraps the ItemConfig found by
 * sid, and GetNewItemData chooses the ItemData subclass whose config table holds that sid.
 * Percentage-style attributes are stored multiplied by RATE.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using UnityEngine;
using UnityEngine.UI;

public class FightProperty
{
    /// <summary>
    /// 放大系数
    /// </summary>
    public static float RATE = 10000f;
    /// <summary>
    /// One slot per enum name plus one extra, read and written by casting a BasePropertyType to its
    /// index.
    /// </summary>
    private int[] property = new int[Enum.GetNames(typeof(BasePropertyType)).Length + 1];

    public FightProperty(int pcsid)
    {
    }

    public List<int> getSize()
    {
        List<int> l = new List<int>();
        // Starts at 1 because slot 0 is never reported. The result lists the enum indices whose
        // value is nonzero, in ascending order.
        for (int i = 1; i < property.Length; i++)
        {
            if (property[i] != 0)//不为零表示有修正值
            {
                l.Add(i);
            }
        }
        return l;
    }
    
    public FightProperty()
    {
    }

    public void Clear()
    {
        // Replaces the array with a new zeroed array of the same length rather than zeroing in
        // place.
        property = new int[property.Length];
    }

    /// <summary>
    /// Zeroes only the listed types and leaves every other slot as it was. With no arguments
    /// nothing changes.
    /// </summary>
    public void Clear(params BasePropertyType[] types)
    {
        for (int i = 0; i < types.Length; i++)
        {
            property[(int)types[i]] = 0;
        }
    }

    /// <summary>
    /// Adds the other object's values into this one slot by slot, including slot 0; it does not
    /// compare them. Both arrays share the same length because both are sized from the enum.
    /// </summary>
    public void compareTo(FightProperty other)
    {
        for (int i = 0; i < this.property.Length; i++)
        {
            this.property[i] += other.property[i];
        }
    }

    //战斗力计算
    public int getPower()
    {
        int power = 0;
        for (int i = 1; i < property.Length; i++)
        {
            power += getZhanLiByPropertyType((BasePropertyType)i, property[i]);
        }
        return power;
    }

    public void setPropertyNumByType(BasePropertyType type, int value)
    {
        this.property[(int)type] = value;
    }

    public int getPropertyNumByType(BasePropertyType type)
    {
        return this.property[(int)type];
    }

    public void proValueUp(int type, int value)
    {
        property[type] = property[type] + value;
    }

    public override string ToString()
    {
        string s = Lang.get("FightProperty_1");
        List<int> l = getSize();
        for (int i = 0; i < l.Count; i++)
        {
            s += ((BasePropertyType)l[i]) + ":" + property[l[i]] + "    ";
        }
        return s;
    }

    /// <summary>
    /// 类型的战斗力
    /// </summary>
    /// <param name="type"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    public static int getZhanLiByPropertyType(BasePropertyType type, int value)
    {
        int zhanli = 0;
        switch (type)
        {
            case BasePropertyType.hp:
                zhanli = value * 5 / 10;
                break;
            case BasePropertyType.attack:
                zhanli = value * 5;
                break;
            case BasePropertyType.per_Crit:
            case BasePropertyType.per_Hit:
            case BasePropertyType.per_Dodge:
            case BasePropertyType.per_antiCrit:
                zhanli = value * 65 / 1000;
                break;
            case BasePropertyType.hurt_Reduce:
                zhanli = value * 10;
                break;
            case BasePropertyType.per_antiHurt:
            case BasePropertyType.per_AddHurt:
                zhanli = value;
                break;
        }
		return zhanli;
    }

    /// <summary>
    /// 描述属性展示出来
    /// </summary>
    /// <param name="type">属性枚举</param>
    /// <param name="value">属性值</param>
    /// <param name="tagType">1:“：”文本格式样式</param>
    /// <returns>返回描述属性文本样式</returns>
    public static string ProTypeToDes(BasePropertyType type, float value, int tagType, string st = "", string st1="")
    {
        string propertyName = FightProperty.GetPropertyName(type);
        string propertyValue = FightProperty.GetPropertyValue(type, value);

        // The localized "property_Dot" suffix is added only for tagType 1, only to values that are
        // not percentages, and only when both name and value are non-empty.
        if (!propertyValue.EndsWith("%") && 1 == tagType && !string.IsNullOrEmpty(propertyName) && !string.IsNullOrEmpty(propertyValue))
        {
            propertyValue += Lang.get("property_Dot");
        }

        if (2 == tagType)
        {
            return propertyName + "+" + propertyValue;
        }
        else if (3 == tagType)
        {
            return propertyName;
        }
        else if (4 == tagType)
        {
            return propertyName + st + propertyValue + st1;
        }
        return propertyValue + propertyName;
    }

    /// <summary>
    /// 描述属性展示出来
    /// </summary>
    /// <param name="type">属性枚举</param>
    /// <param name="value">属性值</param>
    /// <param name="tagType">1:“：”文本格式样式</param>
    /// <param name="label0">属性描述Text</param>
    /// <param name="label1">属性值</param>
    public static void ProTypeToDes(BasePropertyType propertyType, float value, int tagType, Text label0, Text label1)
    {
        string propertyName = FightProperty.GetPropertyName(propertyType);
        string propertyValue = FightProperty.GetPropertyValue(propertyType, value);

        //处理小数点拼接符为“.”
        if (!propertyValue.EndsWith("%") && 1 == tagType && !string.IsNullOrEmpty(propertyName) && !string.IsNullOrEmpty(propertyValue))
        {
            propertyValue += Lang.get("property_Dot");
        }
        if (2 == tagType)
        {
            propertyValue = "+" + propertyValue;
        }
        if (4 == tagType)
        {
            propertyName = propertyName + ":";
        }

        label0.text = propertyName;
        label1.text = propertyValue;
    }

    /// <summary>
    /// 获取属性名字
    /// </summary>
    /// <param name="type">属性枚举</param>
    /// <returns>返回属性序号</returns>
    public static string GetPropertyName(BasePropertyType type)
    {
        string PropertyName = null;
        switch (type)
        {
            case BasePropertyType.anger:
                PropertyName = Lang.get("property_anger");
                break;                
            case BasePropertyType.team_eva_hp:
            case BasePropertyType.team_eva_per_hp:
                PropertyName = Lang.get("property_team_eva_hp");
                break;
            case BasePropertyType.hp:
            case BasePropertyType.per_Hp:
            case BasePropertyType.team_hp:
            case BasePropertyType.team_per_hp:
            case BasePropertyType.formation_hp:
            case BasePropertyType.formation_per_hp:
                PropertyName = Lang.get("property_hp");
                break;

            case BasePropertyType.team_eva_attack:
            case BasePropertyType.team_eva_per_attack:
                PropertyName = Lang.get("property_team_eva_attack");
                break;
            case BasePropertyType.attack:
            case BasePropertyType.per_attack:
            case BasePropertyType.team_attack:
            case BasePropertyType.team_per_attack:
            case BasePropertyType.formation_attack:
            case BasePropertyType.formation_per_attack:
                PropertyName = Lang.get("property_attack");
                break;

            case BasePropertyType.team_eva_reduce_hurt:
            case BasePropertyType.team_eva_per_reduce_hurt:
                PropertyName = Lang.get("property_team_eva_hurtDodge");
                break;
            case BasePropertyType.hurt_Reduce:
            case BasePropertyType.per_reduce_hurt:
            case BasePropertyType.team_reduce_hurt:
            case BasePropertyType.team_per_reduce_hurt:
            case BasePropertyType.formation_reduce_hurt:
            case BasePropertyType.formation_per_reduce_hurt:
                PropertyName = Lang.get("property_hurtDodge");
                break;

            case BasePropertyType.team_eva_rate_hit:
                PropertyName = Lang.get("property_team_eva_hit");
                break;
            case BasePropertyType.per_Hit:
            case BasePropertyType.team_rate_hit:
            case BasePropertyType.formation_rate_hit:
                PropertyName = Lang.get("property_hit");
                break;

            case BasePropertyType.team_eva_rate_dodge:
                PropertyName = Lang.get("property_team_eva_dodge");
                break;
            case BasePropertyType.per_Dodge:
            case BasePropertyType.team_rate_dodge:
            case BasePropertyType.formation_rate_dodge:
                PropertyName = Lang.get("property_dodge");
                break;
            case BasePropertyType.team_eva_rate_crit:
                PropertyName = Lang.get("property_team_eva_crit");
                break;
            case BasePropertyType.per_Crit:
            case BasePropertyType.team_rate_crit:
            case BasePropertyType.formation_rate_crit:
                PropertyName = Lang.get("property_crit");
                break;
            case BasePropertyType.team_eva_rate_anticrit:
                PropertyName = Lang.get("property_team_eva_resistCrit");
                break;
            case BasePropertyType.per_antiCrit:
            case BasePropertyType.team_rate_anticrit:
            case BasePropertyType.formation_rate_anticrit:
                PropertyName = Lang.get("property_resistCrit");
                break;

            case BasePropertyType.team_eva_per_AntiHurt:
                PropertyName = Lang.get("property_team_eva_hurtReduce");
                break;
            case BasePropertyType.per_antiHurt:
            case BasePropertyType.team_per_AntiHurt:
            case BasePropertyType.formation_per_AntiHurt:
                PropertyName = Lang.get("property_hurtReduce");
                break;

            case BasePropertyType.team_eva_per_AddHurt:
                PropertyName = Lang.get("property_team_eva_hurtAdd");
                break;
           
            case BasePropertyType.per_AddHurt:
            case BasePropertyType.team_per_AddHurt:
            case BasePropertyType.formation_per_AddHurt:
                PropertyName = Lang.get("property_hurtAdd");
                break;
            
            case BasePropertyType.per_all:
                PropertyName = Lang.get("property_per_all");
                break;
            default:
                PropertyName = Lang.get("property_unFind");
                break;
        }
        return PropertyName;
    }

    /// <summary>
    /// 获取属性数值
    /// </summary>
    /// <param name="type">属性枚举</param>
    /// <param name="decimalValue">属性值</param>
    /// <returns>返回属性数值</returns>
    public static string GetPropertyValue(BasePropertyType type, float value)
    {
        string propertyValue = null;

        switch (type)
        {
            case BasePropertyType.hp:
            case BasePropertyType.attack:
            case BasePropertyType.anger:
            case BasePropertyType.hurt_Reduce:
            case BasePropertyType.team_attack:
            case BasePropertyType.team_reduce_hurt:
            case BasePropertyType.team_hp:
            case BasePropertyType.formation_attack:
            case BasePropertyType.formation_reduce_hurt:
            case BasePropertyType.formation_hp:
            case BasePropertyType.team_eva_attack:
            case BasePropertyType.team_eva_reduce_hurt:
            case BasePropertyType.team_eva_hp:
                propertyValue = value + "";
                break;
            case BasePropertyType.per_Hp:
            case BasePropertyType.per_Hit:
            case BasePropertyType.per_Dodge:
            case BasePropertyType.per_Crit:
            case BasePropertyType.per_antiCrit:
            case BasePropertyType.per_antiHurt:
            case BasePropertyType.per_AddHurt:

            case BasePropertyType.per_attack:
            case BasePropertyType.per_reduce_hurt:
            case BasePropertyType.per_all:

            case BasePropertyType.team_rate_hit:
            case BasePropertyType.team_rate_dodge:
            case BasePropertyType.team_rate_crit:
            case BasePropertyType.team_rate_anticrit:

            case BasePropertyType.team_per_attack:
            case BasePropertyType.team_per_reduce_hurt:
            case BasePropertyType.team_per_hp:

            case BasePropertyType.formation_rate_hit:
            case BasePropertyType.formation_rate_dodge:
            case BasePropertyType.formation_rate_crit:
            case BasePropertyType.formation_rate_anticrit:

            case BasePropertyType.team_per_AddHurt:
            case BasePropertyType.formation_per_AddHurt:
            case BasePropertyType.team_per_AntiHurt:
            case BasePropertyType.formation_per_AntiHurt:

            case BasePropertyType.formation_per_attack:
            case BasePropertyType.formation_per_reduce_hurt:
            case BasePropertyType.formation_per_hp:

            case BasePropertyType.team_eva_rate_hit:
            case BasePropertyType.team_eva_rate_dodge:
            case BasePropertyType.team_eva_rate_crit:
            case BasePropertyType.team_eva_rate_anticrit:

            case BasePropertyType.team_eva_per_attack:
            case BasePropertyType.team_eva_per_reduce_hurt:
            case BasePropertyType.team_eva_per_hp:

            case BasePropertyType.team_eva_per_AddHurt:
            case BasePropertyType.team_eva_per_AntiHurt:
                propertyValue = (value / RATE) * 100 + "%";
                break;
                
            default:
                propertyValue = "0";
                break;
        }
        return propertyValue;
    }

}


public class ItemData : ICloneable
{
    /// <summary>
    /// 物品id
    /// </summary>
    public long sid;
    /// <summary>
    /// 物品配置信息
    /// </summary>
    public ItemConfig baseData;
    /// <summary>
    /// Never assigned in the code shown; the CompoundConfig getter falls back to a config lookup.
    /// </summary>
    private CompoundConfig _compoundConfig;
    /// <summary>
    /// 物品的唯一字符串id
    /// </summary>
    public string uid;

    public int redpackActivityUid;

    public int limitTime;
    /// <summary>
    /// 红包uid
    /// </summary>
    public long redpackUid;
    private int _count;

    /// <summary>
    /// Backs IsNew, which GetBagScreenList uses to put new items at the top.
    /// </summary>
    private bool m_bNew = false;

    /// <summary>
    /// 碎片合成配置信息
    /// </summary>
    public CompoundConfig CompoundConfig
    {
        // Returns null unless the item is a fragment. Otherwise the compound config is looked up
        // by baseData.roleId, not by sid.
        get
        {
            if (!IsPart)
            {
                return null;
            }
            if (this._compoundConfig != null) return this.CompoundConfig;
            return ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(this.baseData.roleId, null);
        }
    }
    public bool IsPart
    {
        get
        {
            // Equipment fragments, treasure blueprints and mount equipment fragments count as
            // parts.
            return (int)ItemChildType.equipment_part == baseData.childType || (int)ItemChildType.treasure_blueprint == baseData.childType
                || (int)ItemChildType.mount_equipment_part == baseData.childType;
        }
    }
    /// <summary>
    /// 判断是否为宝箱
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public static bool IsBox(ItemData data)
    {
        // Throws if data or its baseData is null, since both are dereferenced without a check.
        ItemChildType type = (ItemChildType)data.baseData.childType;
        return type == ItemChildType.lock_Box || type == ItemChildType.box_goods
            || type == ItemChildType.box_Res || type == ItemChildType.level_box_goods
            || type == ItemChildType.lv_Lock_Box;

    }

    /// <summary>
    /// 此物品的数量
    /// </summary>
    public int count
    {
        get
        {
            return _count;
        }
        set
        {
            _count = value;
        }
    }

    public string name
    {
        get { return baseData.name; }
    }

    /// <summary>
    /// 是否可以出售
    /// </summary>
    public bool CanSell
    {
        // Only items in the material bag, or items whose child type is activity_prop, can be sold,
        // and only when propValue has at least one entry. A null or empty propValue means the item
        // is not sellable.
        get
        {
            if (ItemBagType.material == GetBagType || (int)ItemChildType.activity_prop == baseData.childType)
            {
                if (baseData.propValue != null)
                {
                    return baseData.propValue.Length != 0;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// 是不是新道具
    /// </summary>
    public bool IsNew
    {
        set { this.m_bNew = value; }
        get { return this.m_bNew; }
    }



    protected ItemData()
    {

    }

    /// <summary>
    /// 构造一个物品信息
    /// </summary>
    /// <param name="sid">唯一配置ID</param>
    /// <param name="uid">实例对象ID(物品ID)</param>
    /// <param name="count">物品的数量</param>
    protected ItemData(long sid, string uid = null, int count = 1)
    {
        this.sid = sid;
        this.uid = uid;
        this.count = count;
        // NewBasdData is virtual and is called from the constructor, so a subclass override runs
        // before that subclass's own constructor body.
        this.baseData = NewBasdData(sid);
    }

    /// <summary>
    /// Builds an item from a server array: element 0 holds the config id as a string and element 1
    /// holds the count as an ErlInt. sid is taken back from the loaded config, and uid stays null.
    /// </summary>
    public ItemData(ErlArray array)
    {
        this.baseData = NewBasdData(long.Parse(array.Value[0].getValueString()));
        sid = baseData.id;
        count = (array.Value[1] as ErlInt).Value;
    }

    public virtual FightProperty fightPro()
    {
        return null;
    }

    /// <summary>
    /// 获取ItemConfig中的数据对象
    /// </summary>
    /// <typeparam name="T">某子类ItemConfig</typeparam>
    /// <returns>baseData指向的子类对象</returns>
    public T GetBaseData<T>() where T : ItemConfig
    {
        return baseData as T;
    }

    /// <summary>
    /// 生成一个新得到 新数据对象
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public virtual ItemConfig NewBasdData(long sid)
    {
        return ConfigManager.Instance.GetConfigFromDic<ItemConfig>(sid);
    }

    /// <summary>
    /// 通过ID获取一个或者New一个道具数据
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="uid"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    public static ItemData GetNewItemData(long sid, string uid = null, int count = 1)
    {
        ConfigManager.IsDebug = false;
        ItemData data = null;

        if (ConfigManager.Instance.Contains<ItemConfig>(sid))
        {
            data = new ItemData(sid, uid, count);
        }
        else if (ConfigManager.Instance.Contains<RoleConfig>(sid))//武将
        {
            data = new RoleData(sid, uid, count);
        }
        else if (ConfigManager.Instance.Contains<EquipConfig>(sid))//装备
        {
            data = new EquipData(sid, uid, count);
        }
        else if (ConfigManager.Instance.Contains<MountEquipConfig>(sid))
        {
            data = new MountEquipData(sid, uid, count);
        }
        else if (ConfigManager.Instance.Contains<MountConfig>(sid))
        {
            data = new MountData(sid, uid, count);
        }
        else if (ConfigManager.Instance.Contains<WeaponConfig>(sid))
        {
            data = new WeaponData(sid, uid, count);
        }

        ConfigManager.IsDebug = true;
        return data;
    }

    /// <summary>
    /// Returns null both when no table holds the sid and when the created object is not a T.
    /// </summary>
    public static T GetNewItemData<T>(long sid, string uid = null, int count = 1) where T : ItemData
    {
        return GetNewItemData(sid, uid, count) as T;
    }

    /// <summary>
    /// MemberwiseClone makes a shallow copy, so the clone shares the same baseData config object.
    /// </summary>
    public object Clone()
    {
        return MemberwiseClone();
    }

    public override string ToString()
    {
        return base.ToString() + "[name=" + name + ",sid=" + sid + ",uid=" + uid + ",count=" + count + "]";
    }


    /// <summary>
    /// 获取物品的加速类型和缩短时间道具
    /// </summary>
    /// <returns></returns>
    public Dictionary<MSGQueueType, int> GetQueueSpeedItemUseResult()
    {
        Dictionary<MSGQueueType, int> _dis = new Dictionary<MSGQueueType, int>();
        string[][] _useResult = baseData.useResult;
        for (int i = 0; i < _useResult.Length; i++)
        {
            MSGQueueType _type = (MSGQueueType)int.Parse(_useResult[i][0]);
            int _count = int.Parse(_useResult[i][1]);
            _dis.Add(_type, _count);
        }
        return _dis;
    }

    /// <summary>
    /// 物品能够分解 返回分解后的物品列表
    /// </summary>
    public virtual List<NeedItem> Resolve()
    {
        var _resolveItemList = new List<NeedItem>();
        if (baseData.resolveItem != null && baseData.resolveItem.Length > 1)
        {
            GameUtils.AddToNeedItemList(_resolveItemList, baseData.resolveItem[0], (int)baseData.resolveItem[1]);
        }
        return _resolveItemList;
    }
    /// <summary>
    /// 获得使用list数据转换而来的NeedItemList
    /// </summary>
    /// <returns></returns>
    public List<NeedItem> UseItems()
    {
        var _items = new List<NeedItem>();
        if (baseData.useResult != null && baseData.useResult.Length > 0)
        {
            for (int i = 0; i < baseData.useResult.Length; i++)
            {
                GameUtils.AddToNeedItemList(_items, long.Parse(baseData.useResult[i][0]), int.Parse(baseData.useResult[i][1]));
            }
            
        }
        return _items;
    }


    public ItemBagType GetBagType
    {
        get
        {
            return (ItemBagType)baseData.bagType;
        }
    }

    /// <summary>
    /// True when the item's sid, cast to int, is a defined ResType value.
    /// </summary>
    public bool IsRes
    {
        get
        {
            return GameUtils.IdInEnum<ResType>((int)this.sid);
        }
    }
    /// <summary>
    /// 能否使用
    /// </summary>
    /// <returns></returns>
    public bool CanUse(bool _needNotice = false)
    {
        if (baseData.onceUse == 0)
        {
            return false;
        }
        if (baseData.useRequirement == null || baseData.useRequirement.Length == 0) return true;

        switch ((ItemChildType)baseData.childType)
        {
            case ItemChildType.lock_Box:
            case ItemChildType.lv_Lock_Box:
            case ItemChildType.trumpet:
                if (baseData.useRequirement[0] > PlayerModel.Inst.Lv)
                {
                    if (_needNotice)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("PropUseManager_3", baseData.useRequirement[0]), 0.5f, 0f);
                    }
                    return false;
                }
                break;
        }
        return true;
    }

    /// <summary>
    /// Picks a localized type name from the storage bag. Bags without a branch here, mount bags
    /// among them, keep the generic ItemTypeName_1.
    /// </summary>
    public virtual string GetTypeName()
    {
        var typeName = Lang.get("ItemTypeName_1");
        if (GetBagType == ItemBagType.equipment)
        {
            typeName = Lang.get("ItemTypeName_2");
        }
        else if (GetBagType == ItemBagType.equipment_part)
        {
            typeName = Lang.get("ItemTypeName_3");
        }
        else if (GetBagType == ItemBagType.material)
        {
            typeName = Lang.get("ItemTypeName_4");
        }
        else if (GetBagType == ItemBagType.treasure)
        {
            typeName = Lang.get("ItemTypeName_5");
        }
        else if (GetBagType == ItemBagType.treasure_blueprint)
        {
            typeName = Lang.get("ItemTypeName_6");
        }
        else if (GetBagType == ItemBagType.treasure_blueprint_part)
        {
            typeName = Lang.get("ItemTypeName_7");
        }
        else if (GetBagType == ItemBagType.treasure_material)
        {
            typeName = Lang.get("ItemTypeName_11");
        }
        return typeName;
    }
}
