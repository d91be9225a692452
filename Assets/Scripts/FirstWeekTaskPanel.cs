/*
 * Lists the tasks for one first-week panel type in a recycling scroll list. SetPanel sorts the
 * given list in place and starts the scroll with one row per task, and RefreshItem fills each
 * visible row. A global RefreshFirstWeeksTaskPanel event re-sorts the list and redraws the rows
 * while the panel is active. Each row shows the description, the progress, reward cells up to the
 * number of its Items children, and a claim button that is un-greyed only for a started task that
 * is finished but not yet claimed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using YoukiaUnity.App;

internal class FirstWeekTaskPanel : MonoSwitch
{
    MyScrollList myscrolllist;

    /// <summary>
    /// Held by reference, so SetPanel's Sort also reorders the caller's list.
    /// </summary>
    List<TaskItemData> dataList;
    const string taskItemPath = "TSUprefabs/FirstWeekActivity/FirstWeekTaskItem";

    public override void OnAwake()
    {
        base.OnAwake();
        myscrolllist = transform.Find("TaskList").GetComponent<MyScrollList>();
    }

    protected override void Initialization()
    {
        base.Initialization();
        Main.Inst.GlobalEvent.AddEvent(eNameUI.RefreshFirstWeeksTaskPanel, RefreshPanel);
    }

    public void SetPanel(List<TaskItemData> _dataList)
    {
        dataList = _dataList;
        dataList.Sort(TaskSystemModel.Inst.TaskSortComparer);
        // The row count is fixed here to the list length; RefreshPanel redraws the shown rows
        // without changing it.
        myscrolllist.StartUpdataDragInfo(dataList.Count, RefreshItem, taskItemPath, 0);
    }

    private void RefreshPanel(params object[] args)
    {
        // An inactive panel, as when the shop type is selected, skips the refresh; SetPanel
        // redraws it the next time tasks are shown.
        if (gameObject.activeSelf == false)
            return;
        dataList.Sort(TaskSystemModel.Inst.TaskSortComparer);
        myscrolllist.RefreshAllShowItem();
    }
    private void RefreshItem(Transform trans, int index)
    {
        // Ignores any row index the scroll list asks for that lies outside dataList.
        if (index >= dataList.Count || index < 0)
            return;
        TaskItemData _data = dataList[index];
        trans.Find("Title/Text").GetComponent<Text>().text = _data.BaseData.TaskDescription;
        trans.Find("Title/Text").GetComponent<Text>().fontSize = 20;
        // Unfinished tasks show their current progress and finished ones show the maximum, while
        // tasks not yet started show 0. For example, max 10 and current 4 on a started, unfinished
        // task gives 4 and 10.
        int progress = _data.StateForServer == TaskState.UnFinish ? _data.CurrentProgressValue : _data.MaxProgressValue;
        if (!_data.IsTaskStart())
            progress = 0;
        trans.Find("Progreess").GetComponent<Text>().text = Lang.get("Task_Progress", progress, _data.MaxProgressValue);
        trans.Find("Progreess").GetComponent<Text>().rectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Right, 40, 0);
        long[][] data = TaskSystemModel.Inst.ParseAwardData(_data.BaseData.rewardArr);
        List<ItemData> items = BagManager.Inst.GetItemListForConfig(data);
        Transform itemParent = trans.Find("Items");
        // Reward cells are children named 1, 2, 3 and so on, and cell i+1 is shown only when an
        // i-th reward exists.
        for (int i = 0; i < itemParent.childCount; i++)
        {
            Transform item = itemParent.Find((i + 1).ToString() + "");
            item.gameObject.SetActive((i < items.Count));
            if (i < items.Count)
            {
                ItemPref pref = item.GetComponent<ItemPref>();
                pref.SetData(items[i]);
                pref.ShowName(false);
            }
        }
        AorButton _getBtn = trans.Find("GetBtn").GetComponent<AorButton>();
        Text getBtnTxt = _getBtn.transform.Find("Text").GetComponent<Text>();
        getBtnTxt.fontSize = 18;
        // The label comes from the server state, replaced by the not-started text, or by the ended
        // text when an ended task is still unfinished.
        string stateStr = GetTaskStateStr(_data.StateForServer);
        if(!_data.IsTaskStart())
            stateStr = Lang.get("FirstWeek_UnStart");
        else if(_data.IsTaskEnd() && _data.StateForServer == TaskState.UnFinish)
            stateStr = Lang.get("FirstWeek_End");
        getBtnTxt.text = stateStr;
        _getBtn.SetGrayWithInteractable(_data.StateForServer != TaskState.FinishButNotAward || !_data.IsTaskStart());
        // A new event replaces the listener bound when this recycled row last showed another task.
        _getBtn.onClick = new Button.ButtonClickedEvent();
        _getBtn.onClick.AddListener(()=> {
            FirstWeekActivityModel.Inst.GetTaskAward(_data);
        });
    }


    /// <summary>
    /// Any state not listed gives an empty string.
    /// </summary>
    private string GetTaskStateStr(TaskState state)
    {
        string str = "";
        switch (state)
        {
            case TaskState.UnFinish:
                str = Lang.get("FirstWeekTaskPanel_1");
                break;
            case TaskState.FinishButNotAward:
                str = Lang.get("OnlineGift_CanGet");
                break;
            case TaskState.FinishAndGetAward:
                str = Lang.get("Task_HasFinish");
                break;
        }
        return str;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Main.Inst.GlobalEvent.RemoveEvent(eNameUI.RefreshFirstWeeksTaskPanel, RefreshPanel);
    }
}
