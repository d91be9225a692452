/*
 * Drives a drop-down round picker inside the cross-battle rank window. The constructor finds the
 * child widgets, hooks up the header button, and sets the current round as the starting selection.
 * UpdateView makes sure there is one row per round up to the model's current round and relabels
 * each row. Clicking the header animates the list open or shut with a Y-scale tween. Picking a row
 * toggles the list again, stores the chosen round, relabels the header and reports the round to
 * the parent window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CrossBattleRankWindow_RoundSelect
{
    GameObject m_objWgt;
    CrossBattleRankWindow m_parent;

    Text m_txtCurRoundDesc;
    RectTransform m_rectArrow;
    RectTransform m_rectScroll;

    GameObject m_objTempRound;
    GameObject m_objGrid;
    RectTransform m_rectGrid;
    /// <summary>
    /// Row pool that only ever grows; UpdateView reuses existing rows by index and adds new ones
    /// when more rounds exist.
    /// </summary>
    List<SpecRoundItem> m_kRoundList = new List<SpecRoundItem>();

    AorButton m_btnShowDetail;
    /// <summary>
    /// Whether the list is open; it changes only in the tween completion callbacks, so during an
    /// animation it still holds the previous state.
    /// </summary>
    bool m_bShow;

    int m_nCurSeason;
    int m_nCurSelectRound;
    /// <summary>
    /// Duration in seconds shared by the list scale tween and the arrow rotation tween.
    /// </summary>
    float m_nAnimationTime = 0.5f;

    public CrossBattleRankWindow_RoundSelect(GameObject obj, CrossBattleRankWindow parent)
    {
        m_objWgt = obj;
        m_parent = parent;

        m_txtCurRoundDesc = GameUtils.GetChild<Text>(m_objWgt, "Item/Name");
        m_rectScroll = GameUtils.GetChild(m_objWgt, "Sv").GetComponent<RectTransform>();

        m_objTempRound = GameUtils.GetChild(m_objWgt, "Sv/Temp");
        m_objGrid = GameUtils.GetChild(m_objWgt, "Sv/Panel");
        m_rectGrid = m_objGrid.GetComponent<RectTransform>();

        m_btnShowDetail = GameUtils.GetChild<AorButton>(m_objWgt, "Item");
        m_btnShowDetail.onClick.AddListener(OnBtnShowDetailShowClick);
        m_rectArrow = GameUtils.GetChild(m_btnShowDetail.gameObject, "Arrow").GetComponent<RectTransform>();
        
        // The selection starts at the model's current round, so the header shows that round until
        // the user picks another.
        m_nCurSelectRound = CrossBattleModel.Inst.CurGroundOrder;
    }

    public void UpdateView()
    {
        m_nCurSeason = CrossBattleModel.Inst.CurSeasonOrder;

        // Example: with CurGroundOrder 3, rows 0, 1 and 2 are shown as rounds 1, 2 and 3, because
        // rows are 0-based and rounds are 1-based.
        for (int i = 0, count = CrossBattleModel.Inst.CurGroundOrder; i < count; i++)
        {
            // A row is built from the template only when none exists at this index yet, so
            // listeners are never added twice to a reused row.
            if (m_kRoundList.Count <= i)
            {
                GameObject objTemp = GameUtils.addChild(m_objTempRound, m_objGrid.transform);
                SpecRoundItem obj = new SpecRoundItem(objTemp, this);
                m_kRoundList.Add(obj);
            }
            m_kRoundList[i].UpdateRound(m_nCurSeason, i + 1);
        }

        m_txtCurRoundDesc.text = Lang.get("CrossBattleRank_RoundDesc", m_nCurSeason, m_nCurSelectRound);
        // Waits one frame so the grid layout has updated its height before the scroll area is
        // resized to match it.
        GameUtils.DelayFrameExcute(1, () => { m_rectScroll.sizeDelta = new Vector2(m_rectScroll.sizeDelta.x, m_rectGrid.sizeDelta.y); });
    }

    void OnBtnShowDetailShowClick()
    {
        if (m_bShow)
        {
            // The header and every row are disabled until the tween completes, so a second toggle
            // cannot start mid-animation and leave m_bShow out of step with the visible state.
            SetEnableClick(false);
            m_rectScroll.DOScaleY(0f, m_nAnimationTime).OnComplete(() => 
            {
                SetEnableClick(true);
                m_bShow = false;
            });
            // The arrow turns to -90 degrees when closing and to 90 degrees when opening.
            m_rectArrow.DORotate(new Vector3(0f, 0f, -90), m_nAnimationTime);
        }
        else
        {
            m_objWgt.transform.SetAsLastSibling();//置顶，防止被当前层级的“防止点击UI”按钮遮挡
            SetEnableClick(false);
            m_rectScroll.DOScaleY(1f, m_nAnimationTime).OnComplete(() =>
            {
                SetEnableClick(true);
                m_bShow = true;
            });
            m_rectArrow.DORotate(new Vector3(0f, 0f, 90), m_nAnimationTime);
        }
    }

    /// <summary>
    /// Sets the header and every row that currently exists to the same clickable state.
    /// </summary>
    void SetEnableClick(bool bEnable)
    {
        m_btnShowDetail.interactable = bEnable;
        for (int i = 0; i < m_kRoundList.Count; i++)
        {
            m_kRoundList[i].SetEnableClick(bEnable);
        }
    }

    //选择回合
    void OnBtnRoundClick(int round)
    {
        // This reuses the header toggle, so an open list closes and clicks stay locked until that
        // tween ends.
        OnBtnShowDetailShowClick();
        m_nCurSelectRound = round;
        m_txtCurRoundDesc.text = Lang.get("CrossBattleRank_RoundDesc", m_nCurSeason, m_nCurSelectRound);

        // The parent receives the 1-based round number.
        m_parent.UpdateSelectRound(m_nCurSelectRound);
    }

    /// <summary>
    /// One row in the list; it keeps its season and round so that a click can report which round it
    /// stands for.
    /// </summary>
    class SpecRoundItem
    {
        GameObject m_objItem;
        CrossBattleRankWindow_RoundSelect m_parent;
        AorButton m_btnItem;
        Text m_txtDesc;
        int m_nCurSeason;
        int m_nCurRound;

        public SpecRoundItem(GameObject obj, CrossBattleRankWindow_RoundSelect parent)
        {
            m_objItem = obj;
            m_parent = parent;
            m_btnItem = m_objItem.GetComponent<AorButton>();
            m_btnItem.onClick.AddListener(OnBtnItemClick);
            m_txtDesc = GameUtils.GetChild<Text>(m_objItem, "Name");
        }

        public void UpdateRound(int season, int round)
        {
            m_nCurSeason = season;
            m_nCurRound = round;

            m_txtDesc.text = Lang.get("CrossBattleRank_RoundDesc", m_nCurSeason, m_nCurRound);
        }

        public void SetEnableClick(bool enableClick)
        {
            m_btnItem.interactable = enableClick;
        }

        void OnBtnItemClick()
        {
            // Sends the round stored by the last UpdateRound call, not the row index.
            m_parent.OnBtnRoundClick(m_nCurRound);
        }
    }
}
