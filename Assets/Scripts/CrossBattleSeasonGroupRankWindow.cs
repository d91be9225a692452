/*
 * Shows the cross-battle season ranking for either individual players or unions, chosen once from
 * the window's start arguments. Initialization finds the child UI, builds one button per season up
 * to the current one, then calls UpdateView, which requests rank data from CrossBattleSeasonModel.
 * The reply is stored in m_nCurRankData, which the scroll list's item callbacks index into. Season
 * clicks and the union-member toggle change state and call UpdateView again. ShowScoreInfo fetches
 * per-round scores for a uid and shows them in the ScoreInfoPanel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using UnityEngine.CrossPlatform;
using UnityEngine.UI;

public class CrossBattleSeasonGroupRankWindow : GuiTreeController
{
    /// <summary>
    /// Only one of the union and personal sections is active at a time; UpdateUnionInfo and
    /// UpdatePersonalInfo switch between them.
    /// </summary>
    private GameObject m_objUnionRank;
    private MyScrollList m_scrollUnion;
    private Text m_txtUnionRank;
    private AorButton m_btnUnionHelp;

    private GameObject m_objPersonalRank;
    private MyScrollList m_scrollPersonal;
    private Text m_txtPersonalRank;
    private GameObject m_objPersonalTip;
    private Toggle m_togShowUnionMember;
    private AorButton m_btnPersonalHelp;

    private GameObject m_objGrid;
    private GameObject m_objSeasonTemp;
    /// <summary>
    /// Kept across InitSeasonList calls so button objects are reused; entry i holds season
    /// CurSeasonOrder - i.
    /// </summary>
    private List<SpecSeasonItem> m_kSpecSeasonItem = new List<SpecSeasonItem>();
    private ScoreInfoPanel m_kScore;

    /// <summary>
    /// Season whose ranking is requested and shown; it starts at the current season.
    /// </summary>
    private int m_nSelectSeason;

    private CrossBattleRankSourceType m_nSourceType;
    /// <summary>
    /// Most recent rank reply. The Refresh*Item callbacks index its lists, and StartUpdataDragInfo
    /// is called only after this is assigned inside each reply callback.
    /// </summary>
    private CrossBattleSeasonData m_nCurRankData;
    /// <summary>
    /// Starts false, so the personal view first lists all players rather than only union members.
    /// </summary>
    private bool m_bIsOnlyShowUnionMember;

    #region 初始化界面
    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter)
        {
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Window#").GetComponent<RectTransform>());
        }
    }

    protected override void Initialization() 
    {
        base.Initialization();
        InitComponent();
        // args[0] must hold a CrossBattleRankSourceType value, since it is unboxed straight to
        // that enum.
        object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.CrossBattleSeasonGroupRankWindow);
        m_nSourceType = (CrossBattleRankSourceType)args[0];
        m_nSelectSeason = CrossBattleModel.Inst.CurSeasonOrder;
        // InitComponent must run first because InitSeasonList clones m_objSeasonTemp under
        // m_objGrid, and UpdateView needs m_nSelectSeason already set.
        InitSeasonList();
        UpdateView();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    private void InitComponent()
    {
        GameObject m_root = GameUtils.GetChild(gameObject, "Window#/Panel");

        m_objUnionRank = GameUtils.GetChild(m_root, "Union");
        m_scrollUnion = GameUtils.GetChild<MyScrollList>(m_objUnionRank, "RankScroll");
        m_txtUnionRank = GameUtils.GetChild<Text>(m_objUnionRank, "Txt_Rank");
        m_btnUnionHelp= GameUtils.GetChild<AorButton>(m_objUnionRank, "Btn_Info");
        m_btnUnionHelp.onClick.AddListener(OnBtnUnionHelpClick);

        m_objPersonalRank = GameUtils.GetChild(m_root, "Personal");
        m_objPersonalTip= GameUtils.GetChild(m_objPersonalRank, "Txt_Tip");
        m_scrollPersonal = GameUtils.GetChild<MyScrollList>(m_objPersonalRank, "RankScroll");
        m_txtPersonalRank = GameUtils.GetChild<Text>(m_objPersonalRank, "Txt_Rank");
        m_togShowUnionMember = GameUtils.GetChild<Toggle>(m_objPersonalRank, "Tog_ShowUnionMember");
        m_togShowUnionMember.onValueChanged.AddListener(OnTogChange);
        m_btnPersonalHelp = GameUtils.GetChild<AorButton>(m_objPersonalRank, "Btn_Info");
        m_btnPersonalHelp.onClick.AddListener(OnBtnPerosonalHelpClick);

        m_objGrid = GameUtils.GetChild(m_root, "SeasonScroll/Panel");
        m_objSeasonTemp = GameUtils.GetChild(m_objGrid, "SeasonItem");

        AorButton btnClose = GameUtils.GetChild<AorButton>(m_root, "closeBtn");
        btnClose.onClick.AddListener(OnBtnCloseClick);

        GameObject scoreRoot = GameUtils.GetChild(m_root, "Score");

        // The panel looks up its three round rows under the Score object and hooks its own hide
        // click.
        m_kScore = new ScoreInfoPanel(scoreRoot);
    }

    private void UpdateView()
    {
        // Past seasons always request round order 3; the selected current season requests
        // CurGroundOrder instead. For example, with current season 3, selecting season 2 sends 3,
        // and selecting season 3 sends CurGroundOrder.
        int showction = 3;
        if (m_nSelectSeason == CrossBattleModel.Inst.CurSeasonOrder)
        {
            showction = CrossBattleModel.Inst.CurGroundOrder;
        }

        if (m_nSourceType == CrossBattleRankSourceType.Person)
        {
            // Section visibility changes at once, while the rank text and list change only when
            // the reply callback runs.
            UpdatePersonalInfo();
            CrossBattleSeasonModel.Instance.GetCrossBattleSeasonPersonRankList(CrossBattleRankType.Score, m_nSelectSeason, showction, m_bIsOnlyShowUnionMember, (CrossBattleSeasonData data) =>
            {
                m_nCurRankData = data;

                // The toggle chooses which rank field is shown; a rank of zero or below shows the
                // not-ranked text.
                int nRank = m_bIsOnlyShowUnionMember ? m_nCurRankData.UnionMemberRank : m_nCurRankData.PersonalRank;
                if (nRank > 0)
                    m_txtPersonalRank.text = nRank.ToString();
                else
                    m_txtPersonalRank.text = Lang.get("CrossBattleSeason_NotRank");

                // The item count and the refresh callback must come from the same list, or the
                // callback would index past the end of the other list.
                if (!m_bIsOnlyShowUnionMember)
                    m_scrollPersonal.StartUpdataDragInfo(m_nCurRankData.PersonalRankList.Count, RefreshPersonalItem, "TSUprefabs/CrossBattleView/CrossBattleSeasonWindow/CrossBattleSeasonGroupRankItem");
                else
                    m_scrollPersonal.StartUpdataDragInfo(m_nCurRankData.UnionMemberRankList.Count, RefreshUnionMemberItem, "TSUprefabs/CrossBattleView/CrossBattleSeasonWindow/CrossBattleSeasonGroupRankItem");
            });
        }
        else
        {
            UpdateUnionInfo();
            CrossBattleSeasonModel.Instance.GetCrossBattleSeasonUnionRankList(CrossBattleRankType.Score, m_nSelectSeason, showction, (CrossBattleSeasonData data) =>
            {
                m_nCurRankData = data;
                // A union rank of zero or below is shown as not ranked.
                if (m_nCurRankData.UnionRank > 0)
                    m_txtUnionRank.text = m_nCurRankData.UnionRank.ToString();
                else
                    m_txtUnionRank.text = Lang.get("CrossBattleSeason_NotRank");

                m_scrollUnion.StartUpdataDragInfo(m_nCurRankData.UnionRankList.Count, RefreshUnionItem, "TSUprefabs/CrossBattleView/CrossBattleSeasonWindow/CrossBattleSeasonGroupRankItem");
            });
        }

    }

    private void ShowScoreInfo(string uid)
    {
        // The callback reads m_nSelectSeason when the reply arrives, not when the request is sent.
        CrossBattleSeasonModel.Instance.SendGetSingleScoreByUid(m_nSourceType, m_nSelectSeason, uid, (List<int> scoreList) => {
            m_kScore.ShowWgt(m_nSelectSeason, scoreList);
        });
    }

    private void InitSeasonList()
    {
        // Buttons are filled newest first. With current season 3, i = 0, 1, 2 gives seasons 3, 2,
        // 1. A current season of 0 or less creates no buttons.
        int cutSeason = CrossBattleModel.Inst.CurSeasonOrder;
        for (int i = 0; i < cutSeason; i++)
        {

            int season = cutSeason - i;
            // A new button is cloned only when no existing item covers index i.
            if (m_kSpecSeasonItem.Count <= i)
            {
                GameObject itemObj = GameUtils.addChild(m_objSeasonTemp, m_objGrid.transform);
                SpecSeasonItem specItem = new SpecSeasonItem(itemObj, this);
                m_kSpecSeasonItem.Add(specItem);
            }
            m_kSpecSeasonItem[i].UpdateData(season);
        }
    }
    #endregion

    private void UpdateUnionInfo()
    {
        m_objPersonalRank.SetActive(false);
        m_objUnionRank.SetActive(true);
    }

    private void UpdatePersonalInfo()
    {
        m_objPersonalRank.SetActive(true);
        m_objUnionRank.SetActive(false);
        // The tip is shown only in all-players mode.
        m_objPersonalTip.SetActive(!m_bIsOnlyShowUnionMember);
    }

    private void OnTogChange(bool value)
    {
        // Each toggle change sends a new rank request with the new filter.
        m_bIsOnlyShowUnionMember = value;
        UpdateView();
    }

    private void OnItemClick(int season)
    {
        for (int i = 0; i < m_kSpecSeasonItem.Count; i++)
        {
            // Only the item whose season equals the clicked season is marked selected. The End and
            // Fighting labels set by UpdateData stay as they were.
            m_kSpecSeasonItem[i].UpdateSelectState((season == m_kSpecSeasonItem[i].m_nCurSeason));
        }

        m_nSelectSeason = season;
        UpdateView();
    }

    #region 数据更新
    private void RefreshPersonalItem(Transform obj, int index)
    {
        CrossBattleSeasonGroupRank_Item item = obj.GetComponent<CrossBattleSeasonGroupRank_Item>();
        // The index comes from the scroll list and stays below the count passed to
        // StartUpdataDragInfo in UpdateView.
        item.UpdatePersonalRankItem(m_nCurRankData.PersonalRankList[index], ShowScoreInfo);
    }

    private void RefreshUnionMemberItem(Transform obj, int index)
    {
        CrossBattleSeasonGroupRank_Item item = obj.GetComponent<CrossBattleSeasonGroupRank_Item>();
        item.UpdateUnionMemberRankItem(m_nCurRankData.UnionMemberRankList[index], ShowScoreInfo);
    }
    private void RefreshUnionItem(Transform obj, int index)
    {
        CrossBattleSeasonGroupRank_Item item = obj.GetComponent<CrossBattleSeasonGroupRank_Item>();
        item.UpdateUnionRankItem(m_nCurRankData.UnionRankList[index], ShowScoreInfo);
    }
    #endregion

    private void OnBtnUnionHelpClick()
    {
        // The union help button shows the round scores of the player's own union.
        ShowScoreInfo(SociatySystemModel.Inst.GetMySociatyUid());
    }

    private void OnBtnPerosonalHelpClick()
    {
        // The personal help button shows the player's own round scores.
        ShowScoreInfo(PlayerModel.Inst.Uid);
    }

    private void OnBtnCloseClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.CrossBattleSeasonGroupRankWindow);
    }

    /// <summary>
    /// A season button that can show a selected or unselected look and an End or Fighting label,
    /// and reports clicks back to the window.
    /// </summary>
    private class SpecSeasonItem
    {
        private GameObject m_objItem;
        private CrossBattleSeasonGroupRankWindow m_parent;

        private GameObject m_objSelect;
        private Text m_txtSeasonSelect;

        private GameObject m_objUnSelect;
        private Text m_txtSeasonUnSelect;

        private GameObject m_objFighting;
        private GameObject m_objEnd;

        public int m_nCurSeason;
        public SpecSeasonItem(GameObject obj, CrossBattleSeasonGroupRankWindow parent)
        {
            m_objItem = obj;
            m_parent = parent;

            m_objSelect = GameUtils.GetChild(m_objItem, "Select");
            m_txtSeasonSelect = GameUtils.GetChild<Text>(m_objItem, "Select/Text");

            m_objUnSelect = GameUtils.GetChild(m_objItem, "UnSelect");
            m_txtSeasonUnSelect = GameUtils.GetChild<Text>(m_objItem, "UnSelect/Text");

            m_objFighting = GameUtils.GetChild(m_objItem, "Txt_Fighting");
            m_objEnd = GameUtils.GetChild(m_objItem, "Txt_End");

            AorButton btnClick = m_objItem.GetComponent<AorButton>();
            // A click forwards this item's m_nCurSeason to the window's OnItemClick.
            btnClick.onClick.AddListener(OnItemClick);
        }

        public void UpdateData(int season)
        {
            m_nCurSeason = season;
            m_txtSeasonSelect.text = Lang.get("CrossBattleSeason_SeasonDesc", season);
            m_txtSeasonUnSelect.text = Lang.get("CrossBattleSeason_SeasonDesc", season);

            // Earlier seasons start unselected with the End label. The current season starts
            // selected with the Fighting label, matching m_nSelectSeason's initial value.
            if (season < CrossBattleModel.Inst.CurSeasonOrder)
            {
                m_objSelect.SetActive(false);
                m_objUnSelect.SetActive(true);
                m_objFighting.SetActive(false);
                m_objEnd.SetActive(true);
            }
            else
            {
                m_objSelect.SetActive(true);
                m_objUnSelect.SetActive(false);
                m_objFighting.SetActive(true);
                m_objEnd.SetActive(false);
            }
        }

        private void OnItemClick()
        {
            m_parent.OnItemClick(m_nCurSeason);
        }

        public void UpdateSelectState(bool bSelect)
        {
            if (!bSelect)
            {
                m_objSelect.SetActive(false);
                m_objUnSelect.SetActive(true);
            }
            else
            {
                m_objSelect.SetActive(true);
                m_objUnSelect.SetActive(false);
            }
        }
    }

    /// <summary>
    /// A popup of three round rows, filled by ShowWgt and hidden by clicking the popup's own
    /// button.
    /// </summary>
    private class ScoreInfoPanel
    {
        private GameObject m_objWgt;

        private List<SpecRoundItem> m_kRoundList = new List<SpecRoundItem>();
        public ScoreInfoPanel(GameObject objItem)
        {
            m_objWgt = objItem;

            // Rows are found by name, Round_1 to Round_3, so list index i is round i + 1.
            for (int i = 0; i < 3; i++)
            {
                GameObject roundItem = GameUtils.GetChild(m_objWgt, "BG/Panel/Round_" + (i + 1));
                SpecRoundItem round = new SpecRoundItem(roundItem);
                m_kRoundList.Add(round);
            }

            AorButton btnHide = m_objWgt.GetComponent<AorButton>();
            btnHide.onClick.AddListener(HideWgt);
        }
        public void ShowWgt(int season, List<int> scoreList)
        {
            m_objWgt.SetActive(true);

            // Missing scores are shown as 0. For example, a two-item scoreList fills rounds 1 and
            // 2 and shows 0 for round 3.
            for (int i = 0; i < 3; i++)
            {
                if (scoreList.Count > i)
                    m_kRoundList[i].UpdateData((i+1), season, scoreList[i]);
                else
                    m_kRoundList[i].UpdateData((i+1), season, 0);
            }
        }

        private void HideWgt()
        {
            m_objWgt.SetActive(false);
        }

        /// <summary>
        /// One round row with a round label, a score value, and one of three state labels.
        /// </summary>
        private class SpecRoundItem
        {
            private Text m_txtRound;
            private GameObject m_objEnd;
            private GameObject m_objPrepare;
            private GameObject m_objFighting;
            private Text m_txtValue;
            public SpecRoundItem(GameObject objItem)
            {
                m_txtRound = GameUtils.GetChild<Text>(objItem, "Txt_Round");
                m_objEnd = GameUtils.GetChild(objItem, "Txt_State_End");
                m_objPrepare = GameUtils.GetChild(objItem, "Txt_State_Prepare");
                m_objFighting = GameUtils.GetChild(objItem, "Txt_State_Fighting");
                m_txtValue = GameUtils.GetChild<Text>(objItem, "Txt_Value");
            }

            public void UpdateData(int round, int season, int value)
            {
                // The round number is turned into a Chinese numeral text before it is formatted
                // into the label.
                m_txtRound.text = Lang.get("CrossBattleSeason_RoundDesc", GameUtils.GetChineseNumDesc(round));
                m_txtValue.text = value.ToString();

                // For an earlier season, every round shows End. For the current season, each round
                // is compared with CurGroundOrder. With CurGroundOrder 2, round 1 shows End, round
                // 2 shows Fighting and round 3 shows Prepare.
                if (season < CrossBattleModel.Inst.CurSeasonOrder)
                {
                    m_objEnd.SetActive(true);
                    m_objPrepare.SetActive(false);
                    m_objFighting.SetActive(false);
                }
                else
                {

                    m_objEnd.SetActive(round < CrossBattleModel.Inst.CurGroundOrder);
                    m_objFighting.SetActive(round == CrossBattleModel.Inst.CurGroundOrder);
                    m_objPrepare.SetActive(round > CrossBattleModel.Inst.CurGroundOrder);
                }
            }
        }
    }
}
