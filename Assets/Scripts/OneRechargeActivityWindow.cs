/*
 * Window for a single-recharge activity. OnAwake caches the UI and fixes the script name
 * "active_one_cash". Initialization wires the close button, starts a refresh and listens for
 * RechargeSucceed. Each refresh asks ActivityModel to fetch details from the network, then
 * ShowPanel fills the description, countdown and a scroll list of RechargeOneActivityItem rows.
 * While enabled, the countdown text updates every second, and CloseView removes the recharge
 * listener.
 */
using System;
using UnityEngine;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.layout;
using UnityEngine.UI;
using LitJson;
using System.Collections.Generic;


public class OneRechargeActivityWindow : MonoSwitch
{
    #region 成员变量
    private AorWindowBase m_AorWindowBase;

    private AorButton m_btnClose;
    private Text m_Tittle;
    private Text m_Desc;
    private Text m_countDown; 

    private Text des2;

    private Transform m_panel;
    private MyScrollList m_MyScrollList;

    /// <summary>
    /// Reward rows of the current activity, one scroll cell per entry.
    /// </summary>
    List<OneActivityRechargeData> nowDataList=null;
  
    ActivityOneRecharge m_currentData = null;// 当前的数据

    /// <summary>
    /// This constant is not read by the code shown here.
    /// </summary>
    const int MaxCount = 100;
    string m_scriptName;

    private AorImage m_RawImage;

    public void SetScriptName(string scriptName)
    {
        m_scriptName = scriptName;
    }
    #endregion

    Transform m_Transform = null;

    public override void OnAwake()
    {
        base.OnAwake();

        m_Transform = transform;
        m_AorWindowBase = this.GetComponent<AorWindowBase>();
        SetScriptName("active_one_cash");

        m_Tittle = m_Transform.Find("Background/Title/TitleText").GetComponent<Text>();
        m_Desc = m_Transform.Find("Window#/Panel/InfoRoot/Desc").GetComponent<Text>();
        m_countDown = m_Transform.Find("Window#/Panel/InfoRoot/Time/CountDown").GetComponent<Text>();     
        des2 = m_Transform.Find("Window#/Panel/InfoRoot/BG2/Time").GetComponent<Text>();
        m_RawImage = m_Transform.Find("Window#/RawImage").GetComponent<AorImage>();
        m_RawImage.LoadImage("Textures/NPC/EveryDayRecharge_role_RGB", "EveryDayRecharge_role_RGB");
        
        m_panel = m_Transform.Find("Window#/Panel/panel");
        m_MyScrollList = m_Transform.Find("Window#/Panel/panel/ScrollList").GetComponent<MyScrollList>();
    }

    protected override void Initialization()
    {
        base.Initialization();
        m_btnClose = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_btnClose, CloseView);

        // The listener below is added after the first fetch request, so the next successful
        // recharge triggers a fresh fetch.
        RefreshPanel();
        

        Main.Inst.GlobalEvent.AddEvent(eName.RechargeSucceed, RefreshPanel);
    }

    #region 倒计时
    protected void OnEnable()
    {
        // Runs at once and then every second. CountDown does nothing until ShowPanel has stored
        // data.
        InvokeRepeating("CountDown", 0, 1);
    }

    protected void OnDisable()
    {
        if (IsInvoking("CountDown"))
        {
            CancelInvoke("CountDown");
        }
    }

    private void CountDown()
    {
        if (m_currentData == null)
            return;
        m_countDown.supportRichText = true;
        m_countDown.text = m_currentData.DurationTimeCountDownContent;
    }
    #endregion

    #region 数据显示
    private void ShowPanel()
    {
        nowDataList = null;

        // Only the first activity registered under this script name is shown.
        m_currentData = ActivityModel.Inst.GetActivityListByType<ActivityOneRecharge>(m_scriptName)[0];
    
       

        m_Desc.text = m_currentData.desc;   
        // Called directly so the countdown is filled at once instead of on the next tick.
        CountDown();

        nowDataList = m_currentData.ActivityRechargeDataList;
        
        m_MyScrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem, "TSUprefabs/ActivetySystem/Item/RechargeActivityItem");
    }
    #endregion

    #region 刷新
    /// <summary>
    /// Takes params so it can serve as the RechargeSucceed handler. Its arguments are ignored.
    /// </summary>
    private void RefreshPanel(params object[] args)
    {
        ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet(m_scriptName, ShowPanel);
    }
    #endregion

    #region 物品显示

    void RefreshItem(Transform Trns, int index)
    {
        RechargeOneActivityItem RechargeOneActivityItem = Trns.GetComponent<RechargeOneActivityItem>();
        if (null == RechargeOneActivityItem)
        {
            RechargeOneActivityItem = Trns.gameObject.AddComponent<RechargeOneActivityItem>();
        }
        // Each row gets the whole activity, its own entry and this window.
        RechargeOneActivityItem.InitView(m_currentData, nowDataList[index],this);
        
    }
    #endregion

    #region 关闭窗口
    void CloseView()
    {
       
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.OneRechargeActivityWindow);
        // Removes the listener added in Initialization so the closed window is not refreshed.
        Main.Inst.GlobalEvent.RemoveEvent(eName.RechargeSucceed, RefreshPanel);
    }
    #endregion
}
