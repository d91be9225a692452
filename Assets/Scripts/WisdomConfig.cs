/*
 * Wisdom record with level cap, name, icon, type, prerequisite arrays, description, a cost array,
 * an attribute bonus, a combat-power flag and a guide line list.
 */
using System;
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员甲", false)]
public class WisdomConfig : Config
{
    public readonly int maxLv;          //最大等级

    public readonly string name;        //名称
    public readonly string icon;        //图标
    public readonly int type;
    public readonly int[] preType;      //前置条件
    public readonly string[] preCondition;//前置类型
    public readonly string desc;        //描述
    public readonly int[] cost;
    public readonly Int64 attr;         //属性加成
    public readonly bool ifChangeFightValue;//是否影响战斗力
    public readonly string[] lineList;    //操作指引管理
}
