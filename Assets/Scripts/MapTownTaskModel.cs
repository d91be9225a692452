/*
 * Tracks town tasks on the map in two places: a per-town cache of offerable tasks filled from
 * server arrays by InitTownTaskList, and the player's own MapTownTask entries held by
 * TaskSystemModel. AcceptTownTask marks a cached entry as taken and hands a Clone result with a
 * fresh end time to the task system. Once every cached entry for a town is taken, or the town has
 * no entry, IsNeedRefreshTownTask reports true and GetTownTaskList yields an empty list. Daily
 * limits add level and VIP config values and compare them with the local abandon counter. The
 * OnAcrossDay event clears the cache, the expired tasks and that counter.
 */
using UnityEngine;
using YoukiaCore;
using System.Collections.Generic;
public class MapTownTaskModel : ModelBase 
{
    /// <summary>
    /// Created lazily by Inst; Dispose resets it, so the next Inst access builds a new model.
    /// </summary>
    private static MapTownTaskModel instance;
    public static MapTownTaskModel Inst
    {
        get
        {
            if(instance == null)
            {
                instance = new MapTownTaskModel();
            }
            return instance;
        }
    }

    /// <summary>
    /// Offer list per town sid; an entry exists only after InitTownTaskList and is dropped by
    /// SetTaskDataListWithTownChange or ClearData.
    /// </summary>
    private Dictionary<long, List<TownTaskData>> TaskDataListWithTown = new Dictionary<long, List<TownTaskData>>();
    /// <summary>
    /// Compared against MaxCanAbandonCount by IsCanAbandonTask; ClearData resets it to zero.
    /// </summary>
    public int HasAandonTaskCount = 0;
    private MapTownTaskModel()
	{
		// The daily reset is registered in the constructor, so it is active from the first read of
		// Inst.
		Main.Inst.GlobalEvent.AddEvent(eName.OnAcrossDay, ClearData);
    }

    /// <summary>
    /// Counts the player's town tasks whose EndTime is still after the current second; expired
    /// tasks that have not been removed yet do not count against MaxCanGetCount.
    /// </summary>
    public int TodayGetTaskNum()
    {
        List<TaskItemData> taskList = TaskSystemModel.Inst.GetTypeSortedTaskList(TaskType.MapTownTask);
        List<TaskItemData> inTimeList = taskList.FindAll((data) => {
            TownTaskData townData = data as TownTaskData;
            return townData.EndTime > TimeKit.GetSecondTime();
        });
        return inTimeList.Count;
    }

    /// <summary>
    /// Keeps every town task not yet in FinishAndGetAward, so finished but unclaimed tasks stay in
    /// the list.
    /// </summary>
    public List<TaskItemData> GetTaskList()
    {
        List<TaskItemData> taskList = TaskSystemModel.Inst.GetTypeSortedTaskList(TaskType.MapTownTask);
        List<TaskItemData> retList = taskList.FindAll((data) => {
            TownTaskData townData = data as TownTaskData;
            return townData.State != TaskState.FinishAndGetAward;
        });
        return retList;
    }

    public bool HasFinishButNotAwardTsak()
    {
        List<TaskItemData> taskList = GetTaskList();
        for(int i = 0; i < taskList.Count; i++)
        {
            if(taskList[i].State == TaskState.FinishButNotAward)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns a new empty list whenever the town needs a refresh, otherwise the cached list
    /// itself, so edits made by callers change the cache.
    /// </summary>
    public List<TownTaskData> GetTownTaskList(long townsid)
    {
        List<TownTaskData> datalist = new List<TownTaskData>();
        if(IsNeedRefreshTownTask(townsid))
        {
            return datalist;
        }
        return TaskDataListWithTown[townsid];
    }

    public int MaxCanGetCount
    {
        get
        {
            // Example: a level value of 5 plus a VIP addition of 2 allows 7 tasks per day.
            int fromLv = PlayerModel.Inst.GetUserConfigByLevel(PlayerModel.Inst.Lv).MapTownTaskCount;
            int fromVip = VIPModel.Inst.GetCurrentBaseConfig().MapTownTaskCountAddition;
            return fromLv + fromVip;
        }
    }

    public int MaxCanAbandonCount
    {
        get
        {
            int fromLv = PlayerModel.Inst.GetUserConfigByLevel(PlayerModel.Inst.Lv).MapTownTaskAbandonCount;
            int fromVip = VIPModel.Inst.GetCurrentBaseConfig().MapTownTaskAbandonCountAddition;
            return fromLv + fromVip;
        }
    }

    public bool IsCanAbandonTask
    {
        get
        {
            // Example: with 3 allowed and 3 already abandoned, 3 - 3 = 0, so no further abandon is
            // allowed.
            return (MaxCanAbandonCount - HasAandonTaskCount) > 0;
        }
    }

    public bool CanGetNewTask()
    {
        int cnt = TodayGetTaskNum();
        return cnt < MaxCanGetCount;
    }

    /// <summary>
    /// True if any town task has an EndTime strictly before now; a task ending exactly this second
    /// is counted neither here nor by TodayGetTaskNum.
    /// </summary>
    public bool HasOldTask()
    {
        List<TaskItemData> taskList = TaskSystemModel.Inst.GetTypeSortedTaskList(TaskType.MapTownTask);
        for(int i = 0; i < taskList.Count; i++)
        {
            TownTaskData townTaskData = taskList[i] as TownTaskData;
            if(townTaskData.EndTime < TimeKit.GetSecondTime())
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns false only when a task with this SID is in the list in state Null; any other state,
    /// or an absent SID, allows taking it.
    /// </summary>
    public bool CanGetTaskById(long TaskId)
    {
        List<TaskItemData> taskList = TaskSystemModel.Inst.GetTypeSortedTaskList(TaskType.MapTownTask, false);
        for(int i = 0; i < taskList.Count; i++)
        {
            if(taskList[i].SID == TaskId && taskList[i].State == TaskState.Null)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Sids from arr.Value[0] are stored as not taken and sids from arr.Value[1] as taken. Both go
    /// into one list, untaken first, which replaces any earlier list for the town.
    /// </summary>
    public void InitTownTaskList(long townSid, ErlArray arr)
    {
        List<long> havegettasksids = new List<long>();
        ErlArray havegetTasks = arr.Value[0] as ErlArray;
        List<TownTaskData> datalist = new List<TownTaskData>();
        for(int i = 0; i < havegetTasks.Value.Length; i++)
        {
            TownTaskData taskdata = new TownTaskData();
            taskdata.SID = GameUtils.Str2Long(havegetTasks.Value[i].getValueString());
            taskdata.IsGetTask = false;
            taskdata.Step = 0;
            taskdata.TaskType = TaskType.MapTownTask;
            taskdata.TownSid = townSid;
            datalist.Add(taskdata);
        }

        ErlArray check = arr.Value[1] as ErlArray;
        for(int i = 0; i < check.Value.Length; i++)
        {
            TownTaskData taskdata = new TownTaskData();
            taskdata.SID = GameUtils.Str2Long(check.Value[i].getValueString());
            taskdata.IsGetTask = true;
            taskdata.TaskType = TaskType.MapTownTask;
            taskdata.TownSid = townSid;
            taskdata.Step = 0;
            datalist.Add(taskdata);
        }

        TaskDataListWithTown[townSid] = datalist;
    }

    //接取城镇的任务 并且将任务 加入到自己的任务栏
    public void AcceptTownTask(long townSid, long taskSid)
    {
        // The dictionary indexer throws when the town has no cached list, so InitTownTaskList must
        // run for this town first.
        List<TownTaskData> datalist = TaskDataListWithTown[townSid];
        TownTaskData data = null;
        for(int i = 0; i < datalist.Count; i++)
        {
            if(datalist[i].SID == taskSid)
            {
                data = datalist[i];
                // Marking the cached entry is what later lets IsNeedRefreshTownTask return true
                // once all entries are taken.
                data.IsGetTask = true;
                break;
            }
        }
        // Progress, state and EndTime are set on the Clone result, which is the object added to
        // the task system, not on the cached entry.
        TownTaskData copyTaskdata = data.Clone() as TownTaskData;
        copyTaskdata.RefreshTaskProgressAndState();
        // TodayGetTaskNum, HasOldTask and ClearMineTaskData all compare against this EndTime.
        copyTaskdata.EndTime = TimeKit.GetSecondTime() + GameUtils.GetSecondsToSpecDay(0, 0, 1);
        TaskSystemModel.Inst.AddToTaskList(copyTaskdata);
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshTownTaskBtn);
    }

    //是否需要刷新任务列表
    public bool IsNeedRefreshTownTask(long townsid)
    {
        // A town that was never loaded, or was removed by SetTaskDataListWithTownChange or
        // ClearData, always needs a refresh.
        if(!TaskDataListWithTown.ContainsKey(townsid))
        {
            return true;
        }
        //如果全部接手 也要刷新
        List<TownTaskData> list = TaskDataListWithTown[townsid];
        // Any untaken entry means no refresh is needed; an empty list falls through and also
        // returns true.
        for(int i = 0; i < list.Count; i++)
        {
            if(!list[i].IsGetTask)
                return false;
        }

        return true;
    }

    // 民治放弃任务 强制刷新任务 
    public void SetTaskDataListWithTownChange(long _townsid)
    {
        // Removing the entry makes IsNeedRefreshTownTask return true for this town on the next
        // check.
        if(TaskDataListWithTown.ContainsKey(_townsid))
        {
            TaskDataListWithTown.Remove(_townsid);
        }
    }

    //一天一次清空手上的任务
    public void ClearData(params object[] arg)
    {
        // Expired own tasks are removed first, then the town cache and the abandon counter are
        // reset.
        ClearMineTaskData();
        TaskDataListWithTown.Clear();
        HasAandonTaskCount = 0;
    }

    public void ClearMineTaskData()
    {
        List<TaskItemData> taskdata = TaskSystemModel.Inst.TaskList;
        // Walks backwards so RemoveAt does not shift items that have not been visited yet.
        for(int i = taskdata.Count -1; i >= 0; i--)
        {
            // Tasks in FinishButNotAward are kept even after their end time.
            if(taskdata[i].TaskType == TaskType.MapTownTask && taskdata[i].State != TaskState.FinishButNotAward)
            {
                TownTaskData data = taskdata[i] as TownTaskData;
                // Only tasks whose EndTime has been reached are removed, so a task still running
                // survives the day change.
                if(data.EndTime <= TimeKit.GetSecondTime())
                {
                    taskdata.RemoveAt(i);
                }
            }
        }
        // Dispatched even when nothing was removed.
        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshTownTaskBtn);
    }

    public override void Dispose()
    {
        base.Dispose();
        instance = null;
    } 
}
