/*
 * Shows one office slot in the chamberlain panel: the office title, and either the current holder
 * or an empty slot with an add or lock marker and a pending-appointment countdown. Init must run
 * first because every other method reads m_nConfig. UpdateEmpty and UpdateData store the two
 * permission flags that the click handlers check later. OnTimer does nothing while the slot is
 * filled, and otherwise picks between the queue countdown and the default empty text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;

/// <summary>
/// 官职
/// </summary>
public class Chamberlain_OfficeItem
{
    GameObject m_objWgt;

    ChamberlainView m_parent;

    GameObject[] m_objTitle = new GameObject[2];
    Text m_txtOfficeName;
    Text m_txtSociatyName;
    Text m_txtName;
    ItemPref m_kItemPref;
    Text m_txtDesc;

    GameObject m_objEmpty;
    GameObject m_objEmptyAdd;
    GameObject m_objEmptyLock;
    Text m_txtEmptyDesc;
    Text m_txtEmptyCd;
    AorButton m_btnRemove;


    /// <summary>
    /// 官职ID
    /// </summary>
    public long m_nOfficeSid
    {
        // Reads the config stored by Init, so it must not be used before Init has run.
        get { return m_nConfig.id; }
    }


    #region 变量

    ChamberlainConfig m_nConfig;
    UserData m_nUserData;
    /// <summary>
    /// Whether offices may be assigned. It controls whether the add and remove buttons are visible.
    /// </summary>
    bool m_bEnableAssagnOffice;
    /// <summary>
    /// Whether the viewer may act as the lord. Both clicks require this flag and the assign flag
    /// together.
    /// </summary>
    bool m_bIsLordAssgin;

    #endregion

    //任命中队列
    MonarchQueueData m_nData;


    public Chamberlain_OfficeItem(GameObject obj, ChamberlainView parent)
    {
        m_objWgt = obj;
        m_parent = parent;

        m_objTitle[0] = m_objWgt.GetChild("Title/1");
        m_objTitle[1] = m_objWgt.GetChild("Title/2");

        m_txtDesc = m_objWgt.GetChild<Text>("Txt_Desc");
        m_txtOfficeName = m_objWgt.GetChild<Text>("Title/Txt_Office");

        m_txtSociatyName = m_objWgt.GetChild<Text>("Txt_Union");
        m_txtName = m_objWgt.GetChild<Text>("Txt_Name");

        m_kItemPref = m_objWgt.GetChild<ItemPref>("ItemPref");
        m_kItemPref.PrefType = ItemPref.ItemPrefType.userIcon;

        m_objEmpty = m_objWgt.GetChild("EmptyTip");
        m_objEmptyAdd = m_objEmpty.GetChild("Add");
        m_objEmptyLock = m_objEmpty.GetChild("Lock");
        m_txtEmptyDesc = m_objEmpty.GetComponent<Text>();
        m_txtEmptyCd = m_objEmpty.GetChild<Text>("Time");


        AorButton btn = m_objEmptyAdd.GetComponent<AorButton>();
        btn.onClick.AddListener(OnBtnItemClick);

        m_btnRemove = m_objWgt.GetChild<AorButton>("Btn_Remove");
        m_btnRemove.onClick.AddListener(OnBtnRemoveClick);
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="config"></param>
    public void Init(ChamberlainConfig config)
    {
        m_nConfig = config;
        m_objWgt.SetActive(true);

        // Only types 1 and 2 switch the title graphics. Any other type leaves them as they were.
        if (m_nConfig.type == 1)
        {
            m_objTitle[0].SetActive(true);
            m_objTitle[1].SetActive(false);
        }
            
        else if (m_nConfig.type == 2)
        {
            m_objTitle[0].SetActive(false);
            m_objTitle[1].SetActive(true);
        }

        m_txtDesc.text = config.desc.Replace("\\n", "\n"); // 这里的\n要换成实际的回车
        m_txtOfficeName.text = config.name;
    }

    public void UpdateEmpty(bool bEnableAssain, bool bIsLordAssign)
    {
        // A queued appointment for this office means someone is already being appointed, so the
        // add button stays hidden even when assigning is allowed.
        m_nData = MonarchModel.Instance.GetQueueData(MonarchQueueType.Office, m_nConfig.id);

        m_bEnableAssagnOffice = bEnableAssain;
        m_bIsLordAssgin = bIsLordAssign;

        m_nUserData = null;

        m_txtSociatyName.text = "";
        m_txtName.text = "";

        // Clearing m_nUserData and the icon marks the slot as empty, which lets OnTimer update it
        // again.
        m_kItemPref.SetData(null, false, false);

        m_objEmpty.SetActive(true);

        // The lock is shown whenever the viewer cannot act as lord, independent of the queue
        // state.
        m_objEmptyLock.SetActive(!bIsLordAssign);

        if (m_nData != null)
        {
            m_objEmptyAdd.SetActive(false);
        }
        else
        {
            m_objEmptyAdd.SetActive(bEnableAssain);
        }
        m_btnRemove.gameObject.SetActive(false);

    }

    public void UpdateData(UserData data, bool bEnableAssain, bool bIsLordAssign)
    {
        m_bEnableAssagnOffice = bEnableAssain;
        m_bIsLordAssgin = bIsLordAssign;

        m_nUserData = data;

        m_txtSociatyName.text = data.UnionName;
        m_txtName.text = data.Name;

        UserIconConfig iconConfig = UserIconModel.Instance.GetConfig(data.Style);
        m_kItemPref.SetData(iconConfig, false, false);

        m_objEmpty.SetActive(false);

        // The remove button is only shown here, so m_nUserData is always set when it can be
        // clicked.
        m_btnRemove.gameObject.SetActive(m_bEnableAssagnOffice);
    }

    #region 计时器方法

    public void OnTimer()
    {

        // A filled slot has no countdown to show.
        if (m_nUserData != null)
            return;

        //任命中对列
        MonarchQueueData data = MonarchModel.Instance.GetQueueData(MonarchQueueType.Office, m_nConfig.id);

        if (data != null)
        {
            // While an appointment is queued, only its remaining time is shown, and both the
            // description and the add button are hidden.
            m_txtEmptyCd.text = MonarchModel.Instance.GetMonarchTimeDesc(data, false);
            m_txtEmptyDesc.text = "";
            m_objEmptyAdd.SetActive(false);
            return;
        }
        m_txtEmptyDesc.text = Lang.get("Monarch_Desc_4");

        m_txtEmptyCd.text = "";
        m_objEmptyAdd.SetActive(m_bEnableAssagnOffice);
    }

    #endregion

    #region Unity回调

    void OnBtnItemClick()
    {
        Log.Info("OnBtnItemClick: Chamberlain's name:" + m_nConfig.name);
        if (m_bEnableAssagnOffice && m_bIsLordAssgin)
        {
            // The callback refreshes the parent's office list and then this slot's countdown, so a
            // newly queued appointment shows its timer at once.
            MonarchModel.Instance.OpenOfficialAssgnWindow((int)m_nConfig.id, new CallBack(() =>
            {
                m_parent.UpdateOffice();
                OnTimer();

            }));
        }


    }
    void OnBtnRemoveClick()
    {
        Log.Info("OnBtnRemoveClick");
        if (m_bEnableAssagnOffice && m_bIsLordAssgin)
        {
            MonarchModel.Instance.CancelOffice(m_nUserData.Uid, m_nConfig.id, new CallBack(() =>
            {
                // After the server confirms the removal, the slot is rebuilt as empty with the
                // stored flags, and then the countdown is redrawn.
                UpdateEmpty(m_bEnableAssagnOffice, m_bIsLordAssgin);
                OnTimer();

            }));
        }

    }

    #endregion
}
