/*
 * Holds one barracks row: the total soldier cap, the cap per recruit batch, and per-soldier
 * recruit costs for normal and cross-server play.
 */
using YoukiaCore;

public class BarracksConfig : Config
{
	[ConfigCommentAttribute("士兵数量上限")]
	public readonly int countLimit;

    [ConfigCommentAttribute("单次招募士兵上限")]
	public readonly int recruitOnceLimit;

    [ConfigCommentAttribute("单兵招募消耗")]
    public readonly long[][] recruitOnceCost;

    [ConfigCommentAttribute("单兵招募消耗(跨服)")]
    public readonly long[][] recruitOnceCostInCross;
}
