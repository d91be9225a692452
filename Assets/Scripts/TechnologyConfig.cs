/*
 * Technology record with name, description, icon, building group type, level requirements and
 * upgrade times, upgrade cost, level description, an attribute bonus, a combat-power flag and the
 * level cap maxLv.
 */
using System;
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员庚", false)]
public class TechnologyConfig : Config
{
    public readonly string name;        //名称
    public readonly string desc;        //描述
    public readonly string icon;        //图标
    public readonly int type;           //科技锁所在的家族/门派建筑编号：0是登堂入室 1是蜀魏吴
    public readonly int[] lvLimit;      //升级等级需求     
    public readonly Int64 cost;         //升级铜钱消耗     
    public readonly int[] time;         //升级时间     
    public readonly string lvDesc;      //等级描述
    public readonly Int64 attr;         //属性加成
    public readonly bool ifChangeFightValue;//是否影响战斗力
    public readonly int maxLv;          //最大等级
}
