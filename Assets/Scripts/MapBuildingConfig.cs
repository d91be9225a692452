/*
 * Read-only map building data: name, type, size, effect, per-level art, costs, durability and
 * attribute tables. Helpers derive a sprite id and type checks from type, a repair rate from a
 * ten-thousandths coefficient, level-clamped icon paths, and per-level attribute lists parsed from
 * "type,value" strings, which GetAttrValue searches.
 */
using YoukiaCore;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 地图建筑
/// </summary>
public class MapBuildingConfig : Config

{
    /// <summary>
    /// 名称
    /// </summary>
    [ConfigComment("名称")]
    public readonly string name;

    /// <summary>
    /// 建筑类型 9:军团 10:城池 11:个人建筑
    /// </summary>
    [ConfigComment("建筑类型 9:军团 10:城池 11:个人建筑")]
    public readonly int type;

    [ConfigComment("建筑规模")]
    public readonly int buildingSize;

    /// <summary>
    /// 效果类型
    /// </summary>
    [ConfigComment("效果类型")]
    public readonly int effect;

    /// <summary>
    /// 属性
    /// </summary>
    [ConfigComment("属性")]
    public readonly string[][] attrValue;

    [ConfigComment("UI贴图背景地址")]
    public readonly string UIBGIconPath;

    [ConfigComment("地图Item贴图 四季")]
    public readonly string[] UIIconPath;
    /// <summary>
    /// item贴图地址
    /// </summary>
    [ConfigComment("item贴图地址")]
    public readonly string[] iconPath;

    /// <summary>
    /// 地图贴图地址
    /// </summary>
    [ConfigComment("地图贴图地址")]
    public readonly string[] mapSpritePath;

    /// <summary>
    /// 升级消耗
    /// </summary>
    [ConfigComment("升级消耗")]
    public readonly int[] upLvCost;

    /// <summary>
    /// 升级消耗时间
    /// </summary>
    [ConfigComment("升级消耗时间")]
    public readonly int[] upLvTimeCost;

    /// <summary>
    /// 拆除消耗时间
    /// </summary>
    [ConfigComment("拆除消耗时间")]
    public readonly int[] destoryTimeCost;

    /// <summary>
    /// 建筑值
    /// </summary>
    [ConfigComment("建筑值")]
    public readonly int[] hpValue;

    /// <summary>
    /// 特效
    /// </summary>
    [ConfigComment("特效")]
    public readonly string[] UIeffectInfo;

    /// <summary>
    /// 建筑值上限
    /// </summary>
    [ConfigComment("建筑值上限")]
    public readonly int[] maxHp;

    /// <summary>
    /// 建造消耗
    /// </summary>
    [ConfigComment("建造消耗")]
    [Obsolete("已废弃 建造消耗取upLvCost的第一位数组")]
    public readonly int[] buildingCost;

    /// <summary>
    /// 开放最大等级
    /// </summary>
    [ConfigComment("开放最大等级")]
    public readonly int openMaxLv;

    /// <summary>
    /// 是否显示
    /// </summary>
    [ConfigComment("是否显示")]
    [Obsolete("已废弃 使用解锁表配置处理是否开放")]
    public readonly bool isOpen;

    /// <summary>
    /// 每点耐久所需的对应资源量
    /// </summary>
    [ConfigComment("每点耐久所需的对应资源量")]
    public readonly int H_resource;

    [ConfigComment("修复/升级捐献材料id")]
    public readonly long[] repairOrUpLvUseId;

    /// <summary>
    /// 每秒钟建筑修复的速度的系数（万分比
    /// </summary>
    [ConfigComment("每秒钟建筑修复的速度的系数（万分比")]
    public readonly int repair_coefficient;

    /// <summary>
    /// Type 10 gives 90, type 9 gives 91, type 11 gives 92, and any other type gives 0.
    /// </summary>
    public int spriteId 
    {
        get
        {
            switch (type)
            {
                case 10:
                    return 90;
                case 9:
                    return 91;
                case 11:
                    return 92;
            }
            return 0;
        }
    }

    /// <summary>
    /// 每秒钟建筑修复的速度 (用万分比之前、系数值换算过来的数值
    /// </summary>
    public float Get_Repair_Coefficient()
    {
        // The coefficient is in ten-thousandths, so 250 gives 0.025f.
        return repair_coefficient * 0.0001f;
    }

    public bool IsTownBuilding
    {
        get { return type == 10; }
    }

    public bool IsRoleBuilding
    {
        get { return type == 11; }
    }

    /// <summary>
    /// Levels past the array's end reuse its last entry: level 7 with five paths returns
    /// iconPath[4], and level 0 is the first entry.
    /// </summary>
    public string GetIconPathByLevel(int level)
    {
        return iconPath[Mathf.Min(level, iconPath.Length - 1)];
    }

    /// <summary>
    /// Same clamping as GetIconPathByLevel, applied to UIIconPath.
    /// </summary>
    public string GetMapIconPathByLevel(int level)
    {
        return UIIconPath[Mathf.Min(level, UIIconPath.Length - 1)];
    }

    /// <summary>
    /// Looks up this building's config again by id and parses the attrValue row for lv. The
    /// dictionary is created on each call, so each call parses again and returns a new list.
    /// </summary>
    public List<KeyValuePair<MapBuildingAttributeType, int>> GetAttrList(int lv)
    {
        Dictionary<int, List<KeyValuePair<MapBuildingAttributeType, int>>> attrBufferDic = new Dictionary<int, List<KeyValuePair<MapBuildingAttributeType, int>>>();
        MapBuildingConfig config = ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(id);
        if (attrBufferDic == null)
            attrBufferDic = new Dictionary<int, List<KeyValuePair<MapBuildingAttributeType, int>>>();

        if (!attrBufferDic.ContainsKey(lv))
        {
            attrBufferDic.Add(lv, new List<KeyValuePair<MapBuildingAttributeType, int>>());
            // The row is lv - 1 clamped to the table: with five rows, lv 1 reads row 0, lv 9 reads
            // row 4, and lv 0 also reads row 0.
            int index = Mathf.Clamp(lv - 1, 0, config.attrValue.Length - 1);
            foreach (var pairString in config.attrValue[index])
            {
                // Each entry is read as "attrType,value", and the first part is cast to
                // MapBuildingAttributeType.
                var attrArray = pairString.Split(',');
                // At lv 0 each value is forced to 0, but the attribute types are still listed from
                // row 0.
                KeyValuePair<MapBuildingAttributeType, int> kvp =
                    new KeyValuePair<MapBuildingAttributeType, int>(
                        (MapBuildingAttributeType)GameUtils.Str2Int(attrArray[0]),
                        lv == 0 ? 0 : GameUtils.Str2Int(attrArray[1]));
                attrBufferDic[lv].Add(kvp);
            }
        }
        return attrBufferDic[lv];
    }

    /// <summary>
    /// Returns the first entry of the given type, or 0 if lv's row lacks that type, which looks the
    /// same as a stored 0.
    /// </summary>
    public int GetAttrValue(int lv, MapBuildingAttributeType type)
    {
        List<KeyValuePair<MapBuildingAttributeType, int>> attrList = GetAttrList(lv);
        for (int i = 0; i < attrList.Count; i++)
        {
            KeyValuePair<MapBuildingAttributeType, int> kvp = attrList[i];
            if (kvp.Key == type)
            {
                return kvp.Value;
            }
        }
        return 0;
    }

}
