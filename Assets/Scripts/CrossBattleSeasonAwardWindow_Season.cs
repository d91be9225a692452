/*
 * Drives the season page of the cross-battle award window. The constructor binds every child
 * widget by path under the root object and wires the buttons once. Each ShowView call fills the
 * end-time label and restarts the union and personal award scroll lists. Rows are filled through
 * callbacks that read the config lists stored by ShowView, so ShowView must run before any row is
 * drawn. The help overlay is shared by both lists, and the parent window is kept only so the
 * change button can switch to its round page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;

public class CrossBattleSeasonAwardWindow_Season
{
    /// <summary>
    /// Root of the page. Every GetChild path in InitComponent is relative to it, and ShowView and
    /// HideView toggle it.
    /// </summary>
    private GameObject m_objWgt;
    private CrossBattleSeasonAwardWindow m_parent;

    private Text m_txtEndTime;

    private AorButton m_btnChange;
    private AorButton m_btnUnionHelp;
    private MyScrollList m_scrollUnion;
    private AorButton m_btnPersonalHelp;
    private MyScrollList m_scrollPersonal;

    private GameObject m_objHelpPanel;
    private GameObject m_objHelpUnion;
    private GameObject m_objHelpPersonal;
    private AorButton m_btnHelpHide;

    /// <summary>
    /// Both lists are replaced on every ShowView call. The row callbacks index into them, so each
    /// list is stored before its scroll list is started with that list's Count.
    /// </summary>
    private List<CrossBattleSeasonUnionRankAwardConfig> m_nUnionAwardList;
    private List<CrossBattleSeasonPersonalRankAwardConfig> m_nPersonalAwardList;

    public CrossBattleSeasonAwardWindow_Season(GameObject obj, CrossBattleSeasonAwardWindow parent)
    {
        m_objWgt = obj;
        m_parent = parent;
        InitComponent();
    }

    private void InitComponent()
    {
        m_txtEndTime = GameUtils.GetChild<Text>(m_objWgt, "Txt_EndTime");

        m_scrollUnion = GameUtils.GetChild<MyScrollList>(m_objWgt, "UnionRank/RankScroll");
        m_scrollPersonal = GameUtils.GetChild<MyScrollList>(m_objWgt, "PersonalRank/RankScroll");

        m_objHelpPanel = GameUtils.GetChild(m_objWgt, "Help");
        m_objHelpUnion = GameUtils.GetChild(m_objWgt, "Help/Help_1");
        m_objHelpPersonal = GameUtils.GetChild(m_objWgt, "Help/Help_2");

        // This button sits on the same "Help" object as the overlay, so a click anywhere on the
        // open overlay hides it.
        m_btnHelpHide = GameUtils.GetChild<AorButton>(m_objWgt, "Help");
        m_btnHelpHide.onClick.AddListener(HideHelp);

        m_btnChange = GameUtils.GetChild<AorButton>(m_objWgt, "Btn_Change");
        m_btnChange.onClick.AddListener(OnBtnChangeClick);
        m_btnUnionHelp = GameUtils.GetChild<AorButton>(m_objWgt, "UnionRank/Btn_Info");
        m_btnUnionHelp.onClick.AddListener(ShowUnionHelp);
        m_btnPersonalHelp = GameUtils.GetChild<AorButton>(m_objWgt, "PersonalRank/Btn_Info");
        m_btnPersonalHelp.onClick.AddListener(ShowPersonalHelp);
    }
    public void ShowView()
    {
        m_objWgt.SetActive(true);

        long endTime = CrossBattleModel.Inst.GetCurSeasonDataEndTime();
        // The end time from the cross-battle model is formatted by GetTimeDescExtra and inserted
        // into the localized end-time string.
        m_txtEndTime.text = Lang.get("CrossBattleSeason_Award_EndTime", GameUtils.GetTimeDescExtra(endTime));

        m_nUnionAwardList = CrossBattleSeasonModel.Instance.GetSasonUnionRankAwardList();
        m_scrollUnion.StartUpdataDragInfo(m_nUnionAwardList.Count, RefreshSeasonUnionAwardItem, "TSUprefabs/CrossBattleView/CrossBattleSeasonWindow/CrossBattleSeasonAward_SeasonUnionItem");

        m_nPersonalAwardList = CrossBattleSeasonModel.Instance.GetSasonPersonalRankAwardList();
        m_scrollPersonal.StartUpdataDragInfo(m_nPersonalAwardList.Count, RefreshSeasonPersonalAwardItem, "TSUprefabs/CrossBattleView/CrossBattleSeasonWindow/CrossBattleSeasonAward_SeasonPersonalItem");
    }

    public void HideView()
    {
        m_objWgt.SetActive(false);
    }

    #region 数据处理
    /// <summary>
    /// Called by the union scroll list for each visible row. The index is expected to fall within
    /// the Count that ShowView passed for m_nUnionAwardList.
    /// </summary>
    private void RefreshSeasonUnionAwardItem(Transform trans, int index)
    {
        CrossBattleSeasonAward_SeasonUnionItem item = trans.GetComponent<CrossBattleSeasonAward_SeasonUnionItem>();
        item.UpdateView(m_nUnionAwardList[index]);
    }

    private void RefreshSeasonPersonalAwardItem(Transform trans, int index)
    {
        CrossBattleSeasonAward_SeasonPersonalItem item = trans.GetComponent<CrossBattleSeasonAward_SeasonPersonalItem>();
        item.UpdateView(m_nPersonalAwardList[index]);
    }
    #endregion

    #region 功能函数
    private void OnBtnChangeClick()
    {
        m_parent.ShowRoundWgt();
    }

    /// <summary>
    /// Both help texts share one panel. Showing one explicitly hides the other, so only the chosen
    /// explanation is visible.
    /// </summary>
    private void ShowUnionHelp()
    {
        m_objHelpPanel.SetActive(true);
        m_objHelpUnion.SetActive(true);
        m_objHelpPersonal.SetActive(false);
    }

    private void ShowPersonalHelp()
    {
        m_objHelpPanel.SetActive(true);
        m_objHelpUnion.SetActive(false);
        m_objHelpPersonal.SetActive(true);
    }

    /// <summary>
    /// Only the panel is hidden. The child visibility is left as it was and is set again by the
    /// next Show call.
    /// </summary>
    private void HideHelp()
    {
        m_objHelpPanel.SetActive(false);
    }
    #endregion
}
