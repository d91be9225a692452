/*
 * Guild technology record with name, icon, attribute bonus, progress bonus strings, level limits
 * and a level cap. Donation cost arrays come in ByResource and ByRMB pairs, and so do the arrays
 * for the tech experience, contribution and guild coins each donation earns. It ends with level
 * experience and guild experience arrays.
 */
using System;
using YoukiaCore;

[Config(ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员庚", false)]
public class SociatySystemTecConfig : Config
{

    public readonly string name;        //名称
    public readonly string icon;        //图标
    public readonly long attr;          //属性加成
    public readonly String[] PercentGet;                //进度加成
    public readonly int[] LevelLimit;   //未捐献下一级会长达到等级限制
    public readonly int MaxLevel;       //非系统科技最大值
    public readonly int[] CostResource; //消耗资源系统科技经验
    public readonly int[] CostRMB;      //消耗元宝系统科技经验
    public readonly int[] getExpByResource;        //科技经验
    public readonly int[] getExpByRMB;             //科技经验
    public readonly int[] getContributionByResource;       //帮会贡献度
    public readonly int[] getContributionByRMB;            //帮会贡献度
    public readonly int[] getCoinByResource;       //捐献所得帮会银币数
    public readonly int[] getCoinByRMB;            //捐献所得帮会银币数
    public readonly int[] exp;             //等级科技经验
    public readonly int[] sociatyExp;      //帮会经验

}
