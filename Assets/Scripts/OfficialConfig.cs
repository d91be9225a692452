/*
 * Official rank record with name, icon, required level and merit, seat limit, hourly merit
 * deduction, daily and one-time reward rows, an attribute bonus, a combat-power flag and a spy
 * assignment count.
 */
using YoukiaCore;

[Config( ConfigPath.DYNAMIC_RELEASECONFIG_PATH, "配置员甲", false )]
public class OfficialConfig : Config
{
    public readonly string name;            //官职名字
    public readonly string icon;            //ico
    public readonly int needLv;             //所需等级
    public readonly int needFeat;           //需要功勋
    public readonly int maxNum;             //最大人数
    public readonly int subFeat;            //每小时扣除的功勋值
    public readonly long[][] award;         //每天结算的物品奖励
    public readonly long[][] firstAward;    //一次性物品奖励
    public readonly long attr;              //属性加成
    public readonly bool ifChangeFightValue;//是否影响战力
    public readonly int assignOrCancelSpyNum;//任命或取消间谍影响人数
}
