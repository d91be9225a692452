/*
 * Fills one row of a town task list and binds its buttons, in one of two layouts chosen by
 * panelType. In the CityTask layout, the single button accepts the task after several checks
 * against MapTownTaskModel. In the ActiveTack layout, the row shows where the task came from and
 * its progress; the button abandons an unfinished task or claims a finished one, and a second
 * button goes to the task. SetData receives the owning MyScrollList so that, after an abandon or
 * claim, the row can shrink the whole list by one or close the window when nothing remains. Awards
 * are drawn by RefreshAwardItem from the awardItemData field that SetData fills.
 */
using System;
using System.Collections.Generic;
using YoukiaUnity.App;
using YoukiaCore;
using UnityEngine.UI;
using UnityEngine;
/// <summary>
/// 城镇任务项
/// </summary>
public class MapTownTaskItem : MonoSwitch
{
    private AorImage taskIcon;
    private Text taskName;
    private Text taskDesc;
    private MyScrollList awardScrollList;
    private AorButton btn1;
    private AorButton btn2;
    private Text btn1Name;

    private TownTaskData showdata;
    private List<ItemData> awardItemData;

    private Text taskFrom;
    private Text taskPross;
    /// <summary>
    /// This value is read in OnAwake, so it must hold its final value before OnAwake runs. The two
    /// title Text fields are looked up only for ActiveTack and are used only in that layout.
    /// </summary>
    public PanelType panelType = PanelType.CityTask;
 
    public enum PanelType
    {
        CityTask = 0,//城镇任务
        ActiveTack,//当前任务
    }

    public override void OnAwake()
    {
        base.OnAwake();
        taskIcon = this.transform.Find("Icon/InnerIcon").GetComponent<AorImage>();
        taskName = this.transform.Find("TaskTitle/Writing").GetComponent<Text>();
        taskDesc = this.transform.Find("Description").GetComponent<Text>();
        awardScrollList =transform.Find("AwardScrollList").GetComponent<MyScrollList>();
        btn1 = this.transform.Find("BtnRoot/Btn1").GetComponent<AorButton>();
        btn2 = this.transform.Find("BtnRoot/Btn2").GetComponent<AorButton>();
        btn1Name =btn1.transform.Find("Writing").GetComponent<Text>();
        //个人任务
        if (panelType == PanelType.ActiveTack)
        {
            Transform title =this.transform.Find("Title");
            taskFrom = title.Find("Text1").GetComponent<Text>();
            taskPross = title.Find("Text2").GetComponent<Text>();
        }
    }
    protected override void Initialization()
    {
        base.Initialization();
    }

    /// <summary>
    /// 设置数据
    /// </summary>
    /// <param name="_showdata"></param>
    /// <param name="scrollList"></param>
    public void SetData(TownTaskData _showdata,MyScrollList scrollList)
    {
        this.showdata = _showdata;
        taskIcon.LoadImage("Ui/TagIcon/TagIcon2_RGB", showdata.BaseData.TaskIcon, null, "Ui/TagIcon/TagIcon4");
        taskName.text = showdata.BaseData.TaskName;
        taskDesc.text = showdata.BaseData.TaskDescription;
        // rewardArr is parsed into rows of numbers and then into ItemData. The list is kept in a
        // field because RefreshAwardItem reads it by index.
        long[][] awards = TaskSystemModel.Inst.ParseAwardData(showdata.BaseData.rewardArr);
        awardItemData = BagManager.Inst.GetItemListForConfig(awards,1);
        // The task's town is looked up by TownSid, and at that town's max level the first 90801
        // award is removed from the shown list.
        MiniMapTownData ShowData = MapTownModel.Inst.TownDataS[_showdata.TownSid];
        if (ShowData.Lv == ShowData.config.maxlevel)
        {
            ItemData da = awardItemData.Find(_da => _da.sid == 90801);
            awardItemData.Remove(da);
        }
        awardScrollList.StartUpdataDragInfo(awardItemData.Count, RefreshAwardItem);
        
        // Both click events are replaced on every call, so repeated SetData calls do not add
        // listeners. btn2 stays hidden unless an active task is unfinished.
        btn1.onClick = new Button.ButtonClickedEvent();
        btn2.onClick = new Button.ButtonClickedEvent();
        btn2.gameObject.SetActive(false);
        switch (panelType)
        {
            case PanelType.CityTask:
                btn1Name.text = Lang.get("Map_TownTask_BtnName1");
                // An accepted task shows a grey button, but its listener still runs and reports
                // the state instead of sending a request.
                btn1.SetGray(showdata.IsGetTask);
                //领取任务
                btn1.onClick.AddListener(() =>
                {
                    //已经领取此任务
                    if (showdata.IsGetTask)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Map_TownTask_Tip4"), 0.5f, 0f, false);
                        return;
                    }

                    //今日已经领取过任务了
                    if (MapTownTaskModel.Inst.CanGetNewTask()==false)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Map_TownTask_Tip3", MapTownTaskModel.Inst.TodayGetTaskNum(),
                            MapTownTaskModel.Inst.MaxCanGetCount), 0.5f, 0f, false);
                        return;
                    }

                    //有老任务未完成
                    if (MapTownTaskModel.Inst.HasOldTask())
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Map_TownTask_Tip7"), 0.5f, 0f, false);
                        return;
                    }

                    //缺少其他城镇任务完成情况
                    if (MapTownTaskModel.Inst.CanGetTaskById(showdata.SID)==false)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Map_TownTask_Tip5"), 0.5f, 0f, false);
                        return;
                    }

                    //领取任务
                    GameNetBase.getNet<TaskSystemNet>().AcceptTownTask(showdata.TownSid,showdata.SID, (object obj) => {
                        // After the server accepts, the model and this row's data are marked as
                        // accepted. SetData then runs again, which redraws the row and rebinds
                        // both buttons, with btn1 now grey.
                        MapTownTaskModel.Inst.AcceptTownTask(showdata.TownSid, showdata.SID);
                        showdata.IsGetTask = true;
                        SetData(showdata, scrollList);
                        PopViewManager.Instance.ShowFloatView(Lang.get("Map_TownTask_Tip6"), 0.5f, 0f, false);
                    });
                });
                break;
            case PanelType.ActiveTack:
                MiniMapTownData townData = showdata.TownData;
                // The town-type label key is built from the enum's integer value.
                string typeStr = Lang.get("Map_Town_Type_" + (int)townData.TownType);
                taskFrom.text = Lang.get("Map_TownTask_Tip1", townData.config.name, townData.Lv,typeStr);
                btn1Name.text = Lang.get("Task_Get");
                // An unfinished task shows its progress, a red abandon button and the go-to
                // button. Otherwise the button is green and reads get, or already got once the
                // award was taken.
                if (showdata.State == (int)TaskState.UnFinish)
                {
                    taskPross.text = Lang.get("Task_Progress",showdata.CurrentProgressValue,showdata.MaxProgressValue);
                    btn1Name.text = Lang.get("Task_Abandon");
                    btn1.GetComponent<AorImage>().LoadImage("Ui/Common_New/Common_New_RGB", "Button_Red_1");
                    btn2.gameObject.SetActive(true);
                }
                else
                {
                    btn1.GetComponent<AorImage>().LoadImage("Ui/Common_New/Common_New_RGB", "Button_Green_1");
                    taskPross.text = ColorTools.HandlerTextAddColor(new Color32(144, 185, 153, 0), Lang.get("Task_HasFinish"));
                    if ((int)showdata.State == (int)TaskState.FinishAndGetAward)
                    {
                        btn1Name.text = Lang.get("Task_HasGet");
                    }
                }

                //前往按钮
                btn2.onClick.AddListener(() =>
                {
                    //任务未完成时前往
                    if (showdata.State == TaskState.UnFinish)
                    {
                        showdata.TaskGoTo();
                    }
                });

                //放弃按钮/领取按钮
                btn1.onClick.AddListener(() =>
                {
                    // Only UnFinish and FinishButNotAward do anything; clicking a task whose award
                    // was already taken has no effect.
                    switch (showdata.State)
                    {
                        case TaskState.UnFinish:
                            //当前任务已达到每日最大放弃任务之上
                            if (!MapTownTaskModel.Inst.IsCanAbandonTask)
                            {
                                PopViewManager.Instance.ShowFloatView(Lang.get("MapTownTask_Tip2", MapTownTaskModel.Inst.MaxCanAbandonCount), 0.5f, 0f);
                                return;
                            }
                            // The daily abandon limit is checked before the confirm dialog opens,
                            // and the abandon request is sent only from the dialog's callback.
                            PopViewManager.Instance.ShowConfirmView(Lang.get("MapTownTask_Tip3"), "", "", delegate (object[] ret)
                            {
                                GameNetBase.getNet<TaskSystemNet>().AbandonTownTask(showdata.SID, showdata.TownSid,delegate () 
                                {
                                    // The abandon counter and the task data are updated locally
                                    // after the server returns, before the list is redrawn.
                                    MapTownTaskModel.Inst.HasAandonTaskCount++;
                                    TaskSystemModel.Inst.ClearTaskItemDataByStateAndSIDAndType(TaskType.MapTownTask,showdata.SID, TaskState.UnFinish);

                                    // The list shrinks by one. With DataCount 3, the remaining two
                                    // rows are redrawn; with DataCount 1 the result is 0, so the
                                    // town task button is refreshed and the check window is closed
                                    // instead.
                                    int dataTotal = scrollList.DataCount - 1;
                                    if (dataTotal > 0)
                                    {
                                        scrollList.RefreshAllShowItem(dataTotal);
                                    }
                                    else
                                    {
                                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshTownTaskBtn);
                                        ShowWindowManager.Instance.CloseUI(Def.eWindowType.TownTaskCheckWindow);
                                    }
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshTownTaskCheckWindow);
                                    PopViewManager.Instance.ShowFloatView(Lang.get("MapTownTask_Tip1"), 0.5f, 0f);
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Task_All);
                                    // 刷新数据…TownTask
                                    MapTownTaskModel.Inst.SetTaskDataListWithTownChange(showdata.TownSid);
                                });
                            });
                            break;
                        case TaskState.FinishButNotAward:
                            // Claiming parses the reply into awards and shows them. It then marks
                            // the task as awarded locally and shrinks the list the same way as
                            // abandoning.
                            GameNetBase.getNet<TaskSystemNet>().OnGetReward(showdata.SID, showdata.TownSid, (object _ReturnAward) => {
                                ErlArray ea = _ReturnAward as ErlArray;
                                //获取奖励数据
                                List<AwardData> ReAwardData = PlayerModel.Inst.ParseAward(ea, 2);
                                //显示奖励界面
                                GetAwardManager.Instance.ShowGetAwardWindow(ReAwardData);

                                showdata.State = TaskState.FinishAndGetAward;
                                int dataTotal = scrollList.DataCount - 1;
                                if (dataTotal > 0)
                                {
                                    scrollList.RefreshAllShowItem(dataTotal);
                                }
                                else
                                {
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshTownTaskBtn);
                                    ShowWindowManager.Instance.CloseUI(Def.eWindowType.TownTaskCheckWindow);
                                }
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.MapTownTask);
                            });
                            break;
                    }
                });
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 刷新奖励
    /// </summary>
    /// <param name="t"></param>
    /// <param name="index"></param>
    private void RefreshAwardItem(Transform t ,int index)
    {
        // index comes from the award scroll list, whose count was set from awardItemData.Count in
        // SetData.
        ItemData awardInfo = awardItemData[index];
        t.GetComponent<ItemPref>().SetData(awardInfo);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }
}
