/*
 * Holds one wounded-soldier row: the total cap, the per-treatment cap, and per-soldier recovery
 * costs for normal and cross-server play.
 */
using YoukiaCore;

public class InvalidesConfig : Config
{
	[ConfigCommentAttribute("伤兵数量上限")]
	public readonly int countLimit;

    [ConfigCommentAttribute("单次恢复伤兵上限")]
	public readonly int treatOnceLimit;

    [ConfigCommentAttribute("单兵恢复消耗")]
    public readonly long[][] treatOnceCost;

    [ConfigCommentAttribute("单兵恢复消耗(在跨服)")]
    public readonly long[][] treatOnceCostInCross;
}
