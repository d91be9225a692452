/*
 * Weapon record extending ItemConfig with attribute rows and caps, a model and its two-float
 * offset, a soldier type, four resource cost rows, the upgrade time and the required building
 * level; LargeIcon appends _Large to the inherited icon path.
 */
using System;
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员乙", false)]
public class WeaponConfig : ItemConfig
{
    public readonly String[][] Attribute;                   // 新的属性规则
    public readonly Int32[] MaxAttribute;                   // 极大属性
    public readonly string Model;                           // 武器模型
    public readonly float[] ModelOffset;                    // 模型偏移量.float[2]
    public readonly Int32 SoldierType;                      // 兵种.

    public readonly Int64[][] ResourceCost;                 // 4种军资需求.
    public readonly Int32 UpgradeNeedTime;                  // 升级需求时间.
    public readonly Int32 NeedBuildingLV;                   // 建造需要的建筑等级.

    /// <summary>
    /// 大 icon
    /// </summary>
    public string LargeIcon
    {
        get { return icon + "_Large"; }
    }
}
