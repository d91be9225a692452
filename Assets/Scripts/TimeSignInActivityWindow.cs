/*
 * Time-limited sign-in activity window. Initialization asks ActivityModel for the details of the
 * "active_sign_in" activity over the network, and ShowPanel runs when they arrive. ShowPanel reads
 * the short info and the first TimeSignInActivityData, fills the title, description and countdown,
 * and binds one scroll row per recharge entry. OnTimer then redraws the countdown every 60 seconds
 * until the window is destroyed.
 */
using UnityEngine;
using YoukiaUnity.GUI;
using System;
using UnityEngine.UI;
using YoukiaUnity.App;
using NetLib;
using YoukiaCore;
/// <summary>
/// 时间签到
/// </summary>
class TimeSignInActivityWindow : GuiTreeController
{
    string ItemPath = "TSUprefabs/ActivetySystem/Item/TimeSignInActivityItem";

    AorButton m_CloseBtn;
    Text m_DescTxt;
    Text m_CountDownTxt;
    Text m_TitleTxt;
    AorImage m_StateImg;
    Transform m_Panel;
    MyScrollList m_MyScrollList;

    Transform m_Transform;

    TimeSignInActivityData m_ActivityData;
    ActivityShortInfo m_ActivityShortInfo;

    public override void OnAwake()
    {
        base.OnAwake();
        if (CommonModel.Inst.IsNeedAdapter)
        {
            // On devices that need adaptation, the Window# root's pivot is adjusted before the
            // child references below are found.
            CommonModel.Inst.SetFakeCenterPiovot(transform.Find("Window#").GetComponent<RectTransform>());
        }

        m_Transform = transform;
        m_CloseBtn = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        m_DescTxt = m_Transform.Find("Window#/Panel/InfoRoot/Desc").GetComponent<Text>();
        m_CountDownTxt = m_Transform.Find("Window#/Panel/InfoRoot/Time/CountDown").GetComponent<Text>();
        m_TitleTxt = m_Transform.Find("Window#/Background/head/Text").GetComponent<Text>();
        m_StateImg = m_Transform.Find("Window#/Panel/InfoRoot/State").GetComponent<AorImage>();
        m_Panel = m_Transform.Find("Window#/Panel/panel");
        m_MyScrollList = m_Transform.Find("Window#/Panel/panel/ScrollList").GetComponent<MyScrollList>();
    }

    protected override void Initialization()
    {
        base.Initialization();
        // The close listener is added here, not in OnAwake, so each Initialization adds another
        // listener to the same button.
        m_CloseBtn.onClick.AddListener(() => CloseView());

        ActivityModel.Inst.GetActivityDetailInfoByScriptNameFromNet("active_sign_in", ShowPanel, "");
    }

    void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.TimeSignInActivityWindow);
    }

    void ShowPanel()
    {
        m_ActivityShortInfo = ActivityModel.Inst.GetActivityShortInfoByScriptName("active_sign_in");
        // Takes the first entry of this type; an empty list throws here.
        m_ActivityData = ActivityModel.Inst.GetActivityListByType<TimeSignInActivityData>("active_sign_in")[0];
        m_CountDownTxt.text = m_ActivityShortInfo.DurationTimeCountDownContent;
        m_DescTxt.text = m_ActivityData.desc;
        m_TitleTxt.text = m_ActivityData.activityName;
        RefreshView();
        OnTimer();
    }

    void OnTimer()
    {
        // The timer may fire after the window is destroyed; Unity's overloaded == catches that and
        // ends the refresh chain.
        if (this == null || gameObject == null)
        {
            return;
        }
        //刷新活动倒计时
        m_CountDownTxt.text = m_ActivityShortInfo.DurationTimeCountDownContent;
        // Removing before adding keeps a single pending registration, so calling OnTimer more than
        // once, for example when ShowPanel runs again, does not stack timers.
        TimerManager.RemoveTimer(OnTimer);
        TimerManager.AddTimer(60f, OnTimer);
    }

    /// <summary>
    /// 刷新界面 
    /// </summary>
    public void RefreshView()
    {
        m_MyScrollList.StartUpdataDragInfo(m_ActivityData.TimeSignInActivityRechargeDatas.Count, RefreshItem, ItemPath);
    }

    public void RefreshItem(Transform itemTrans, int index)
    {
        // Scroll rows are reused, so the item component is added only the first time a row is
        // bound and then reused for later indexes.
        if (itemTrans.gameObject.GetComponent<TimeSignInActivityItem>() == null)
        {
            itemTrans.gameObject.AddComponent<TimeSignInActivityItem>().RefreshItem(m_ActivityData.TimeSignInActivityRechargeDatas[index], m_ActivityShortInfo.sid, index);
        }
        else
        {
            itemTrans.GetComponent<TimeSignInActivityItem>().RefreshItem(m_ActivityData.TimeSignInActivityRechargeDatas[index], m_ActivityShortInfo.sid, index);
        }
    }
}
