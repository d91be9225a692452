using YoukiaCore;
using UnityEngine;


/// <summary>
/// 地图漂浮界面
/// </summary>
public class MapFloatingUIConfig : Config
{
    /// <summary>
    /// 描述
    /// </summary>
    [ConfigComment("描述")]
    public readonly string desc;

    /// <summary>
    /// 地块标签
    /// </summary>
    [ConfigComment("地块标签")]
    public readonly int[] tag;

    /// <summary>
    /// 旗帜
    /// </summary>
    [ConfigComment("旗帜")]
    public readonly int[] flag;

    /// <summary>
    /// 名称
    /// </summary>
    [ConfigComment("名称")]
    public readonly int[] name;

    /// <summary>
    /// 等级
    /// </summary>
    [ConfigComment("等级")]
    public readonly int[] lv;

    /// <summary>
    /// 国家
    /// </summary>
    [ConfigComment("国家")]
    public readonly int[] country;

    /// <summary>
    /// 官职
    /// </summary>
    [ConfigComment("官职")]
    public readonly int[] chamberlain;

    /// <summary>
    /// 军团
    /// </summary>
    [ConfigComment("军团")]
    public readonly int[] armyGroup;

    /// <summary>
    /// 任务指定怪特效节点
    /// </summary>
    [ConfigComment("任务指定怪特效节点")]
    public readonly int[] mark;

    /// <summary>
    /// 进度条
    /// </summary>
    [ConfigComment("进度条")]
    public readonly int[] silder;

    /// <summary>
    /// 状态
    /// </summary>
    [ConfigComment("状态")]
    public readonly int[] state;

    /// <summary>
    /// 国家
    /// </summary>
    [ConfigComment("国家")]
    public readonly int[] cubes;
}
