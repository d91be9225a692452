/*
 * Worship record with a description, an ingot cost and base yield rows held as a jagged int array.
 */
using System;
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员庚", false)]
public class WorshipConfig : Config
{
    [ConfigComment("描述")]
    public readonly string desc;
    [ConfigComment("消耗元宝")]
    public readonly Int64 cost;
    [ConfigComment("基础产量")]
    public readonly int[][] baseMount;
}
