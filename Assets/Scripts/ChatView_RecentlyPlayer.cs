/*
 * Shows the selected private-chat partner as a header button, with a collapsible scroll list of
 * recent partners below it that ends in one add slot. The owner calls Init with a selection
 * callback and size limits, then calls UpdateRecentlyData on every private-panel refresh.
 * UpdateRecentlyData rebuilds the pooled rows from the chat model's recent list and sizes the
 * scroll view. Clicking the header toggles the list with a scale animation, or reports null when
 * there are no recent partners. Clicking a row toggles the list again, updates the header and
 * reports the row's player, or null for the add slot.
 */
using UnityEngine;
using YoukiaCore;
using System.Collections.Generic;
using YoukiaUnity.App;
using DG.Tweening;
using UnityEngine.UI;

public class ChatView_RecentlyPlayer : MonoSwitch
{
    private class SpecRecentItem
    {
        private GameObject m_objItem;
        private ChatView_RecentlyPlayer m_parent;
        private AorButton m_btnItem;
        private GameObject m_objAdd;
        private Text m_txtName;
        private RedPointPref m_kRedPoint;
        private GameObject m_objPlayerBg;
        private GameObject m_objSelectBg;

        private UserData m_nData;

        public SpecRecentItem(GameObject obj, ChatView_RecentlyPlayer parent)
        {
            m_objItem = obj;
            m_parent = parent;

            m_btnItem = m_objItem.GetComponent<AorButton>();
            m_btnItem.onClick.AddListener(OnBtnItemClick);
            m_objAdd = GameUtils.GetChild(m_objItem, "Add", true);
            m_txtName = GameUtils.GetChild<Text>(m_objItem, "Name", true);
            m_kRedPoint = GameUtils.GetChild<RedPointPref>(m_objItem, "RedPointPref", true);
            m_objPlayerBg = GameUtils.GetChild(m_objItem, "PlayerBg", true);
            m_objSelectBg = GameUtils.GetChild(m_objItem, "SelectBg", true);
            m_objSelectBg.SetActive(false);
        }

        public void UpdateData(UserData roleData)
        {
            m_nData = roleData;
            m_objItem.SetActive(true);
            m_objAdd.SetActive(false);
            m_txtName.gameObject.SetActive(true);
            m_txtName.text = roleData.Name;
            m_objPlayerBg.SetActive(true);
            m_kRedPoint.Show();
            m_kRedPoint.InitPrivateChatTip(m_nData.Uid);
        }

        public void UpdateAddData()
        {
            // Clearing the data makes a click on this add slot report null to the owner.
            m_nData = null;
            m_objItem.SetActive(true);
            m_objPlayerBg.SetActive(true);
            m_objAdd.SetActive(true);
            m_txtName.gameObject.SetActive(false);
            m_kRedPoint.Hide();
        }

        public void Hide()
        {
            m_objItem.SetActive(false);
        }

        private void OnBtnItemClick()
        {
            m_parent.OnBtnPlayerClick(m_nData);
        }
    }

    private GameObject m_objWgt;
    private AorButton m_btnPlayerSelect;
    private Text m_txtCurName;
    private GameObject m_objCurAdd;
    private GameObject m_objCurSelectBg;

    private RedPointPref m_kRedPoint;

    private RectTransform m_rectSv;
    private ScrollRect m_svItem;
    private GameObject m_objPlayerTemp;
    private GameObject m_objPlayerPanel;

    /// <summary>
    /// Whether the list is expanded. Header clicks flip it, and a first open resets it to false.
    /// </summary>
    private bool m_bShowRecentlyData = false;
    /// <summary>
    /// Recent-partner count from the last UpdateRecentlyData. Zero makes the header report null
    /// instead of opening the list.
    /// </summary>
    private int m_nRecentUserCount = 0;
    /// <summary>
    /// Row pool that only grows. Rows beyond the current partners plus the add slot are hidden, not
    /// destroyed.
    /// </summary>
    private List<SpecRecentItem> m_kRecordList = new List<SpecRecentItem>();
    private CallBack<UserData> m_callBackSelect;
    private int m_nChildHeight = 50;
    /// <summary>
    /// True until WidgetInit has run, so the widget lookup happens once whether Initialization or
    /// Init runs first.
    /// </summary>
    private bool m_bInit = true;

    private bool m_bShowMsgTip = false;
    /// <summary>
    /// Number of partners that fit before the scroll view scrolls. Init sets it, and it defaults to
    /// zero.
    /// </summary>
    private int m_mMaxShowUserNum = 0;

    protected override void Initialization()
    {
        base.Initialization();
        WidgetInit();
    }

    void WidgetInit()
    {
        if (!m_bInit)
            return;
        m_objWgt = gameObject;
        m_svItem = GameUtils.GetChild<ScrollRect>(m_objWgt, "Sv", true);
        m_rectSv = m_svItem.GetComponent<RectTransform>();
        m_btnPlayerSelect = GameUtils.GetChild<AorButton>(m_objWgt, "Item", true);
        m_btnPlayerSelect.onClick.AddListener(OnBtnRecentSelectClick);
        m_txtCurName = GameUtils.GetChild<Text>(m_btnPlayerSelect.gameObject, "Name", true);
        m_objCurAdd = GameUtils.GetChild(m_btnPlayerSelect.gameObject, "Add", true);
        m_objCurSelectBg = GameUtils.GetChild(m_btnPlayerSelect.gameObject, "SelectBg", true);
        m_kRedPoint = GameUtils.GetChild<RedPointPref>(m_btnPlayerSelect.gameObject, "RedPointPref", true);
        
        m_objPlayerTemp = GameUtils.GetChild(m_objWgt, "Sv/Temp", true);
        m_objPlayerPanel = GameUtils.GetChild(m_objWgt, "Sv/Panel", true);
        m_bInit = false;
    }

    public void Show()
    {
        m_objWgt.SetActive(true);
    }

    public void Hide()
    {
        m_objWgt.SetActive(false);
    }

    /// <summary>
    /// 刚开始的时候初始化，只运行一次
    /// </summary>
    public void Init(CallBack<UserData> selectBack, bool bShowMsgTip = false, int maxRecordPlayer = 0, int childHeight = 50)
    {
        WidgetInit();
        m_bShowMsgTip = bShowMsgTip;

        m_callBackSelect = selectBack;
        m_mMaxShowUserNum = maxRecordPlayer;
        m_nChildHeight = childHeight;
    }

    /// <summary>
    /// 设置头部
    /// </summary>
    public void UpdateRecentlyData(UserData roleData, bool bFirstOpen = false)
    {
        // A first open collapses the panel to zero Y scale, so the next header click animates it
        // open.
        if(bFirstOpen)
        {
            m_objPlayerPanel.GetComponent<RectTransform>().localScale = new Vector3(1, 0);
            m_bShowRecentlyData = false;
        }
        UpdateRecentSelectBtnState(roleData);
        List<UserData> roleList = ChatModel.Instance.GetRecentlyChatUsers();
        // The loop runs one past the last partner. Indices below Count get player rows and index
        // Count gets the add slot, and rows are created from the template when the pool is short.
        // For example, 3 partners with 6 pooled rows fill rows 0 to 2, make row 3 the add slot and
        // hide rows 4 and 5.
        for (int i =0; i <= roleList.Count; i ++)
        {
            if (m_kRecordList.Count <= i)
            {
                GameObject itemObj = GameUtils.addChild(m_objPlayerTemp, m_objPlayerPanel.transform, true);
                SpecRecentItem kItem = new SpecRecentItem(itemObj, this);
                m_kRecordList.Add(kItem);
            }
            if (i == roleList.Count)
            {
                m_kRecordList[i].UpdateAddData();
            }
            else
            {
                m_kRecordList[i].UpdateData(roleList[i]);
            }
        }
        for (int i = roleList.Count + 1; i < m_kRecordList.Count; i++)
        {
            m_kRecordList[i].Hide();
        }
        //设置大小
        if (roleList.Count <= m_mMaxShowUserNum)
        {
            m_rectSv.sizeDelta = new Vector2(m_rectSv.sizeDelta.x, (m_nChildHeight * roleList.Count + m_nChildHeight));
            m_svItem.enabled = false;
        }
        else
        {
            m_svItem.enabled = true;
            m_rectSv.sizeDelta = new Vector2(m_rectSv.sizeDelta.x, (m_nChildHeight * m_mMaxShowUserNum + m_nChildHeight));
        }
        
        // The scroll view is deactivated after every rebuild; a header click activates it again.
        m_rectSv.gameObject.SetActive(false);
        m_nRecentUserCount = roleList.Count;
    }


    void UpdateRecentSelectBtnState(UserData roleData)
    {
        UserData data = roleData;
        List<UserData> roleList = ChatModel.Instance.GetRecentlyChatUsers();
        // With no explicit player, the header falls back to the last entry of the recent list. An
        // empty list leaves the header showing the add look.
        if(roleData == null && roleList.Count > 0)
        {
            data = roleList[roleList.Count - 1];
        }
        m_kRedPoint.InitChatTip(ChatChannel.Private);
        
        if (data != null)
        {
            m_txtCurName.gameObject.SetActive(true);
            m_txtCurName.text = data.Name;
            m_objCurAdd.SetActive(false);
            m_objCurSelectBg.SetActive(true);
        }
        else
        {
            m_txtCurName.gameObject.SetActive(false);
            m_objCurAdd.SetActive(true);
            m_objCurSelectBg.SetActive(false);
        }
    }

    void OnBtnRecentSelectClick()
    {
        // Closing animates the panel's Y scale to 0 over 0.2 seconds and deactivates the scroll
        // view only when the tween completes. Opening activates the view first so the grow
        // animation is visible. The header red point is hidden while the list is open.
        if (m_nRecentUserCount > 0)
        {
            if (m_bShowRecentlyData)
            {
                m_kRedPoint.Show();
                m_objPlayerPanel.GetComponent<RectTransform>().DOScaleY(0, 0.2f).OnComplete(()=>
                {
                    m_rectSv.gameObject.SetActive(false);
                });
                m_bShowRecentlyData = false;
            }
            else
            {
                m_kRedPoint.Hide();
                m_rectSv.gameObject.SetActive(true);
                m_objPlayerPanel.GetComponent<RectTransform>().DOScaleY(1, 0.2f);
                m_bShowRecentlyData = true;
            }
        }
        else
        {
            // With no recent partners the list is not opened and the owner gets null, which the
            // chat bar turns into the player search.
            if (m_callBackSelect != null)
            {
                m_callBackSelect(null);
            }
        }
    }

    void OnBtnPlayerClick(UserData role)
    {
        // The toggle closes the open list first. The header then shows the picked player, or the
        // last recent one when role is null, before the owner is told.
        OnBtnRecentSelectClick();
        UpdateRecentSelectBtnState(role);
        if (m_callBackSelect != null)
        {
            m_callBackSelect(role);
        }
    }
}
