/*
 * Strategy record registered under the strategy system path rather than the dynamic release path:
 * name, description, icon, level gates, upgrade cost, upgrade times, level description with its
 * values, and a UI effect.
 */
using System;
using YoukiaCore;

[Config(ConfigPath.STRATEGY_SYSTEM_PATH, "配置员庚", false)]
public class StrategyConfig : Config
{
    public readonly string name;        //名称
    public readonly string desc;        //描述
    public readonly string icon;        //图标

    public readonly int[] lvLimit;      //开启需求等级
    public readonly Int64 cost;         //升级铜钱消耗
    public readonly int[] time;         //升级时间

    public readonly string lvDesc;      //等级描述
    public readonly String[][] lvDescValue;        //等级描述数值
    public readonly string uiEffect;    //UI特效
}
