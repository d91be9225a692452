/*
 * Weapon factory record: item fields plus how many weapons it can make and how many it can
 * promote.
 */
using System;
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员乙", false)]
public class WeaponFactoryConfig : ItemConfig
{
    public readonly Int32       CanMakeNum;         // 允许制作武器数量.
    public readonly Int32       CanPromoteNum;      // 允许提升武器数量.
}
