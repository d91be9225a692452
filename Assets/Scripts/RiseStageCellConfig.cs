/*
 * Stage-cell record with name, description, icon, attribute bonus rows, a money amount and item
 * cost rows.
 */
using System;
using YoukiaCore;

//上阵武将升阶物品消耗
[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员丙")]
public class RiseStageCellConfig : Config
{
    #region 配置格式
    public readonly string name;                    //名字
    public readonly string desc;                    //描述
    public readonly string icon;                    //图标
    public readonly String[][] Attribute;           //加成属性[2/3/无]限[攻击，绝技，绝技暴击，绝技防御，绝技免疫][小值，大值，是否绝对值]
    public readonly int Money;                      //修复的钱币
    /// <summary>
    /// Each inner Int64 array is one cost entry.
    /// </summary>
    public readonly Int64[][] CostPropArray;
    #endregion

}
