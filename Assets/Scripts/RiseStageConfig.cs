/*
 * Rise-stage record for deployed heroes. It holds name, description, stage, config family, icon
 * and attribute rows, followed by the requirements to advance: card count, card level range, the
 * stage and number of arranged cells, money, conditions, and player and hero levels. It shares
 * name, desc, icon, Attribute and Money with RiseStageCellConfig but has no item cost rows.
 */
using System;
using YoukiaCore;

//上阵武将升阶物品消耗
[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员丙")]
public class RiseStageConfig : Config
{
    #region 配置格式
    public readonly string name;                    //名字
    public readonly string desc;                    //描述
    public readonly int stage;                   //物品阶级
    public readonly int mainType;               //属于哪种配置
    public readonly string icon;                    //图标
    public readonly String[][] Attribute;           //加成属性[2/3/无]限[攻击，绝技，绝技暴击，绝技防御，绝技免疫][小值，大值，是否绝对值]
    public readonly int NeedCard;                   //需求卡片数量
    public readonly int NeedCardLevel;              //需求卡片等级
    public readonly int NeedCardMaxLevel;           //需求卡片最高等级
    public readonly int NeedCardStage;              //需要布局的阶级
    public readonly int NeedCardStageCellCount;     //需要布局的数量
    public readonly int Money;                      //修复的钱币
    public readonly Int64[] Condition;              //条件
    public readonly int PlayerLevel;                //等级
    public readonly int HeroLevel;                  //将领等级
    #endregion

}
