/*
 * Holds the player's task state for the client as one lazily created shared instance: a list of
 * held tasks, the claimed reward box indices, and timing points for refreshing offline tasks.
 * Server snapshots (ReadServerTaskData) replace the list, and pushes (ReadServerPushTaskData)
 * merge into it by SID; both end in RefreshAllTaskS, which recomputes every task and raises
 * RefreshView for the views. Query methods filter, count and sort that list for the UI, and work
 * out activity points and box states from config tables. Init must run after construction to
 * register event handlers, and Dispose removes the same handlers and resets the shared instance.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;

/// <summary>
/// Model for the task system; the constructor already asks TaskSystemNet for task info, while event
/// wiring waits for Init.
/// </summary>
public class TaskSystemModel:ModelBase
{
    /// <summary>
    /// Backing field for Inst; Dispose sets it to null so the next Inst access builds a fresh model
    /// and sends a new task info request.
    /// </summary>
    private static TaskSystemModel mInst;
    /// <summary>
    /// 单例
    /// </summary>
    public static TaskSystemModel Inst
    {
        // Created on first access, so the constructor's network request runs only at that moment.
        get
        {
            if(mInst==null)
            {
                mInst=new TaskSystemModel();
            }
            return mInst;
        }
    }

    #region 基础数据
    private TaskAwardBoxConfig[] mBaseAwardBoxDataS;
    /// <summary>
    /// 基础住箱子表数据
    /// </summary>
    public TaskAwardBoxConfig[] BaseAwardBoxDataS
    {
        // The config table is read only once, on first access, and cached in mBaseAwardBoxDataS
        // for later reads.
        get
        {
            if(mBaseAwardBoxDataS==null)
            {
                mBaseAwardBoxDataS=ConfigManager.Instance.GetConfigDic<TaskAwardBoxConfig>();
            }
            return mBaseAwardBoxDataS;
        }
    }
    #endregion

    #region 当前数据
    /// <summary>
    /// 当前宝箱数据
    /// </summary>
    public TaskAwardBoxConfig CurrentAwardBoxData
    {
        // Picks the first entry in array order whose id is at least the player level; with ids 10,
        // 20, 30 in that order and level 15 it returns the entry with id 20.
        get
        {
            TaskAwardBoxConfig retData=null;
            for(int i=0;i<BaseAwardBoxDataS.Length;i++)
            {
                if(PlayerModel.Inst.Lv<=(int)BaseAwardBoxDataS[i].id)
                {
                    retData=BaseAwardBoxDataS[i];
                    break;
                }
            }
            // Null when the level is above every id; GetAwardBoxState and
            // GetUnclaimedAwardBoxCount read IntegralArr on this result directly.
            return retData;
        }
    }
    #endregion

    #region 服数据
    /// <summary>
    /// 服务器下发数据
    /// 已领取宝箱列表
    /// </summary>
    public List<int> GetBoxRewardList;
    /// <summary>
    /// 积分数
    /// </summary>
    public int Integral;
    /// <summary>
    /// 日常任务刷新次数
    /// </summary>
    public int DailyTaskHasRefreshTime;
    #endregion

    /// <summary>
    /// Both lists are created here before any server data can be read into them, so
    /// ReadServerTaskData can call Clear on them.
    /// </summary>
    public TaskSystemModel()
    {
        GetBoxRewardList=new List<int>();
        TaskList=new List<TaskItemData>();
        GameNetBase.getNet<TaskSystemNet>().OnUpDateTaskInfo();
    }
    ~TaskSystemModel()
    {

    }
    /// <summary>
    /// 挂机任务次数可刷
    /// </summary>
    private int mCanOfflineTaskCount = 1;
    /// <summary>
    /// When false, the RefreshTaskModel and OnFunctionUpdate events are ignored, and neither this
    /// model nor FirstWeekActivityModel recomputes its tasks.
    /// </summary>
    public bool IsCanRefresh = true;
    #region 挂机任务
    /// <summary>
    /// 自然刷时刷新挂机任务
    /// </summary>
    private void NatureRefreshOfflineTaskS()
    {
        // Seconds elapsed in the current day; every queued delay below is measured against this
        // value and against OfflineRefreshTimingS, which must be sorted ascending.
        int currentSec=GameUtils.GetCurrentDaySecondS();
        for(int i=0;i<OfflineRefreshTimingS.Count;i++)
        {
            // A fetch happens only when the current second equals a timing point exactly; in every
            // other case only the next wake-up is queued.
            if(currentSec==OfflineRefreshTimingS[i])
            {
                // Without a logged-in uid nothing is fetched. When offline, the fetch is deferred
                // through IsNeedReGetOfflineTaskInfo until ReConnected fires.
                if(!string.IsNullOrEmpty( PlayerModel.Inst.Uid))
                {
                    if(GameNetBase.isCounectEd)
                    {
                        IsNeedReGetOfflineTaskInfo=false;
                        GameNetBase.getNet<TaskSystemNet>().OnGetOfflineTask(()=>{});
                    }
                    else
                    {
                        IsNeedReGetOfflineTaskInfo=true;
                    }
                }
                MSGQueueItemData mData;
                // After the last timing point of the day, the delay wraps to the first point of
                // the next day; with points 3600 and 43200, a match at 43200 gives
                // 86400-43200+3600 = 46800 seconds.
                if(i==OfflineRefreshTimingS.Count-1)
                {
                    mData=new MSGQueueItemData(MSGQueueType.DailyTaskRefresh,1,TimeKit.GetSecondTime(),86400-currentSec+OfflineRefreshTimingS[0]);
                    // TimeOverDo points back to this method, so each run queues the run that
                    // follows and the cycle keeps going.
                    mData.TimeOverDo=NatureRefreshOfflineTaskS;
                }
                else
                {
                    mData=new MSGQueueItemData(MSGQueueType.DailyTaskRefresh,1,TimeKit.GetSecondTime(),OfflineRefreshTimingS[i+1]-currentSec);
                    mData.TimeOverDo=NatureRefreshOfflineTaskS;
                }
                MSGQuequeManager.Inst.AddToMSGQueue(mData);
                break;
            }
            else if(currentSec<OfflineRefreshTimingS[i])
            {
                // Since the list is ascending and earlier points were already passed, this is the
                // nearest future point; with current 1000 and point 3600 the delay is 2600
                // seconds.
                MSGQueueItemData mData=new MSGQueueItemData(MSGQueueType.DailyTaskRefresh,1,TimeKit.GetSecondTime(),OfflineRefreshTimingS[i]-currentSec);
                mData.TimeOverDo=NatureRefreshOfflineTaskS;
                MSGQuequeManager.Inst.AddToMSGQueue(mData);
                break;
            }
            else
            {
                // Every point is already past, so the wake-up is queued for the first point of
                // tomorrow. With an empty timing list, nothing is queued at all.
                if(i==OfflineRefreshTimingS.Count-1)
                {
                    MSGQueueItemData   mData=new MSGQueueItemData(MSGQueueType.DailyTaskRefresh,1,TimeKit.GetSecondTime(),86400-currentSec+OfflineRefreshTimingS[0]);
                    mData.TimeOverDo=NatureRefreshOfflineTaskS;
                    MSGQuequeManager.Inst.AddToMSGQueue(mData);
                }
            }
        }
    }
    /// <summary>
    /// 重新登录时刷新挂机任务
    /// </summary>
    private void OnReConnectRefresh(params object[] _Args)
    {
        // The flag is cleared before the request, so one reconnect triggers at most one deferred
        // fetch.
        if(IsNeedReGetOfflineTaskInfo)
        {
            IsNeedReGetOfflineTaskInfo=false;
            GameNetBase.getNet<TaskSystemNet>().OnGetOfflineTask(()=>{});
        }
    }
    /// <summary>
    /// 系统时间自动刷新挂机任务
    /// </summary>
    private void NaturalRefreshDailyTask()
    {
        // Fetches offline tasks and, once the request's callback runs, shows a localized floating
        // message for half a second.
        GameNetBase.getNet<TaskSystemNet>().OnGetOfflineTask(()=>{
            PopViewManager.Instance.ShowFloatView(Lang.get("TaskSystemModel_1"),.5f);
        });
    }
    /// <summary>
    /// Set when a timed refresh came up while disconnected; read and cleared by OnReConnectRefresh
    /// and cleared by Dispose.
    /// </summary>
    private bool IsNeedReGetOfflineTaskInfo;
    /// <summary>
    /// 服务器配置的挂机任务刷新时间点
    /// </summary>
    public List<int> OfflineRefreshTimingS;
    /// <summary>
    /// 得到服务器配置的挂机任务刷新时间点
    /// </summary>
    private void GetOfflineTaskRefreshTiming()
    {
        // The global definition is a '+'-separated list of integers, read here as seconds of the
        // day.
        string globData=GameUtils.GetGlobalDef(GlobalDef.Task_HangUpTaskRefreshTime);
        string[] spliData=globData.Split('+');
        for(int i=0;i<spliData.Length;i++)
        {
            // int.Parse throws on any non-numeric piece, including the empty piece left by a
            // trailing '+'. Values are appended without clearing, so each extra call adds another
            // copy of every point.
            OfflineRefreshTimingS.Add(int.Parse(spliData[i]));
        }
        // Sorted ascending, which the scheduling logic in NatureRefreshOfflineTaskS depends on.
        OfflineRefreshTimingS.Sort((a,b)=>a>b?1:-1);
    }
    #endregion

    #region 持有的任务列表

    /// <summary>
    /// 所有持有的任务
    /// </summary>
    public List<TaskItemData> TaskList;

    /// <summary>
    /// 根据任务的SID  和 任务状态 和任务类型把任务从任务列表中移出
    /// </summary>
    /// <param name="_Type">任务类型</param>
    /// <param name="_TaskSID">任务的SID</param>
    /// <param name="_State">任务状态</param>
    public void ClearTaskItemDataByStateAndSIDAndType(TaskType _Type,long _TaskSID, TaskState _State)
    {
        // Removes only the first entry that matches all three of type, SID and state; later
        // duplicates stay in the list.
        for(int i=0;i<TaskList.Count;i++)
        {
            if(TaskList[i].TaskType==_Type&&TaskList[i].SID==_TaskSID&&TaskList[i].State==_State)
            {
                TaskList.RemoveAt(i);
                break;
            }
        }
    }

    /// <summary>
    /// 添加任务列表里的属于某类型的元素
    /// </summary>
    public void AddToTaskList(TaskItemData _TaskItemData)
    {
        // No duplicate check is made here; callers that merge server data first try
        // IsReplaceTaskList.
        TaskList.Add(_TaskItemData);
    }

    /// <summary>
    /// 移出一个元素
    /// </summary>
    /// <param name="_TaskItemData"></param>
    private void RemoveFormTaskList(TaskItemData _TaskItemData)
    {
        TaskList.Remove(_TaskItemData);
    }

    /// <summary>
    /// 用新的某个任务数据替换老的相同任务数据
    /// </summary>
    /// <param name="_ItemData">要替换的对象</param>
    /// <returns>是否成功被替换</returns>
    public bool IsReplaceTaskList(TaskItemData _ItemData)
    {
        // Replaces the first matching entry in place and returns true, or returns false when
        // nothing matched.
        for(int i=0;i<TaskList.Count;i++)
        {
            // An incoming town task only replaces a held entry with the same SID that is still
            // UnFinish. Other types replace any entry with the same SID, whatever that entry's
            // type or state.
            if(_ItemData.TaskType==TaskType.MapTownTask)
            {
                if(_ItemData.SID==TaskList[i].SID&&TaskList[i].State==TaskState.UnFinish)
                {
                    TaskList[i]=_ItemData;
                    return true;
                }
            }
            else
            {
                if(_ItemData.SID==TaskList[i].SID)
                {
                    TaskList[i]=_ItemData;
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// 获取带有排序的某类型任务列表
    /// </summary>
    /// <param name="_TaskType"></param>
    /// <param name="_IsSort">是否排序</param>
    /// <param name="_IsAddBeforeStepTask">是否添加完成的前置任务</param>
    /// <returns></returns>
    public List<TaskItemData> GetTypeSortedTaskList(TaskType _TaskType,bool _IsSort=false,bool _IsAddBeforeStepTask=false)
    {
        // Builds a new list, so callers may change the result without touching TaskList.
        List<TaskItemData> retTaskData=new List<TaskItemData>();
        for(int i=0;i<TaskList.Count;++i)
        {
            if(TaskList[i].TaskType==_TaskType)
            {
                // Tasks whose level requirement is not met are left out, which also affects
                // IsHasMainTask and GetCurrentIntegral.
                if(TaskList[i].ReachLVRequest())
                {
                    retTaskData.Add(TaskList[i]);
                    #region 添加完成的任务
                    // Adds synthetic finished entries for steps 1 to Step-1 right after the real
                    // task; the sort below then reorders all of them.
                    if(_IsAddBeforeStepTask)
                    {
                        retTaskData.AddRange(GetAllBeforeStepTask(TaskList[i]));
                    }
                    #endregion
                }
            }
        }
        // SortTaskLsit does not read its flag, so the result is sorted by TaskItemDataComparer
        // whatever _IsSort is.
        retTaskData=SortTaskLsit(retTaskData,_IsSort);
        return retTaskData;
    }

    /// <summary>
    /// 根据任务类型来移除集合中的所有同类型任务
    /// </summary>
    /// <param name="_TaskType"></param>
    public void RemoveAllTypeTask(TaskType _TaskType)
    {
        // Walks backward so that RemoveAt does not shift entries that are still to be checked.
        for(int i=TaskList.Count-1;i>=0;--i)
        {
            if(TaskList[i].TaskType==_TaskType)
            {
                TaskList.RemoveAt(i);
            }
        }
    }
    #endregion

    #region 任务事件

    private void RefreshAllTaskSEvent(params object[] _Args)
    {
        if(IsCanRefresh)
        {
            RefreshAllTaskS();
            // FirstWeekActivityModel is refreshed along with this model on the same events.
            FirstWeekActivityModel.Inst.ReFreshAllTask();
        }
    }

    private void ResetActiveTaskEvent(params object[] _Args)
    {
        // On a day change, waits two seconds and then asks the server for the full task list with
        // no callback.
        TimerManager.AddTimer(2.0f,()=>{
            GameNetBase.getNet<TaskSystemNet>().OnGetTaskList(null);
        });
    }
    #endregion

    /// <summary>
    /// 刷新所有任务的进度和状态并通知界面
    /// </summary>
    public void RefreshAllTaskS()
    {
        // Each task recomputes its own progress and state; RefreshView is raised only after all of
        // them are done.
        for(int i=TaskList.Count-1;i>=0;--i)
        {
            TaskList[i].RefreshTaskProgressAndState();
        }
        YKApplication.Instance.GlobalEvent.DispatchEvent((Enum)TaskChangeEvent.RefreshView);
    }

    /// <summary>
    /// Each handler added here is removed in Dispose, so Init should run once per instance to keep
    /// adds and removes paired.
    /// </summary>
    public void Init()
    {
        YKApplication.Instance.GlobalEvent.AddEvent((Enum)TaskChangeEvent.RefreshTaskModel,RefreshAllTaskSEvent);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnFunctionUpdate,RefreshAllTaskSEvent);
        YKApplication.Instance.GlobalEvent.AddEvent(eName.OnAcrossDay,ResetActiveTaskEvent);
        ConnectManager.manager().NetEvent.AddEvent(eYKNetEvent.ReConnected,OnReConnectRefresh);
    }

    public override void Dispose()
    {
        base.Dispose();
        TaskList.Clear();
        GetBoxRewardList.Clear();
        IsNeedReGetOfflineTaskInfo=false;
        // Also removes any timer bound to NatureRefreshOfflineTaskS before the shared instance is
        // dropped.
        TimerManager.RemoveTimer(NatureRefreshOfflineTaskS);
        YKApplication.Instance.GlobalEvent.RemoveEvent((Enum)TaskChangeEvent.RefreshTaskModel,RefreshAllTaskSEvent);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnFunctionUpdate,RefreshAllTaskSEvent);
        YKApplication.Instance.GlobalEvent.RemoveEvent(eName.OnAcrossDay,ResetActiveTaskEvent);
        ConnectManager.manager().NetEvent.RemoveEvent(eYKNetEvent.ReConnected,OnReConnectRefresh);
        mInst=null;
    }
    #region ServerTaskData
    /// <summary>
    /// 服务器下发的任务数据
    /// </summary>
    public void ReadServerTaskData(ErlArray _ServerArr)
    {
        // A snapshot replaces all held data: element 0 holds claimed box indices and element 1
        // holds task entries.
        GetBoxRewardList.Clear();
        TaskList.Clear();
        //已领取的宝箱列表
        var mBoxListS=_ServerArr.Value[0]as ErlArray;
        if(mBoxListS.Value.Length!=0)
        {
            for(int i=0;i<mBoxListS.Value.Length;i++)
            {
                GetBoxRewardList.Add(((ErlInt)mBoxListS.Value[i]).Value);
            }
        }
        // Each task entry is parsed by ParseServerData in server order, with no check for
        // duplicate SIDs.
        ErlArray taskArr=_ServerArr.Value[1] as ErlArray;
        for(int i=0;i<taskArr.Value.Length;i++)
        {
            TaskItemData mData=ParseServerData(taskArr.Value[i] as ErlArray);
            TaskList.Add(mData);
        }
        RefreshAllTaskS();
    }
    /// <summary>
    /// 接受服务器推送的消息
    /// </summary>
    /// <param name="_PushServerData"></param>
    public void ReadServerPushTaskData(ErlKVMessage _PushServerData)
    {
        // The push carries an array under the key "msg", with each element in the same layout as a
        // snapshot task entry.
        ErlArray pushData=_PushServerData.getValue("msg")as ErlArray;
        int arrCount=pushData.Value.Length;
        for(int i=0;i<arrCount;i++)
        {
            TaskItemData mData=ParseServerData(pushData.Value[i]as ErlArray);
            // An entry that matches nothing is appended, except a town task, which is dropped when
            // no unfinished town task with its SID is held.
            if(!IsReplaceTaskList(mData)&&mData.TaskType!=TaskType.MapTownTask)
            {
                AddToTaskList(mData);
            }
        }
        RefreshAllTaskS();
    }
    /// <summary>
    /// 解析服务器数据
    /// </summary>
    /// <param name="_SingleData"></param>
    /// <returns></returns>
    private TaskItemData ParseServerData(ErlArray _SingleData)
    {
        // Entry layout: [0] SID, [1] type, [2] step, [3] progress array, [4] state, and for town
        // tasks [5] end time and [6] town SID.
        TaskType xtask_type=(TaskType)((ErlInt)_SingleData.Value[1]).Value;
        TaskItemData mData=null;
        switch(xtask_type)
        {
        case TaskType.MapTownTask:
            mData=new TownTaskData();
            break;
        default:
            mData=new TaskItemData();
            break;
        }
        // The SID arrives as a string value and is read with long.Parse, which throws if that text
        // is not numeric.
        mData.SID=long.Parse(_SingleData.Value[0].getValueString());
        mData.TaskType=xtask_type;
        mData.Step=((ErlInt)_SingleData.Value[2]).Value;
        // An empty progress array is stored as -1, and otherwise only its first element is used.
        if(((ErlArray)_SingleData.Value[3]).Value.Length!=0)
        {
            ErlArray progressArr=_SingleData.Value[3]as ErlArray;
            mData.ServerProgress=int.Parse(progressArr.Value[0].getValueString());
        }
        else
        {
            mData.ServerProgress=-1;
        }
        mData.State=(TaskState)GameUtils.Str2Int(_SingleData.Value[4].getValueString());
        if(TaskType.MapTownTask==mData.TaskType)
        {
            TownTaskData _curTownTask=mData as TownTaskData;
            _curTownTask.EndTime=GameUtils.Str2Int(_SingleData.Value[5].getValueString());
            _curTownTask.TownSid=GameUtils.Str2Int(_SingleData.Value[6].getValueString());
            return _curTownTask;
        }
        else
        {
            return mData;
        }

    }
    /// <summary>
    /// 获取某任务步骤前的所有完成任务
    /// </summary>
    /// <param name="_CurrentStepTask">当前任务</param>
    /// <returns></returns>
    private List<TaskItemData> GetAllBeforeStepTask(TaskItemData _CurrentStepTask)
    {
        // For a task at step 3 this returns two entries, for steps 1 and 2; at step 0 or 1 it
        // returns an empty list.
        List<TaskItemData> retList=new List<TaskItemData>();
        int[] taskArr=ConfigManager.Instance.GetConfigFromDic<TaskSystemConfig>(_CurrentStepTask.SID).stepTaskArr;
        // Each synthetic entry copies the SID and type, is marked FinishAndGetAward, and shows the
        // localized finished text as its progress.
        for(int i=1;i<_CurrentStepTask.Step;i++)
        {
            TaskItemData mData=new TaskItemData();
            mData.SID=_CurrentStepTask.SID;
            mData.TaskType=_CurrentStepTask.TaskType;
            mData.Step=i;
            mData.State=TaskState.FinishAndGetAward;
            mData.Progress=Lang.get("Task_HasFinish");
            retList.Add(mData);
        }
        return retList;
    }
    #endregion
    /// <summary>
    /// 转表后的策划以10级基础数据计算要转化的数据，服务器下发的数据与老的不同
    /// </summary>
    /// <param name="_ArrayData">要转化的数据</param>
    /// <returns></returns>
    public long[][] ParseAwardData(long[][] _ArrayData)
    {
        // Each input row is read as [item, amount, flag] and needs at least three elements; each
        // output row keeps only item and amount.
        long[][] mLongArr=new long[_ArrayData.Length][];
        for (int i = 0; i < _ArrayData.Length; i++)
        {
            mLongArr[i]=new long[2];
            // A zero flag keeps the amount as given. Any other flag scales it by player level, so
            // [5, 100, 1] at level 30 becomes [5, 3000].
            if(_ArrayData[i][2]==0)
            {
                mLongArr[i][0]=_ArrayData[i][0];
                mLongArr[i][1]=_ArrayData[i][1];
            }
            else
            {
                mLongArr[i][0]=_ArrayData[i][0];
                mLongArr[i][1]=TaskAwardConvert(_ArrayData[i][1]);
            }
        }
        return mLongArr;
    }
    /// <summary>
    /// 经验值由策划提供了公式 经验=10级基础奖励*角色有效等级
    /// </summary>
    /// <param name="_Num"></param>
    /// <returns></returns>
    private int TaskAwardConvert(long _Num)
    {
        // The cast applies to _Num alone, so the value is narrowed to int first and the product is
        // computed in int.
        return (int)_Num*PlayerModel.Inst.Lv;
    }

    #region View适配方法
    /// <summary>
    /// 是否有任务
    /// </summary>
    /// <returns></returns>
    public bool IsHasTask()
    {
        return TaskList.Count>0;
    }

    public bool IsTaskFinishByTaskId(long taskId)
    {
        // Only the first held entry with this SID is checked, and any state other than UnFinish
        // counts as finished. A SID that is not held gives false.
        for(int i=0;i<TaskList.Count;i++)
            if(TaskList[i].SID==taskId)
                return TaskList[i].State != TaskState.UnFinish;

        return false;
    }

    /// <summary>
    /// 是否有主线任务
    /// </summary>
    /// <returns></returns>
    public bool IsHasMainTask()
    {
        // Goes through GetTypeSortedTaskList, so main tasks below their level requirement do not
        // count, and the list is built and sorted on every call.
        return GetTypeSortedTaskList(TaskType.MainTask).Count>0;
    }
    /// <summary>
    /// 该类型任务是否有未完成任务
    /// </summary>
    public bool IsHasUnFinishTask(TaskType _Type)
    {
        return IsHasTheStateTaskOfTaskType(_Type,TaskState.UnFinish);
    }

    public bool IsHasTheStateTaskOfTaskType(TaskType _Type,TaskState _State)
    {
        for(int i=0;i<TaskList.Count;i++)
        {
            if(TaskList[i].State==_State&&TaskList[i].TaskType==_Type)
            {
                return true;
            }
        }
        return false;
    }
    private List<TaskItemData> SortTaskLsit(List<TaskItemData> _TaskItemDataS,bool _IsCanGetTopTwo=false)
    {
        // Sorts a copy, so the list passed in keeps its order. The comparer passed here puts
        // higher SortId first.
        List<TaskItemData> _NewTaskItemDataS=new List<TaskItemData>();
        _NewTaskItemDataS.AddRange(_TaskItemDataS);
        _NewTaskItemDataS.Sort(new TaskItemDataComparer(false));
        return _NewTaskItemDataS;
    }

    public int TaskSortComparer(TaskItemData a,TaskItemData b)
    {
        // Higher SortId comes first, and ties are ordered by ascending TaskSortID from the base
        // config; SortId 5 against 3 returns -2, so the 5 sorts earlier.
        if(a.SortId!=b.SortId) return b.SortId-a.SortId;

        return a.BaseData.TaskSortID-b.BaseData.TaskSortID;
    }

    /// <summary>
    /// 获取带有排序的某类型某状态任务列表
    /// </summary>
    /// <param name="_TaskType"></param>
    /// <param name="_IsSort"></param>
    /// <returns></returns>
    public List<TaskItemData> GetTypeAndStateTaskList(TaskType _Type,TaskState _State,bool _IsSort=false,bool _IsAddBeforeStepTask=false)
    {
        // Unlike GetTypeSortedTaskList, this method applies no level requirement filter.
        List<TaskItemData> retTaskData=new List<TaskItemData>();
        for(int i=0;i<TaskList.Count;++i)
        {
            if(TaskList[i].TaskType==_Type)
            {
                if(TaskList[i].State==_State)
                {
                    retTaskData.Add(TaskList[i]);
                }
            }
            #region 添加完成的任务
            // Step history is added only when the caller asks for FinishAndGetAward, and it is
            // taken from every held task of the type, whatever that task's own state.
            if(_IsAddBeforeStepTask&&TaskList[i].TaskType==_Type&&_State==TaskState.FinishAndGetAward)
            {
                retTaskData.AddRange(GetAllBeforeStepTask(TaskList[i]));
            }
            #endregion
        }
        if(_IsSort)
        {
            retTaskData.Sort(TaskSortComparer);
        }
        return retTaskData;
    }
    /// <summary>
    /// 获取所有等待领取的任务类型的列表
    /// </summary>
    /// <returns></returns>
    public List<TaskType> GetHasnotGetAwardTaskTypeS()
    {
        // The result has at most two items, MainTask then ActiveTask in that fixed order, and
        // holds each one only if at least one task of it is finished but not yet claimed.
        int mainCount=0;
        int activeCount=0;
        List<TaskType> retTypeS=new List<TaskType>();
        for(int i=0;i<TaskList.Count;++i)
        {
            if(TaskList[i].State==TaskState.FinishButNotAward)
            {
                switch(TaskList[i].TaskType)
                {
                case TaskType.MainTask:
                    {
                        mainCount++;
                    }
                    break;
                case TaskType.ActiveTask:
                    {
                        activeCount++;
                    }
                    break;
                }
            }
        }
        if(mainCount>0)
        {
            retTypeS.Add(TaskType.MainTask);
        }
        if(activeCount>0)
        {
            retTypeS.Add(TaskType.ActiveTask);
        }
        return retTypeS;
    }
    /// <summary>
    /// 是否有完成未领取的任务
    /// </summary>
    public bool IsHasNotGetAwardTask(TaskType _Type)
    {
        return IsHasTheStateTaskOfTaskType(_Type,TaskState.FinishButNotAward);
    }

    /// <summary>
    /// 是否开启任务系统
    /// </summary>
    /// <param name="_TaskType"></param>
    public bool CheckTaskSystemIsOpenByTaskType(TaskType type,bool bShowLog=false)
    {
        // Only MainTask, ActiveTask and SociatyTask map to a function switch; bShowLog is passed
        // to FunctionModel with each check.
        if(type==TaskType.MainTask&&FunctionModel.Instance.IsOpen(FUNCTION_ID.MainTask,bShowLog))
        {
            return true;
        }

        if(type==TaskType.ActiveTask&&FunctionModel.Instance.IsOpen(FUNCTION_ID.ActivityTask,bShowLog))
        {
            return true;
        }

        if(type==TaskType.SociatyTask&&FunctionModel.Instance.IsOpen(FUNCTION_ID.SociatySystem_Task,bShowLog))
        {
            return true;
        }
        // Any other task type is reported as closed.
        return false;
    }

    /// <summary>
    /// 获得所有未领取的任务数量
    /// </summary>
    /// <returns></returns>
    public int GetFinishButNotAwardCount()
    {
        int notAwardCount=0;
        for(int i=0;i<TaskList.Count;i++)
        {
            TaskType tempType=TaskList[i].TaskType;
            // Counts only main and active tasks whose function is open; tasks of other types are
            // never counted here.
            if((tempType==TaskType.MainTask||tempType==TaskType.ActiveTask)&&CheckTaskSystemIsOpenByTaskType(tempType)&&TaskList[i].State==TaskState.FinishButNotAward)
            {
                notAwardCount++;
            }
        }
        return notAwardCount;
    }
    /// <summary>
    /// 获得类型所有未领取的任务数量
    /// </summary>
    /// <returns></returns>
    public int GetFinishButNotAwardCountBy(TaskType _Type)
    {
        int notAwardCount=0;
        for(int i=0;i<TaskList.Count;i++)
        {
            TaskType tempType=TaskList[i].TaskType;
            // The function check runs on each task's own type, so for a type with no function
            // switch this always returns 0.
            if(CheckTaskSystemIsOpenByTaskType(tempType)&&TaskList[i].State==TaskState.FinishButNotAward&&TaskList[i].TaskType==_Type)
            {
                notAwardCount++;
            }
        }
        return notAwardCount;
    }
    /// <summary>
    /// 获得未领取的活跃宝箱数量
    /// </summary>
    public int GetUnclaimedAwardBoxCount()
    {
        int awardBoxCount=0;
        // Box indices are 1-based: box i+1 uses threshold IntegralArr[i], and the loop covers one
        // box per threshold.
        for(int i=0;i<CurrentAwardBoxData.IntegralArr.Length;i++)
        {
            if(GetAwardBoxState(i+1)==TaskAwardBoxState.CanGetAward)
            {
                awardBoxCount++;
            }
        }
        return awardBoxCount;
    }
    
    /// <summary>
    /// 是否某活跃宝箱能打开
    /// </summary>
    /// <param name="_Index"></param>
    /// <returns></returns>
    public TaskAwardBoxState GetAwardBoxState(int _Index)
    {
        // GetCurrentIntegral is computed again on every call. The state is HasGetAward when the
        // threshold is reached and the index is already in GetBoxRewardList.
        if(GetCurrentIntegral()>=CurrentAwardBoxData.IntegralArr[_Index-1])
        {
            if(GetBoxRewardList.Contains(_Index))
            {
                return TaskAwardBoxState.HasGetAward;
            }
            else
            {
                return TaskAwardBoxState.CanGetAward;
            }
        }
        // Below the threshold the box cannot be opened, whether or not it was claimed.
        return TaskAwardBoxState.CanTGetAward;
    }
    /// <summary>
    /// 获取当前积分数
    /// </summary>
    /// <returns></returns>
    public int GetCurrentIntegral()
    {

        // Only active tasks that meet their level requirement add points.
        List<TaskItemData> allTaskList=GetTypeSortedTaskList(TaskType.ActiveTask);
        int totalIntegral=0;
        for(int i=0;i<allTaskList.Count;i++)
        {
            var mCurData=allTaskList[i];
            if(mCurData.Step!=0)
            {
                // For a task at step 3 with stepTaskArr [a, b, c], adds the points of configs a
                // and b as earlier finished steps.
                for(int j=1;j<mCurData.Step;j++)
                {
                    int beforeStepTaskSID=ConfigManager.Instance.GetConfigFromDic<TaskSystemConfig>(mCurData.SID).stepTaskArr[j-1];
                    totalIntegral+=ConfigManager.Instance.GetConfigFromDic<TaskSystemConfig>(beforeStepTaskSID).taskIntegral;
                }
            }
            // The current step's own points count only once its reward has been claimed.
            if(mCurData.State==TaskState.FinishAndGetAward)
            {
                totalIntegral+=mCurData.BaseData.taskIntegral;
            }
        }
        return totalIntegral;
    }

    #endregion
}
/// <summary>
/// Orders tasks by SortId (higher first when built with false, lower first with true), then by
/// ascending SID, then by ascending Step.
/// </summary>
public class TaskItemDataComparer:System.Collections.Generic.IComparer<TaskItemData>
{
    private bool mStateComparer;
    public TaskItemDataComparer(bool _StateCompare)
    {
        mStateComparer=_StateCompare;
    }
    public int Compare(TaskItemData a,TaskItemData  b)
    {
        int sign=0;
        if(a.SortId>b.SortId)
        {
            sign=mStateComparer?1:-1;
        }
        else if(a.SortId<b.SortId)
        {
            sign=mStateComparer?-1:1;
        }
        else if(a.SID>b.SID)
        {
            sign=1;
        }
        else if(a.SID<b.SID)
        {
            sign=-1;
        }
        else if(a.Step>b.Step)
        {
            sign=1;
        }
        else if(a.Step<b.Step)
        {
            sign=-1;
        }
        // Returns 0 only when SortId, SID and Step are all equal.
        return sign;
    }
}
