/*
 * Fills one row of the season personal award list. It shows the rank description plus two award
 * labels, one built from award and one from addAward, and each label goes through
 * BriefTextPicHandler after its text is set.
 */
using UnityEngine;
using YoukiaUnity.App;
using UnityEngine.UI;

public class CrossBattleSeasonAward_SeasonPersonalItem : MonoSwitch
{
    private Text m_txtRank;
    private Text m_txtAward;
    private Text m_txtAward_2;

    public override void OnAwake()
    {
        base.OnAwake();
        GameObject obj = this.gameObject;
        m_txtRank = GameUtils.GetChild<Text>(obj, "Txt_Rank");
        m_txtAward = GameUtils.GetChild<Text>(obj, "Txt_Award");
        m_txtAward_2 = GameUtils.GetChild<Text>(obj, "Txt_Award_2");
    }

    public void UpdateView(CrossBattleSeasonPersonalRankAwardConfig config)
    {
        m_txtRank.text = config.rankDesc;

        string award = GameUtils.GetItemBriefTxtForConfig_NumAndName(config.award, 1);
        m_txtAward.text = award;
        BriefTextPicHandler.ShowLabel(m_txtAward, 1.0f);

        // The extra award goes through the same brief-text path as the main award but is written
        // to its own label.
        string addAward = GameUtils.GetItemBriefTxtForConfig_NumAndName(config.addAward, 1);
        m_txtAward_2.text = addAward;
        BriefTextPicHandler.ShowLabel(m_txtAward_2, 1.0f);
    }
}
