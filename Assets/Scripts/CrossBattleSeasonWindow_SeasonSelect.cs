/*
 * Drives a collapsible dropdown for picking a season, with one entry for each season from 1 up to
 * the model's current season, cloned from a template under a grid. The header button opens or
 * closes the list by tweening the scroll area's Y scale and rotating an arrow. Clicking an entry
 * closes the list, updates the header text and passes the season to the parent window's
 * UpdateSelectSeason. The header and entries are non-interactive for the length of each tween and
 * are re-enabled when it completes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using YoukiaUnity.App;

public class CrossBattleSeasonWindow_SeasonSelect
{
    GameObject m_objWgt;
    CrossBattleSeasonWindow m_parent;
    Text m_txtCurRoundDesc;

    RectTransform m_rectArrow;

    RectTransform m_rectScroll;
    GameObject m_objTempRound;
    GameObject m_objGrid;
    RectTransform m_rectGrid;
    AorButton m_btnShowDetail;
    /// <summary>
    /// Becomes true or false only when the scale tween completes, not when the header is clicked.
    /// </summary>
    bool m_bShow = false;
    List<SpecRoundItem> m_kRoundList = new List<SpecRoundItem>();
    int m_nCurSeason = 0;
    /// <summary>
    /// Duration in seconds shared by the scroll scale tween and the arrow rotation.
    /// </summary>
    float m_nAnimationTime = 0.5f;
    public CrossBattleSeasonWindow_SeasonSelect(GameObject obj, CrossBattleSeasonWindow parent)
    {
        m_objWgt = obj;
        m_parent = parent;
        m_txtCurRoundDesc = GameUtils.GetChild<Text>(m_objWgt, "Item/Name");
        m_rectScroll = GameUtils.GetChild(m_objWgt, "Sv").GetComponent<RectTransform>();
        m_objTempRound = GameUtils.GetChild(m_objWgt, "Sv/Item");
        m_objGrid = GameUtils.GetChild(m_objWgt, "Sv/Panel");
        m_rectGrid = m_objGrid.GetComponent<RectTransform>();
        m_btnShowDetail = GameUtils.GetChild<AorButton>(m_objWgt, "Item");
        m_btnShowDetail.onClick.AddListener(OnBtnShowDetailShowClick);
        m_rectArrow = GameUtils.GetChild(m_btnShowDetail.gameObject, "Arrow").GetComponent<RectTransform>();

    }

    public void InitView()
    {
        m_nCurSeason = CrossBattleModel.Inst.CurSeasonOrder;
        // Existing entries are reused and missing ones are cloned from the template; with
        // CurSeasonOrder 3, entries for seasons 1, 2 and 3 are filled.
        for (int i = 0; i < m_nCurSeason; i++)
        {
            if (m_kRoundList.Count <= i)
            {
                var itemObj = GameUtils.addChild(m_objTempRound, m_objGrid.transform);
                SpecRoundItem item = new SpecRoundItem(itemObj, this);
                m_kRoundList.Add(item);
            }
            m_kRoundList[i].UpdateSeason(i + 1);
        }
        m_txtCurRoundDesc.text = Lang.get("CrossBattleSeason_SeasonDesc", m_nCurSeason);
        // The scroll area is resized to the grid's height one frame later, so the grid size is
        // read after this frame's entry changes.
        GameUtils.DelayFrameExcute(1, () =>
        {
            m_rectScroll.sizeDelta = new Vector2(m_rectScroll.sizeDelta.x, m_rectGrid.sizeDelta.y);
        });
    }

    void OnBtnShowDetailShowClick()
    {
        if (m_bShow == true)
        {
            SetEnableClick(false);
            m_rectScroll.DOScaleY(0, m_nAnimationTime).OnComplete(() =>
            {
                SetEnableClick(true);
                m_bShow = false;
            });
            m_rectArrow.DORotate(new Vector3(0, 0, -90), m_nAnimationTime);
        }
        else
        {
            // Moving the widget to the end of its parent's children draws it above its siblings,
            // so the opened list is not covered by them.
            m_objWgt.transform.SetAsLastSibling();
            SetEnableClick(false);
            m_rectScroll.DOScaleY(1, m_nAnimationTime).OnComplete(() =>
            {
                SetEnableClick(true);
                m_bShow = true;
            });
            m_rectArrow.DORotate(new Vector3(0, 0, 90), m_nAnimationTime);
        }

    }

    /// <summary>
    /// The header and every entry are enabled or disabled together.
    /// </summary>
    void SetEnableClick(bool bEnable)
    {
        m_btnShowDetail.interactable = bEnable;
        for (int i = 0; i < m_kRoundList.Count; i++)
        {
            m_kRoundList[i].SetEnableClick(bEnable);
        }
    }

    void OnBtnSeasonClick(int season)
    {
        // Entries can only be clicked while the list is open and idle, so this toggle closes the
        // list before the new season is shown and passed on.
        OnBtnShowDetailShowClick();
        m_nCurSeason = season;
        m_txtCurRoundDesc.text = Lang.get("CrossBattleSeason_SeasonDesc", m_nCurSeason);
        m_parent.UpdateSelectSeason(season);
    }
    /// <summary>
    /// One season entry that keeps its 1-based season number so its click reports that number back
    /// to the owning selector.
    /// </summary>
    class SpecRoundItem
    {
        GameObject m_objItem;
        CrossBattleSeasonWindow_SeasonSelect m_parent;
        AorButton m_btnItem;
        Text m_txtDesc;
        int m_nCurSeason;
        public SpecRoundItem(GameObject obj, CrossBattleSeasonWindow_SeasonSelect parent)
        {
            m_objItem = obj;
            m_parent = parent;
            m_btnItem = GameUtils.GetChild<AorButton>(m_objItem, "Btn");
            m_btnItem.onClick.AddListener(OnBtnItemClick);
            m_txtDesc = GameUtils.GetChild<Text>(m_objItem, "Btn/Name");
        }

        public void UpdateSeason(int season)
        {
            m_nCurSeason = season;
            m_txtDesc.text = Lang.get("CrossBattleSeason_SeasonDesc", m_nCurSeason);
        }

        public void SetEnableClick(bool enableClick)
        {
            m_btnItem.interactable = enableClick;
        }

        void OnBtnItemClick()
        {
            m_parent.OnBtnSeasonClick(m_nCurSeason);
        }
    }
}
