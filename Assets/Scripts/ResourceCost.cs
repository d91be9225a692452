/*
 * Resource cost record with a description and cost item rows stored as string arrays.
 */
using System;
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员丙", false)]
public class ResourceCost : Config
{ 
    public readonly string desc;                    //描述

    public readonly String[][] ResourceS;           //消耗的物品列表
}
