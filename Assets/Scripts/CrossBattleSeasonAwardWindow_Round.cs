/*
 * Fills the single-round award panel of the season award window. The constructor finds the widgets
 * and wires the change button, three help buttons and a help overlay. Each ShowView call activates
 * the panel and shows the current season's end time. It then loads three award lists from the
 * season model, for union rank, personal rank and personal score. Each list drives its own scroll
 * list built from the same item prefab, and each refresh callback reads its stored list by index
 * and calls the matching update method on the row. The help overlay shows one page at a time, and
 * clicking the overlay closes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CrossBattleSeasonAwardWindow_Round
{
    GameObject m_objWgt;
    Text m_txtEndTime;

    AorButton m_btnChange;

    AorButton m_btnUnionRankHelp;
    MyScrollList m_scrollUnionRank;

    AorButton m_btnPersonalRankHelp;
    MyScrollList m_scrollPersonalRank;

    AorButton m_btnPersonalScoreHelp;
    MyScrollList m_scrollPersonalScore;

    GameObject m_objHelpPanel;
    GameObject m_objHelpUnionRank;
    GameObject m_objHelpPersonalRank;
    GameObject m_objHelpPersonalScore;
    AorButton m_btnHelpHide;

    /// <summary>
    /// The lists are kept in fields so that the refresh callbacks index the same data whose Count
    /// set up the scroll lists.
    /// </summary>
    List<CrossBattleRoundUnionRankAwardConfig> m_nUnionRankList;
    List<CrossBattleRoundPerosonalRankAwardConfig> m_nPersonalRankList;
    List<CrossBattleRoundPersonalScoreAwrdConfig> m_nPersonalScoreList;

    CrossBattleSeasonAwardWindow m_parent;
    public CrossBattleSeasonAwardWindow_Round(GameObject obj, CrossBattleSeasonAwardWindow parent)
    {
        m_objWgt = obj;
        m_parent = parent;

        InitComponent();
    }

    void InitComponent()
    {
        m_txtEndTime = GameUtils.GetChild<Text>(m_objWgt, "Txt_EndTime");

        m_scrollUnionRank = GameUtils.GetChild<MyScrollList>(m_objWgt, "UnionRank/RankScroll");
        m_scrollPersonalRank = GameUtils.GetChild<MyScrollList>(m_objWgt, "PersonalRank/RankScroll");
        m_scrollPersonalScore = GameUtils.GetChild<MyScrollList>(m_objWgt, "PersonalScore/RankScroll");

        // The Help object is both the overlay container and, below, the button that hides it, so a
        // click anywhere on the overlay closes it.
        m_objHelpPanel = GameUtils.GetChild(m_objWgt, "Help");
        m_objHelpUnionRank = GameUtils.GetChild(m_objWgt, "Help/Help_1");
        m_objHelpPersonalRank = GameUtils.GetChild(m_objWgt, "Help/Help_2");
        m_objHelpPersonalScore = GameUtils.GetChild(m_objWgt, "Help/Help_3");
        m_btnHelpHide = GameUtils.GetChild<AorButton>(m_objWgt, "Help");
        m_btnHelpHide.onClick.AddListener(HideHelp);

        m_btnChange = GameUtils.GetChild<AorButton>(m_objWgt, "Btn_Change");
        m_btnChange.onClick.AddListener(OnBtnChangeClick);

        m_btnUnionRankHelp = GameUtils.GetChild<AorButton>(m_objWgt, "UnionRank/Btn_Info");
        m_btnUnionRankHelp.onClick.AddListener(ShowUnionRankHelp);

        m_btnPersonalRankHelp = GameUtils.GetChild<AorButton>(m_objWgt, "PersonalRank/Btn_Info");
        m_btnPersonalRankHelp.onClick.AddListener(ShowPersonalRankHelp);

        m_btnPersonalScoreHelp = GameUtils.GetChild<AorButton>(m_objWgt, "PersonalScore/Btn_Info");
        m_btnPersonalScoreHelp.onClick.AddListener(ShowPersonalScoreHelp);
    }

    public void ShowView()
    {
        m_objWgt.SetActive(true);
        // The current season's end time, passed through GetTimeDescExtra for display.
        long endtime = CrossBattleModel.Inst.GetCurSeasonDataEndTime();
        m_txtEndTime.text = Lang.get("CrossBattleSeason_Award_EndTime", GameUtils.GetTimeDescExtra(endtime));

        // The lists are fetched again on every ShowView, so each display uses the model's current
        // data.
        m_nUnionRankList = CrossBattleSeasonModel.Instance.GetRoundUnionRankAwardList();
        // All three scroll lists use the same row prefab; only the refresh callback decides which
        // update method fills it.
        m_scrollUnionRank.StartUpdataDragInfo(m_nUnionRankList.Count, RefreshSeasonUnionRankAwardItem, "TSUprefabs/CrossBattleView/CrossBattleSeasonWindow/CrossBattleSeasonAward_RoundAwardItem", 0);

        m_nPersonalRankList = CrossBattleSeasonModel.Instance.GetRoundPersonalRankAwardList();
        m_scrollPersonalRank.StartUpdataDragInfo(m_nPersonalRankList.Count, RefreshSeasonPersonalRankAwardItem, "TSUprefabs/CrossBattleView/CrossBattleSeasonWindow/CrossBattleSeasonAward_RoundAwardItem", 0);

        m_nPersonalScoreList = CrossBattleSeasonModel.Instance.GetRoundPersonalScoreAwardList();
        m_scrollPersonalScore.StartUpdataDragInfo(m_nPersonalScoreList.Count, RefreshSeasonPersonalScoreAwardItem, "TSUprefabs/CrossBattleView/CrossBattleSeasonWindow/CrossBattleSeasonAward_RoundAwardItem", 0);
    }

    public void HideView()
    {
        m_objWgt.SetActive(false);
    }

    /// <summary>
    /// Fills a union-rank row from m_nUnionRankList at the row's index.
    /// </summary>
    void RefreshSeasonUnionRankAwardItem(Transform trans, int index)
    {
        CrossBattleSeasonAward_RoundAwardItem item = trans.GetComponent<CrossBattleSeasonAward_RoundAwardItem>();
        item.UpdateRoundUnionRank(m_nUnionRankList[index]);
    }

    /// <summary>
    /// Fills a personal-rank row from m_nPersonalRankList at the row's index.
    /// </summary>
    void RefreshSeasonPersonalRankAwardItem(Transform trans, int index)
    {
        CrossBattleSeasonAward_RoundAwardItem item = trans.GetComponent<CrossBattleSeasonAward_RoundAwardItem>();
        item.UpdateRoundPersonalRank(m_nPersonalRankList[index]);
    }

    /// <summary>
    /// Fills a personal-score row from m_nPersonalScoreList at the row's index.
    /// </summary>
    void RefreshSeasonPersonalScoreAwardItem(Transform trans, int index)
    {
        CrossBattleSeasonAward_RoundAwardItem item = trans.GetComponent<CrossBattleSeasonAward_RoundAwardItem>();
        item.UpdateRoundPersonalScore(m_nPersonalScoreList[index]);
    }

    void OnBtnChangeClick()
    {
        // The parent sets its tag to the season panel, which shows that panel and hides this one.
        m_parent.ShowSeasonWgt();
    }

    /// <summary>
    /// Each help method opens the overlay and activates only its own page, so a page left active
    /// earlier never shows through.
    /// </summary>
    void ShowUnionRankHelp()
    {
        m_objHelpPanel.SetActive(true);
        m_objHelpUnionRank.SetActive(true);
        m_objHelpPersonalRank.SetActive(false);
        m_objHelpPersonalScore.SetActive(false);
    }
    void ShowPersonalRankHelp()
    {
        m_objHelpPanel.SetActive(true);
        m_objHelpUnionRank.SetActive(false);
        m_objHelpPersonalRank.SetActive(true);
        m_objHelpPersonalScore.SetActive(false);
    }
    void ShowPersonalScoreHelp()
    {
        m_objHelpPanel.SetActive(true);
        m_objHelpUnionRank.SetActive(false);
        m_objHelpPersonalRank.SetActive(false);
        m_objHelpPersonalScore.SetActive(true);
    }
    /// <summary>
    /// Only the overlay is hidden; page states are left as they are, because the next Show method
    /// resets all three.
    /// </summary>
    void HideHelp()
    {
        m_objHelpPanel.SetActive(false);
    }
}
