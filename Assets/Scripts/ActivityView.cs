/*
 * Builds and runs the activity list window. Initialization reads an optional target activity name
 * from the window start arguments, binds the close button, fills the scroll list and subscribes to
 * the global add, delete and close events. RefreshPanel filters the model's activity entries and
 * groups them into running, not-started and ended lists, each ordered by serialNumber. It joins
 * them in that order into the nowDataList field and gives the count and RefreshItem to the scroll
 * list. The scroll list then calls RefreshItem for each row it shows, and OnDestroy removes the
 * same three handlers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.GUI;
using YoukiaUnity.GUI.AorUI.layout;

/// <summary>
/// 活动界面
/// </summary>
class ActivityView : GuiTreeController
{

    AorWindowBase m_AorWindowBase;

    //活动tag显示条件
    bool m_showSignIn = false;//签到是否显示

    private AorButton m_btnClose;
    private Transform m_Panel;

    private MyScrollList m_MyScrollList;
    private List<ActivityShortInfo> nowDataList = null;

    private int m_currentIndex;
    private string m_targetActivityScriptName;
    private Transform m_Transform;

    public override void OnAwake()
    {
        base.OnAwake();
        // Cached here because Initialization and RefreshPanel look up every child through
        // m_Transform.
        m_Transform = transform;
        m_Transform.Find("BG").GetComponent<AorRawImage>().LoadImage("Textures/bg_Common");
    }

    protected override void Initialization()
    {
        base.Initialization();

        object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.ActivityView);
        if (args != null && args.Length != 0)
        {
            // When this is set, RefreshPanel opens the list scrolled to the entry with this
            // scriptName.
            m_targetActivityScriptName = (string)args[0];
        }

        m_Panel = m_Transform.Find("Window#/Panel");
        m_MyScrollList = m_Transform.Find("Window#/Panel/ScrollList").GetComponent<MyScrollList>();
        m_btnClose = m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>();
        GameUtils.JustAddOneButtonEvent(m_btnClose, CloseView);

        // The list is filled once before the add and delete listeners are attached, and both
        // listeners call RefreshPanel again.
        RefreshPanel();

        Main.Inst.GlobalEvent.AddEvent(eName.AddActivity, AddActivity);
        Main.Inst.GlobalEvent.AddEvent(eName.DeletActivity,DeletActivity);
        YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.DropSourceView_Close, OnReceieveCloseView);
  
        // Opening the window clears the activity red point.
        ActivityModel.Inst.ShowRedPoint = false;
    }


    private void AddActivity(params object[] args)
    {
        RefreshPanel();
    }

    private void DeletActivity(params object[] args)
    {
        // Deletion resets the start index to 0, so the rebuilt list does not keep an index that
        // may now be past its end.
        m_currentIndex = 0;
        RefreshPanel();
    }

    private void OnReceieveCloseView(params object[] args)
    {
        CloseView();
    }

    private void RefreshPanel(params object[] args)
    {
        // This local list shadows the field and is only assigned to it once complete, so
        // RefreshItem never sees a half-built list.
        List<ActivityShortInfo> nowDataList = new List<ActivityShortInfo>();
        List<ActivityShortInfo> notStartedList = new List<ActivityShortInfo>();
        List<ActivityShortInfo> runningList = new List<ActivityShortInfo>();
        List<ActivityShortInfo> endedList = new List<ActivityShortInfo>();

        var normalActivities = ActivityModel.Inst.ActivityShortInfoList;
        int keyCount = normalActivities.Count;

        for (int i = 0; i < keyCount; i++)
        {
            ActivityShortInfo info = normalActivities[i];

            //不显示诀别书活动
            if (info.scriptName == "active_seek_precious" || info.scriptName == "active_sworn_brothers" || info.scriptName == "active_spring_red_packet")
            {
                continue;
            }

            if(info.State == 2)
            {
                // Entries with State 2 are removed from the model's own list. Decrementing i and
                // keyCount keeps the index on the element that shifted into this slot. Example:
                // with 5 entries and a removal at i=2, the next pass checks the old fourth entry
                // at i=2 and the loop stops at 4.
                ActivityModel.Inst.ActivityShortInfoList.Remove(info);
                i--;
                keyCount--;
                continue;
            }
                
            if (info.config.visible != 1)
            {
                continue;
            }

            //礼包兑换
            if (info.scriptName.Equals(Def.ActivityScriptName_GiftCodeExchange) && !PlayerModel.Inst.IsOpenGM(Def.GMType.Libao))
            {
                continue;
            }

            // Entries with TimeType 1 count as running whatever their State is.
            if (info.config.TimeType == 1)
            {
                runningList.Add(info);
                continue;
            }
                

            if(info.State == 0)
                notStartedList.Add(info);
            if(info.State == 1)
                runningList.Add(info);
            if(info.State == 2)
                endedList.Add(info); 
        }

        // Each group is sorted by serialNumber on its own, so running entries with serials 3 and 1
        // come out as 1 then 3. They still come before every not-started entry.
        runningList = runningList.OrderBy(v => v.serialNumber).ToList();

        endedList = endedList.OrderBy(v => v.serialNumber).ToList();

        notStartedList = notStartedList.OrderBy(v => v.serialNumber).ToList();
        
        for (int i = 0; i < runningList.Count; ++i)
            nowDataList.Add(runningList[i]);

        for (int i = 0; i < notStartedList.Count; ++i)
            nowDataList.Add(notStartedList[i]);

        for (int i = 0; i < endedList.Count; ++i)
            nowDataList.Add(endedList[i]);


        if (!string.IsNullOrEmpty(m_targetActivityScriptName))
        {
            int _count = nowDataList.Count;
            // If no entry matches, m_currentIndex keeps its previous value (0 on first open).
            for (int i = 0; i < _count; i++)
            {
                if (nowDataList[i].scriptName.Equals(m_targetActivityScriptName))
                {
                    m_currentIndex = i;
                    break;
                }
            }
        }

        this.nowDataList = nowDataList;
        // The scroll list gets the row count, the row callback, the row prefab path and the index
        // to start at.
        m_MyScrollList.StartUpdataDragInfo(this.nowDataList.Count, RefreshItem, "TSUprefabs/ActivetySystem/Item/ActivityItems/ActivityItem",m_currentIndex);
    }

    private void RefreshItem(Transform Trns, int index)
    {
        // Rows are reused by the scroll list, so the ActivityItem component is added only the
        // first time a row is bound.
        ActivityItem item = Trns.GetComponent<ActivityItem>();
        if(null == item)
        {
            item = Trns.gameObject.AddComponent<ActivityItem>();
        }
        item.InitView(nowDataList[index]);
    }

    private void CloseView()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.ActivityView);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Marks in the model that the window has been closed, then detaches the handlers added in
        // Initialization.
        ActivityModel.Inst.HasCloseView = true;
        Main.Inst.GlobalEvent.RemoveEvent(eName.AddActivity, AddActivity);
        Main.Inst.GlobalEvent.RemoveEvent(eName.DeletActivity, DeletActivity);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.DropSourceView_Close, OnReceieveCloseView);
    }
}
