/*
 * Fills one row of the season union award list. The award goes through the brief-text formatter
 * and picture handler, while specialAward is copied into its label as plain text.
 */
using UnityEngine;
using YoukiaUnity.App;
using UnityEngine.UI;

public class CrossBattleSeasonAward_SeasonUnionItem : MonoSwitch
{
    private Text m_txtRank;
    private Text m_txtAward;
    private Text m_txtSpecialAward;
    public override void OnAwake()
    {
        base.OnAwake();
        GameObject obj = this.gameObject;
        m_txtRank = GameUtils.GetChild<Text>(obj, "Txt_Rank");
        m_txtAward = GameUtils.GetChild<Text>(obj, "Txt_Award");
        m_txtSpecialAward = GameUtils.GetChild<Text>(obj, "Txt_SpecialAward");
    }

    public void UpdateView(CrossBattleSeasonUnionRankAwardConfig config)
    {
        m_txtRank.text = config.rankDesc;
        string award = GameUtils.GetItemBriefTxtForConfig_NumAndName(config.award, 1);
        m_txtAward.text = award;
        BriefTextPicHandler.ShowLabel(m_txtAward, 1.0f);
        // Unlike the main award, specialAward is already a string and skips both the formatter and
        // ShowLabel.
        m_txtSpecialAward.text = config.specialAward;
    }
}
