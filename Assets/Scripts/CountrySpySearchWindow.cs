/*
 * Runs a popup where the player searches for other players by the typed text and marks one of the
 * results as a spy. The window gets its first result list and a close callback through the
 * window's StartArgs. It builds one pooled SpecPlayerItem row per user and rebuilds the rows after
 * every search reply or spy assignment. Each row asks CountryModel whether its user is already a
 * spy, and shows either a mark button or a marked tip. A row's click goes back to the window,
 * which asks for confirmation in a popup before sending the assignment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;
using YoukiaCore;

public class CountrySpySearchWindow : GuiTreeController
{
    /// <summary>
    /// Pool of row wrappers. It only grows, and rows beyond the current user count are hidden, not
    /// destroyed.
    /// </summary>
    private List<SpecPlayerItem> m_kPlayerList = new List<SpecPlayerItem>();
    /// <summary>
    /// Users currently shown. It starts as the list passed in StartArgs[0] and is refilled in place
    /// by each successful search.
    /// </summary>
    private List<UserData> m_nUserList = new List<UserData>();

    // UI
    private GameObject m_objWgt;
    private AorWindowBase m_kAorWindow;
    private AorInputField m_kInputField;
    private Text m_txtOpTimes;      // 剩余搜寻次数
    private Text m_txtSpyNum;       // 间谍队伍数量
    private AorButton m_btnSearch;  // 搜索按钮
    private GameObject m_objPlayerTemp;
    private GameObject m_objGrid;
    private CallBack m_Callback;    // 关闭后回调

    // Model
    private CountryModel m_kModel;

    protected override void Initialization()
	{
        base.Initialization();

        m_objWgt = gameObject;
        m_kAorWindow = GetComponent<AorWindowBase>();
        // StartArgs order matters: index 0 is read as the initial user list and index 1 as the
        // callback handed to CloseUI when the window closes.
        m_nUserList = m_kAorWindow.StartArgs[0] as List<UserData>;
        m_Callback = m_kAorWindow.StartArgs[1] as CallBack;

        m_kInputField = GameUtils.GetChild<AorInputField>(m_objWgt, "Top/InputField", true);
        m_txtOpTimes = GameUtils.GetChild<Text>(m_objWgt, "Top/Txt_OpTimes", true);
        m_txtSpyNum = GameUtils.GetChild<Text>(m_objWgt, "Top/Txt_SpyNum", true);
        m_btnSearch = GameUtils.GetChild<AorButton>(m_objWgt, "Top/Btn_Search", true);
        m_btnSearch.onClick.AddListener(OnBtnSearchSpyClick);
        m_objPlayerTemp = GameUtils.GetChild(m_objWgt, "ScrollView/Item", true);
        m_objGrid = GameUtils.GetChild(m_objWgt, "ScrollView/Panel", true);

        AorButton btnClose = GameUtils.GetChild<AorButton>(m_objWgt, "btn_close", true);
        btnClose.onClick.AddListener(OnBtnClocseClick);

        m_kModel = CountryModel.Instance;

        // Draws the initial list, so every child lookup above and m_kModel must already be set.
        UpdateView();
	}

    private void UpdateView()
    {
        // Clears the search box on every redraw, so it is empty again after a search result
        // arrives or a spy is assigned.
        m_kInputField.text = "";
        // Both counters read as current/max, e.g. 2 remaining of 5 searches shows "2/5".
        m_txtOpTimes.text = string.Format("{0}/{1}", m_kModel.RemainSpyTime, m_kModel.GetOpSpyTimes());
        m_txtSpyNum.text = string.Format("{0}/{1}", m_kModel.SpyList.Count, m_kModel.GetMaxSpyNum());

        int count = m_nUserList.Count;
        for (int i = 0; i < count; i++)
        {
            // Rows are created only when the pool is shorter than the list. With 3 rows built and
            // a new list of 5 users, rows 3 and 4 are cloned from the template. A later list of 2
            // reuses rows 0 and 1, and the loop below hides row 2.
            if (m_kPlayerList.Count <= i)
            {
                GameObject newItem = GameUtils.addChild(m_objPlayerTemp, m_objGrid.transform, true);
                SpecPlayerItem tempItem = new SpecPlayerItem(newItem, this);
                m_kPlayerList.Add(tempItem);
            }
            m_kPlayerList[i].UpdateData(m_nUserList[i]);
        }
        for (int i = count; i < m_kPlayerList.Count; i++)
        {
            m_kPlayerList[i].Hide();
        }
    }

    /// <summary>
    /// 点击标记为间谍
    /// </summary>
    /// <param name="data"></param>
    private void OnBtnMarkClick(UserData data)
    {
        if(!m_kModel.CheckEnableAssainSpy()) return;
        // The assignment is sent only after the player confirms. UpdateView is passed as the
        // completion callback so the counters and rows can be redrawn, which re-checks IsSpy for
        // each row.
        PopViewManager.Instance.ShowPopView(Lang.get("Country_ConfirmAssignSpy"), "", "", "", delegate(object[] args){
            m_kModel.SendSpyAssign(data, UpdateView);
        }, null, true);
    }

    private void OnBtnSearchSpyClick()
    {
        // Only an exactly empty string is rejected; text made only of spaces is still sent as a
        // search.
        if (m_kInputField.text.Equals(string.Empty))
        {
            PopViewManager.Instance.ShowPopView(Lang.get("Country_SearchNum"), "", "", "", 0);
            return;
        }
        CountryModel.Instance.SendSearchSpy(m_kInputField.text, OnReceiveUserList);
    }

    private void OnReceiveUserList(List<UserData> dataList)
    {
        // A null or empty reply leaves the previous rows on screen and only shows a not-found
        // popup.
        if (dataList != null && dataList.Count > 0)
        {
            // The list is refilled in place, so the object that arrived through StartArgs[0] is
            // the one being changed.
            m_nUserList.Clear();
            m_nUserList.AddRange(dataList);
            UpdateView();
        }
        else
        {
            PopViewManager.Instance.ShowPopView(Lang.get("Country_SearchSpyNotFind"), "", "", "", 0);
        }
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    private void OnBtnClocseClick()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.CountrySpySearchWindow, m_Callback);
    }

    /// <summary>
    /// Wraps one cloned row. It keeps the user last bound to it so its mark button can report that
    /// user back to the owning window.
    /// </summary>
    private class SpecPlayerItem
    {
        private GameObject m_objItem;
        private CountrySpySearchWindow m_parent;
        private Text m_txtName;
        private Text m_txtUnion;
        private Text m_txtFightValue;
        private Text m_txtOffice;
        private AorButton m_btnMark;
        private GameObject m_objMarkTip;
        private UserData m_nData;

        public SpecPlayerItem(GameObject obj, CountrySpySearchWindow parent)
        {
            m_objItem = obj;
            m_parent = parent;
            m_txtName = GameUtils.GetChild<Text>(m_objItem, "Name", true);
            m_txtUnion = GameUtils.GetChild<Text>(m_objItem, "Union", true);
            m_txtFightValue = GameUtils.GetChild<Text>(m_objItem, "FightValue", true);
            m_txtOffice = GameUtils.GetChild<Text>(m_objItem, "Office", true);
            m_objMarkTip = GameUtils.GetChild(m_objItem, "HasMarkTip", true);
            m_btnMark = GameUtils.GetChild<AorButton>(m_objItem, "Btn_Mark", true);
            m_btnMark.onClick.AddListener(OnBtnMarkClick);
        }

        public void UpdateData(UserData data)
        {
            m_nData = data;
            m_txtName.text = m_nData.Name;
            m_txtUnion.text = m_nData.UnionName;
            m_txtFightValue.text = m_nData.FightValue.ToString();
            m_txtOffice.text = m_nData.OfficialName;
            // Re-activates the row, undoing any Hide from an earlier, shorter list.
            m_objItem.SetActive(true);

            // A user already marked as a spy gets the tip and no button. Otherwise the button is
            // shown and enabled, so both states are fully reset when a row is reused.
            if (m_parent.m_kModel.IsSpy(data.Uid))
            {
                m_btnMark.interactable = false;
                m_objMarkTip.SetActive(true);
                m_btnMark.gameObject.SetActive(false);
            }
            else
            {
                m_btnMark.interactable = true;
                m_objMarkTip.SetActive(false);
                m_btnMark.gameObject.SetActive(true);
            }
        }

        public void Hide()
        {
            m_objItem.SetActive(false);
        }

        private void OnBtnMarkClick()
        {
            // Ignores clicks that come before the row has ever been bound to a user.
            if (m_nData == null) return;
            m_parent.OnBtnMarkClick(m_nData);
        }
    }
}
