/*
 * Holds one synthesis recipe row: its type, the item arrays it consumes, its time cost, the level
 * it requires and the cap on one batch.
 */
using YoukiaCore;

public class CompoundConfig : Config
{
    public readonly int type;
    [ConfigCommentAttribute("合成消耗道具")]
	public readonly long[][] CostPropArray;

    [ConfigCommentAttribute("合成消耗时间")]
	public readonly int CostTime;

    [ConfigCommentAttribute("合成需要等级要求，根据策划要求对应不用unit等级")]
    public readonly int NeedLV;

    [ConfigCommentAttribute("单次合成最大数")]
    public readonly int onceNumLimit;
}
