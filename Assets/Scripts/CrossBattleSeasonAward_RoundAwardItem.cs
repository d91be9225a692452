/*
 * Fills one row of the round award lists with a rank description and an award text. The three
 * update methods do identical work for three config types. Each copies rankDesc, builds the award
 * brief from config.award with argument 1, and passes the award label to
 * BriefTextPicHandler.ShowLabel at 1.0. The labels are bound in OnAwake, so updates must come
 * after it.
 */
using UnityEngine;
using YoukiaUnity.App;
using UnityEngine.UI;

public class CrossBattleSeasonAward_RoundAwardItem : MonoSwitch
{
    private Text m_txtRank;
    private Text m_txtAward;
    public override void OnAwake()
    {
        base.OnAwake();
        GameObject obj = this.gameObject;
        m_txtRank = GameUtils.GetChild<Text>(obj, "Txt_Rank");
        m_txtAward = GameUtils.GetChild<Text>(obj, "Txt_Award");
    }
    public void UpdateRoundUnionRank(CrossBattleRoundUnionRankAwardConfig config)
    {
        m_txtRank.text = config.rankDesc;
        string awardDesc = GameUtils.GetItemBriefTxtForConfig_NumAndName(config.award, 1);
        m_txtAward.text = awardDesc;
        // This runs after the text is assigned, so the handler works on the new award string
        // rather than the previous row's.
        BriefTextPicHandler.ShowLabel(m_txtAward, 1.0f);
    }

    public void UpdateRoundPersonalRank(CrossBattleRoundPerosonalRankAwardConfig config)
    {
        m_txtRank.text = config.rankDesc;
        string awardDesc = GameUtils.GetItemBriefTxtForConfig_NumAndName(config.award, 1);
        m_txtAward.text = awardDesc;
        BriefTextPicHandler.ShowLabel(m_txtAward, 1.0f);
    }

    public void UpdateRoundPersonalScore(CrossBattleRoundPersonalScoreAwrdConfig config)
    {
        m_txtRank.text = config.rankDesc;
        string awardDesc = GameUtils.GetItemBriefTxtForConfig_NumAndName(config.award, 1);
        m_txtAward.text = awardDesc;
        BriefTextPicHandler.ShowLabel(m_txtAward, 1.0f);
    }
}
