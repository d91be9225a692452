/*
 * Row for one position: name, score line, award grid, token counts for occupying the capital and
 * for each day held, and award grids for each of three capitals.
 */
using YoukiaCore;


public class SociatySystemPositionConfig : Config {
    [ConfigCommentAttribute("职位名称")]
    public readonly string name;

    [ConfigCommentAttribute("分数段")]
    public readonly int ScoreLine;

    [ConfigCommentAttribute("职位奖励")]
    public readonly long[][] AwardArray;

    [ConfigCommentAttribute("占领洛阳奖励代币数量")]
    public readonly int occupyImperialCapitalAwardCoin;

    [ConfigCommentAttribute("占领每日奖励代币")]
    public readonly int occupyAwardCoinEveryDay;

    [ConfigCommentAttribute("占领国都魏国奖励")]
    public readonly long[][] occupyAwardWei;

    [ConfigCommentAttribute("占领国都蜀国奖励")]
    public readonly long[][] occupyAwardShu;

    [ConfigCommentAttribute("占领国都吴国奖励")]
    public readonly long[][] occupyAwardWu;


} // SociatySystemPositionConfig
