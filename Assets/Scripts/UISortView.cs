/*
 * Shows a sort-and-filter window with a single-choice list of sort options, a multi-choice list of
 * filter entries and a select-all toggle. The lists are built from the window's start arguments
 * and the state saved in UISortModel. Initialization clones one row per option and restores the
 * saved sort index, select-all flag and selected indices. SortItem and SelectItem rows call back
 * into the view to change m_nSortIndex and m_nSelectIndex, which hold the state the rows share.
 * CloseView writes that state back to the model, then hands the re-read model data to the caller's
 * callback before the window closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity;
using YoukiaUnity.GUI;

public class UISortView : GuiTreeController
{
    private AorButton m_btnClose;
    private RichGrid m_kRichGrid;

    private GameObject m_objTitle_1;

    private GameObject m_objTitle_2;

    /// <summary>
    /// Template that is cloned once for each sort option and placed under the grid.
    /// </summary>
    private GameObject m_objSortItemTemp;

    private GameObject m_objSelectAllItem;

    private AorButton m_btnSelectAll;
    private GameObject m_objSelectAllMask;

    private Text m_txtSelectAllDesc;

    private LayoutElement m_layoutSelectBg;

    /// <summary>
    /// Template for the filter rows; the clones are parented to m_objSelectItemParent.
    /// </summary>
    private GameObject m_objSelectItemTemp;
    private GameObject m_objSelectItemParent;

    //interface
    private UISortType m_nType;
    /// <summary>
    /// Index of the chosen sort option; only one can be chosen, and each SortItem shows its
    /// checkmark only when its index equals this value.
    /// </summary>
    private int m_nSortIndex;
    private bool m_bSelectAll;
    /// <summary>
    /// Caller callback taken from start argument 4 with an `as` cast, so it may be null; CloseView
    /// checks for that before invoking it.
    /// </summary>
    private CallBack<UISortData> m_nCallBack;

    //cache
    private List<SortItem> m_kSortItemList = new List<SortItem>();
    /// <summary>
    /// Row i in this list matches entry i of the filter label list.
    /// </summary>
    private List<SelectItem> m_kSelectItemList = new List<SelectItem>();
    /// <summary>
    /// Indices of the checked filter rows; UpdateSelectItem checks Contains first, so the list
    /// holds no duplicates.
    /// </summary>
    private List<int> m_nSelectIndex = new List<int>();
    private UISortData data;

    #region hard code
    /// <summary>
    /// Expects start args in this order: [0] UISortType, [1] sort labels, [2] select-all label, [3]
    /// filter labels, [4] callback. The lists are cast with `as`, so a wrong type gives null and
    /// the Count loops below throw.
    /// </summary>
    protected override void Initialization()
    {
        base.Initialization();
        GameObject kGo = this.gameObject;
        //Init Ref
        m_btnClose = GameUtils.GetChild<AorButton>(kGo, "closeBtn", true);
        m_btnClose.onClick.AddListener(CloseView);

        m_kRichGrid = GameUtils.GetChild<RichGrid>(kGo, "Info/Sv/Panel/Grid", true);
        // After each grid layout pass, UpdateScrollContent resizes the scroll content to the
        // grid's total height.
        m_kRichGrid.onReposition = UpdateScrollContent;
        m_objTitle_1 = GameUtils.GetChild(m_kRichGrid.gameObject, "Title1", true);
        m_objTitle_2 = GameUtils.GetChild(m_kRichGrid.gameObject, "Title2", true);
        m_objSortItemTemp = GameUtils.GetChild(m_kRichGrid.gameObject, "SortItem", true);
        m_objSelectAllItem = GameUtils.GetChild(m_kRichGrid.gameObject, "SelectItem", true);
        m_btnSelectAll = GameUtils.GetChild<AorButton>(m_objSelectAllItem, "Btn", true);
        m_btnSelectAll.onClick.AddListener(OnBtnSelectAllClick);
        m_objSelectAllMask = GameUtils.GetChild(m_objSelectAllItem, "Btn/Checkmark", true);
        m_txtSelectAllDesc = GameUtils.GetChild<Text>(m_objSelectAllItem, "Label", true);
        m_layoutSelectBg = GameUtils.GetChild(m_kRichGrid.gameObject, "SelectInfo", true).GetComponent<LayoutElement>();
        m_objSelectItemTemp = GameUtils.GetChild(m_layoutSelectBg.gameObject, "Info/Item", true);
        m_objSelectItemParent = GameUtils.GetChild(m_layoutSelectBg.gameObject, "Info", true);

        //Init data
        object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.UISortView);
        m_nType = (UISortType)args[0];
        List<string> sortInfo = args[1] as List<string>;
        string selectAllDesc = (string)args[2];
        List<string> managerTypeInfo = args[3] as List<string>;
        m_nCallBack = args[4] as CallBack<UISortData>;

        data = UISortModel.Instance.GetUISortData(m_nType);

        m_nSortIndex = data.m_nSortIndex;
        m_bSelectAll = data.m_bSelctAll;
        // Copies the saved indices into this view's own list, so the model is not changed until
        // CloseView saves.
        m_nSelectIndex.AddRange(data.m_nSelectIndex);

        for (int i = 0; i < sortInfo.Count; i++)
        {
            bool isShowItem = true;
            // Both lists start empty, so every row is created here the first time through.
            if (m_kSortItemList.Count <= i)
            {
                GameObject sortItem = GameUtils.addChild(m_objSortItemTemp, m_kRichGrid.transform, true);
                // Puts sort row i at sibling position i + 1, which keeps the rows in option order
                // just after the grid's first child.
                sortItem.transform.SetSiblingIndex(i + 1);
                SortItem sort = new SortItem(sortItem, this);
                m_kSortItemList.Add(sort);
            }
            m_kSortItemList[i].Init(i, sortInfo[i], m_nSortIndex == i, isShowItem);
        }
        m_txtSelectAllDesc.text = selectAllDesc;
        m_objSelectAllMask.SetActive(m_bSelectAll);

        for (int i = 0; i < managerTypeInfo.Count; i++)
        {
            bool isShowItem = true;
            if (m_kSelectItemList.Count <= i)
            {
                GameObject selectItem = GameUtils.addChild(m_objSelectItemTemp, m_objSelectItemParent.transform, true);
                SelectItem item = new SelectItem(selectItem, this);
                m_kSelectItemList.Add(item);
                // These hiding rules only run when a row is created. With IsInServer and 11
                // entries, indices 0–3 are hidden. With IsInServer alone, 0 and 1 are hidden. With
                // 16 entries, 4 and 5 are hidden, and IsInServer also hides 0 and 1.
                if (CrossBattleModel.Inst.IsInServer && managerTypeInfo.Count == 11)
                {
                    if (i == 1 || i == 0 || i == 2 || i == 3)
                    {
                        isShowItem = false;
                    }
                }
                if (CrossBattleModel.Inst.IsInServer)
                {
                    if (i == 1 || i == 0)
                    {
                        isShowItem = false;
                    }
                }
                if (managerTypeInfo.Count == 16)
                {
                    if (i == 4 || i == 5)
                    {
                        isShowItem = false;
                    }
                }
            }
            m_kSelectItemList[i].Init(i, managerTypeInfo[i], m_nSelectIndex.Contains(i), isShowItem);
        }

        // The background fits two filter rows per line, at 52 units per line plus 18 of padding.
        // The integer division runs before the multiply: 11 entries give (12)/2 = 6 lines, so 18 +
        // 312 = 330.
        m_layoutSelectBg.minHeight = 18f + (managerTypeInfo.Count + 1) / 2 * 52f;

        // If select-all was saved, every index is marked selected, and ResetAllSelectItem greys
        // and checks every row.
        if (m_bSelectAll)
        {
            for (int i = 0; i < managerTypeInfo.Count; i++)
            {
                if (!m_nSelectIndex.Contains(i))
                {
                    m_nSelectIndex.Add(i);
                }
            }
            ResetAllSelectItem(m_bSelectAll);
        }
        // Requests a grid layout pass; that pass fires onReposition and so UpdateScrollContent.
        m_kRichGrid.repositionNow = true;
    }
    #endregion

    #region callback

    //从item移动到grid的回调
    private void UpdateScrollContent()
    {
        // The content RectTransform is the grid's parent. Only its height changes; its width is
        // kept.
        RectTransform contentRecTransform = m_kRichGrid.transform.parent.GetComponent<RectTransform>();

        Vector2 size = new Vector2(contentRecTransform.sizeDelta.x, m_kRichGrid.GetSumHeight());
        contentRecTransform.sizeDelta = size;
    }

    /// <summary>
    /// Turning select-all off ungreys the rows, but through ResetAllSelectItem they stay checked
    /// and stay in m_nSelectIndex.
    /// </summary>
    private void OnBtnSelectAllClick()
    {
        m_bSelectAll = !m_bSelectAll;
        m_objSelectAllMask.SetActive(m_bSelectAll);

        ResetAllSelectItem(m_bSelectAll);
    }

    /// <summary>
    /// Stores the new choice, then refreshes every row, so the checkmark moves to the clicked row.
    /// </summary>
    private void UpdateSortItem(int index)
    {
        m_nSortIndex = index;
        for (int i = 0; i < m_kSortItemList.Count; i++)
        {
            m_kSortItemList[i].UpdateMask(m_nSortIndex);
        }
    }

    private void UpdateSelectItem(int index, bool bSelect)
    {
        if (bSelect)
        {
            if (!m_nSelectIndex.Contains(index))
            {
                m_nSelectIndex.Add(index);
            }
        }
        else
        {
            if (m_nSelectIndex.Contains(index))
            {
                m_nSelectIndex.Remove(index);
            }
        }
    }

    /// <summary>
    /// Always rebuilds the selection as 0..n-1 with every row checked. The argument only sets the
    /// grey, non-interactable state through SetGary.
    /// </summary>
    private void ResetAllSelectItem(bool bSelectAll)
    {
        m_nSelectIndex.Clear();
        for (int i = 0; i < m_kSelectItemList.Count; i++)
        {
            m_kSelectItemList[i].SetGary(bSelectAll);
            m_kSelectItemList[i].UpdateMask(true);
            m_nSelectIndex.Add(i);
        }
    }

    /// <summary>
    /// Saves first, then re-reads from the model, so the callback gets the stored data object
    /// rather than the local fields.
    /// </summary>
    private void CloseView()
    {
        UISortModel.Instance.UpdateSortData(m_nType, m_nSortIndex, m_bSelectAll, m_nSelectIndex);

        if (m_nCallBack != null)
        {
            data = UISortModel.Instance.GetUISortData(m_nType);
            m_nCallBack.Invoke(data);
        }

        ShowWindowManager.Instance.CloseUI(Def.eWindowType.UISortView, () =>
        {
        });
    }

    #endregion

    #region sub class
    /// <summary>
    /// Wraps one cloned sort row and reports clicks to the parent. The rows are created after
    /// Initialization has read m_nType, so the type copied here is the current one.
    /// </summary>
    private class SortItem
    {
        private GameObject m_objItem;
        private UISortView m_parent;
        private AorButton m_btnSelect;
        public GameObject m_objSelectMask;

        private Text m_txtDesc;

        private int m_nIndex;
        private UISortType m_type;

        public SortItem(GameObject obj, UISortView parent)
        {
            this.m_objItem = obj;
            this.m_parent = parent;
            this.m_btnSelect = GameUtils.GetChild<AorButton>(m_objItem, "Item/Btn", true);
            this.m_btnSelect.onClick.AddListener(OnBtnSelectClick);
            this.m_objSelectMask = GameUtils.GetChild(m_btnSelect.gameObject, "Checkmark", true);

            this.m_txtDesc = GameUtils.GetChild<Text>(m_objItem, "Item/Label", true);

            this.m_type = parent.m_nType;
        }

        public void Init(int index, string desc, bool bSelect, bool isShow)
        {
            this.m_nIndex = index;
            if (isShow)
            {
                this.m_objItem.SetActive(true);
            }
            else
            {
                this.m_objItem.SetActive(false);
            }

            m_objItem.SetActive(true);
            this.m_txtDesc.text = desc;
            this.m_objSelectMask.SetActive(bSelect);
        }

        /// <summary>
        /// The checkmark shows only when showIndex equals this row's own index.
        /// </summary>
        public void UpdateMask(int showIndex)
        {
            m_objSelectMask.SetActive(m_nIndex == showIndex);
        }

        private void OnBtnSelectClick()
        {
            m_parent.UpdateSortItem(m_nIndex);
        }
    }

    /// <summary>
    /// Wraps one multi-choice filter row. m_bShow holds the checked state; it is kept equal to the
    /// checkmark and sent to the parent on each click.
    /// </summary>
    private class SelectItem
    {
        private GameObject m_objItem;
        private UISortView m_parent;
        private AorButton m_btnSelect;
        public GameObject m_objSelectMask;

        private Text m_txtDesc;

        private int m_nIndex;
        private bool m_bShow;
        private UISortType m_type;

        public SelectItem(GameObject obj, UISortView parent)
        {
            this.m_objItem = obj;
            this.m_parent = parent;
            this.m_btnSelect = GameUtils.GetChild<AorButton>(m_objItem, "Btn", true);
            this.m_btnSelect.onClick.AddListener(OnBtnSelectClick);
            this.m_objSelectMask = GameUtils.GetChild(m_btnSelect.gameObject, "Checkmark", true);

            this.m_txtDesc = GameUtils.GetChild<Text>(m_objItem, "Label", true);

            this.m_type = parent.m_nType;
        }

        public void Init(int index, string desc, bool bSelect, bool isShow)
        {
            this.m_nIndex = index;
            // m_bShow stores the checked state; the row's visibility comes from isShow instead.
            this.m_bShow = bSelect;
            if (isShow)
            {
                this.m_objItem.SetActive(true);
            }
            else
            {
                this.m_objItem.SetActive(false);
            }

            this.m_txtDesc.text = desc;
            this.m_objSelectMask.SetActive(bSelect);
        }
        /// <summary>
        /// Passes bSet to SetGrayWithInteractable; ResetAllSelectItem calls this with the
        /// select-all flag.
        /// </summary>
        public void SetGary(bool bSet)
        {
            m_btnSelect.SetGrayWithInteractable(bSet);
        }

        public void UpdateMask(bool bShow)
        {
            this.m_bShow = bShow;
            m_objSelectMask.SetActive(m_bShow);
        }

        /// <summary>
        /// Flips the local state first, then reports it, so the parent's m_nSelectIndex matches the
        /// checkmark.
        /// </summary>
        private void OnBtnSelectClick()
        {
            m_bShow = !m_bShow;
            m_objSelectMask.SetActive(m_bShow);

            m_parent.UpdateSelectItem(m_nIndex, m_bShow);
        }
    }

    #endregion
}
