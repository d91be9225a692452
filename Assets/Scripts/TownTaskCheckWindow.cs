/*
 * Shows the player's accepted town tasks: a header with today's accepted count against the daily
 * maximum, a help button, and a scroll list of MapTownTaskItem rows. OnAwake subscribes
 * RefreshTopPanel and RefreshView to global events, and OnDestroy removes both and clears the
 * model's task data. Initialization draws everything once.
 */
using UnityEngine.UI;
using System;
using MTTRes;
using YoukiaUnity.App;
using YoukiaCore;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 个人任务界面
/// </summary>
public class TownTaskCheckWindow : MonoSwitch
{
    private Text cityInfo;
    private Text traskProssInfo;
    private AorButton helpBtn;
    private MyScrollList taskList;
    // Use this for initialization
    public override void OnAwake()
    {
        base.OnAwake();

        Transform confirm = transform.Find("Confirm");

        Button close = transform.Find("Confirm/btn_close").GetComponent<AorButton>();
        close.onClick.AddListener(Close);

        Transform topPanel = confirm.Find("TopPanel");
        cityInfo = topPanel.Find("Name").GetComponent<Text>();
        traskProssInfo = topPanel.Find("Num").GetComponent<Text>();
        helpBtn = topPanel.Find("Help").GetComponent<AorButton>();
        taskList = confirm.Find("TaskList").GetComponent<MyScrollList>();
        // The same delegates are passed to RemoveEvent in OnDestroy, so these handlers must stay
        // the ones registered here.
        Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshTownTaskCheckWindow, RefreshTopPanel);
        Main.Inst.GlobalEvent.AddEvent(TaskChangeEvent.RefreshView, RefreshView);
    }

    public void Close()
    {
        ShowWindowManager.Instance.CloseUI(Def.eWindowType.TownTaskCheckWindow);
    }
    protected override void Initialization()
    {
        base.Initialization();
        RefreshView();
    }

    public void RefreshView(params object[] _Args)
    {
        RefreshTopPanel();
        RefreshTaskList();
    }

    private void RefreshTopPanel(params object[] _Args)
    {
        cityInfo.text = Lang.get("Map_TownTask_Tip2",MapTownTaskModel.Inst.TodayGetTaskNum(),MapTownTaskModel.Inst.MaxCanGetCount);
        // The help listener is replaced on each refresh, so repeated refresh events do not stack
        // handlers.
        helpBtn.onClick = new Button.ButtonClickedEvent();
        helpBtn.onClick.AddListener(() =>
        {
            string btnIntroDesStr = Lang.getLang("TownTaskCheckDesc");
            PopViewManager.Instance.ShowIntroductionView(btnIntroDesStr);
        });
    }

    /// <summary>
    /// 刷新个人任务列表
    /// </summary>
    private void RefreshTaskList()
    {
        List<TaskItemData> taskTownList = MapTownTaskModel.Inst.GetTaskList();
        // An empty list is hidden and not rebuilt.
        taskList.gameObject.SetActive(taskTownList.Count > 0);
        if (taskTownList.Count == 0) { return; }
        taskList.StartUpdataDragInfo(taskTownList.Count, (Transform item, int index) =>
       {
           // When a row shrinks the list through RefreshAllShowItem, DataCount no longer matches
           // the captured list. The task list is then fetched again from the model before it is
           // indexed.
           if (taskList.DataCount != taskTownList.Count)
           {
               taskTownList = MapTownTaskModel.Inst.GetTaskList();
           }
           item.GetComponent<MapTownTaskItem>().SetData(taskTownList[index] as TownTaskData, taskList);
       },"TSUprefabs/MapView/TownTaskCheckItem");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MapTownTaskModel.Inst.ClearMineTaskData();
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshTownTaskCheckWindow, RefreshTopPanel);
        Main.Inst.GlobalEvent.RemoveEvent(TaskChangeEvent.RefreshView, RefreshView);
    }
}
