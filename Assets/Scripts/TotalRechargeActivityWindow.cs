/*
 * Shows the cumulative recharge activity as a scrolling list of reward tiers, with a description
 * and a countdown. Initialization fetches details through RefreshPanel, which runs ShowPanel when
 * they arrive, and fetches again whenever a recharge succeeds; CloseView closes the window and
 * drops that subscription. ShowPanel takes the first activity for the script name and sorts its
 * tiers by ItemState, then Sid. The scroll list calls RefreshItem for each row, which hands the
 * activity, its tier and this window to a RechargeTotalActivityItem. While the window is enabled,
 * CountDown refreshes the countdown text every second.
 */
using UnityEngine;
using YoukiaUnity.App;
using YoukiaUnity.GUI.AorUI.Core;
using YoukiaUnity.GUI.AorUI.layout;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using YoukiaCore;
using System.Collections.Generic;
using System.Linq;

public class TotalRechargeActivityWindow : MonoSwitch
{
    AorWindowBase m_AorWindowBase;

    AorButton m_btnClose;
    Text m_Tittle;
    Text m_Desc;
    Text m_countDown;
    Text des2;
    Transform m_panel;
    MyScrollList m_MyScrollList;
    const int MaxCount = 100;
    List<TotalActivityRechargeData> nowDataList;

    ActivityTotalRecharge m_currentData;

    string m_scriptName;
    AorImage m_RawImage;

    Transform m_Transform;

    public override void OnAwake()
    {
        base.OnAwake();
        m_Transform = this.transform;
        m_AorWindowBase = m_Transform.GetComponent<AorWindowBase>();
        SetScriptName("active_total_cash");
        m_Tittle = m_Transform.Find("Background/Title/TitleText").GetComponent<Text>();
        m_Desc = m_Transform.Find("Window#/Panel/InfoRoot/Desc").GetComponent<Text>();
        m_countDown = m_Transform.Find("Window#/Panel/InfoRoot/Time/CountDown").GetComponent<Text>();

        m_RawImage = m_Transform.Find("Window#/RawImage").GetComponent<AorImage>();
        // Loads the character artwork from the texture path into the side image.
        m_RawImage.LoadImage("Textures/NPC/EveryDayRecharge_role_RGB", "EveryDayRecharge_role_RGB");
        m_panel = m_Transform.Find("Window#/Panel/panel");

        des2 = this.transform.Find("Background/BG2/Time").gameObject.GetComponent<Text>();

        m_MyScrollList = this.transform.Find("Window#/Panel/panel/ScrollList").GetComponent<MyScrollList>();
    }

    protected override void Initialization()
    {
        base.Initialization();

        m_btnClose = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_btnClose, CloseView);
        RefreshPanel();
        Main.Inst.GlobalEvent.AddEvent(eName.RechargeSucceed, RefreshPanel);
    }
    protected void OnEnable()
    {
        // Starts CountDown immediately and repeats it every second. The method is named by string,
        // so renaming CountDown silently stops the countdown.
        this.InvokeRepeating("CountDown", 0, 1);
    }
    protected void OnDisable()
    {
        if (this.IsInvoking("CountDown"))
        {
            this.CancelInvoke("CountDown");
        }
    }
    void CountDown()
    {
        // m_currentData stays null until the first server response reaches ShowPanel, so early
        // ticks do nothing.
        if(m_currentData ==null)
        {
            return;
        }
        // Rich text lets any markup in the countdown content render.
        m_countDown.supportRichText = true;
        m_countDown.text = m_currentData.DurationTimeCountDownContent;
    }

    public void SetScriptName(string scriptName)
    {
        m_scriptName = scriptName;
    }

    void ShowPanel()
    {
        nowDataList = null;
        // Takes the first activity of this type, so the model must hold at least one.
        m_currentData = ActivityModel.Inst.GetActivityListByType<ActivityTotalRecharge>(m_scriptName)[0];
        m_Desc.text = m_currentData.desc;
        CountDown();

        nowDataList = m_currentData.ActivityRechargeDataList;
        // Sorts tiers by ItemState ascending, with ties ordered by Sid. For example, states 2, 0,
        // 1 are shown as 0, 1, 2.
        nowDataList = nowDataList.OrderBy(v => v.ItemState).ThenBy(v => v.Sid).ToList();
        m_MyScrollList.StartUpdataDragInfo(nowDataList.Count, RefreshItem, "TSUprefabs/ActivetySystem/Item/RechargeActivityItem");
    }

    /// <summary>
    /// The params signature lets this method serve as the RechargeSucceed handler; the arguments
    /// are ignored.
    /// </summary>
    void RefreshPanel(params object[] args)
    {
        ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet(m_scriptName, ShowPanel);
    }
    /// <summary>
    /// for scrollView
    /// </summary>
    /// <param name="Trns"></param>
    /// <param name="index"></param>
    void RefreshItem(Transform Trns, int index)
    {
        // Adds the row component when the cell has none, so recycled cells are reused.
        RechargeTotalActivityItem item = Trns.GetComponent<RechargeTotalActivityItem>();
        if (null == item)
        {
            item = Trns.gameObject.AddComponent<RechargeTotalActivityItem>();
        }
        item.InitView(m_currentData, nowDataList[index],this);
    }
    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.TotalRechargeActivityWindow, null);
        Main.Inst.GlobalEvent.RemoveEvent(eName.RechargeSucceed, RefreshPanel);
    }
}
