/*
 * Sends achievement-task, town-task and offline-task requests to the server. Each method builds an
 * ErlKVMessage for one "/game/achieve/..." or "/game/offline_task/..." route and sends it through
 * the inherited Access. On an ok reply it passes the raw "msg" value, a parsed int or nothing to
 * an optional callback. A failed reply returns early without calling back. Only OnGetTaskList and
 * the "achieve" push handler write to TaskSystemModel.Inst; the other requests leave state updates
 * to their callers.
 */
using YoukiaCore;


public class TaskSystemNet : GameNetBase
{

    /// <summary>
    /// 领取奖励
    /// </summary>
    public void OnGetReward(long _TaskSID, CallBack<object> _callBack = null)
    {
        // Delegates to the overload with townSid 0.
        OnGetReward(_TaskSID, 0, _callBack);
    }
    public void OnGetReward(long _TaskSID, long townSid, CallBack<object> _callBack = null)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/achieve/complete_achieve");
        // The long id is cast to int, which wraps for values beyond int range. The town id, by
        // contrast, travels as decimal text and keeps all 64 bits.
        msg.addValue("sid", new ErlInt((int)_TaskSID));
        msg.addValue("town_sid", new ErlString(townSid.ToString()));
        Access(msg, (c, obj, state) =>
        {
            ErlKVMessage m = obj as ErlKVMessage;
            if (state != NetDef.ReceiveFunState.ok) return;
            // The callback gets null if msg is not an array.
            ErlArray array = m.getValue("msg") as ErlArray;
            if (_callBack != null)
            {
                _callBack(array);
            }
        }, NetDef.SendType.block);
    }

    /// <summary>
    /// 放弃任务
    /// </summary>
    public void AbandonTownTask(long taskId, long townId, CallBack _callBack = null)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/achieve/give_up");
        // Both ids are sent as strings under "asid" and "tsid", unlike the "sid"/"town_sid" keys
        // used when claiming a reward.
        msg.addValue("asid", new ErlString(taskId.ToString()));
        msg.addValue("tsid", new ErlString(townId.ToString()));
        Access(msg, (c, obj, state) =>
        {
            ErlKVMessage m = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(m);
            if (state != NetDef.ReceiveFunState.ok) return;
            if (_callBack != null)
            {
                // Success is judged by the reply state alone, and the reply body is never read.
                _callBack();
            }
        }, NetDef.SendType.nonblock);
    }
    /// <summary>
    /// 收到任务刷新
    /// </summary>
    public void OnUpDateTaskInfo()
    {
        //任务系统更新
        GlobalNet.addEvent("achieve", (ErlKVMessage _msg) =>
        {
            // Each "achieve" push is passed whole to the model, which parses it itself.
            GameUtils.PrintCmdInfo(_msg, "achieve");
            TaskSystemModel.Inst.ReadServerPushTaskData(_msg);
        }, false);
    }
    /// <summary>
    /// 获取所有任务列表
    /// </summary>
    public void OnGetTaskList(CallBack _callBack = null)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/achieve/get_achieves");
        Access(msg, (c, obj, state) =>
        {
            if (state != NetDef.ReceiveFunState.ok) return;
            ErlKVMessage m = obj as ErlKVMessage;
            ErlArray _arr = m.getValue("msg") as ErlArray;
            // The model parses the full list before the callback runs, so the callback sees
            // updated data.
            TaskSystemModel.Inst.ReadServerTaskData(_arr);
            if (_callBack != null)
            {
                _callBack();
            }
        }, NetDef.SendType.nonblock);

    }
    /// <summary>
    /// 领取宝箱
    /// </summary>
    public void OnGetBoxReward(int _BoxIndex, CallBack<object> _callBack = null)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/achieve/star_award");
        // The box index is sent unchecked; the reward array, or null, goes to the caller.
        msg.addValue("index", new ErlInt(_BoxIndex));
        Access(msg, (c, obj, state) =>
        {
            if (state != NetDef.ReceiveFunState.ok) return;
            ErlKVMessage m = obj as ErlKVMessage;
            ErlArray _arr = m.getValue("msg") as ErlArray;
            if (_callBack != null)
            {
                _callBack(_arr);
            }
        }, NetDef.SendType.nonblock);
    }

    /// <summary>
    /// 获取离线任务
    /// </summary>
    public void OnGetOfflineTask(CallBack _callBack = null)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/offline_task/get_info");
        Access(msg, (c, obj, state) =>
        {
            if (state != NetDef.ReceiveFunState.ok) return;
            ErlKVMessage m = obj as ErlKVMessage;
            // The reply array is read but unused, and the callback receives no data.
            ErlArray _arr = m.getValue("msg") as ErlArray;
            if (_callBack != null)
            {
                _callBack();
            }
        }, NetDef.SendType.block);
    }

    /// <summary>
    /// 开始指定离线任务
    /// </summary>
    public void OnStartOfflineTask(int _TaskSID, CallBack<int> _callBack)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/offline_task/start");
        msg.addValue("sid", new ErlInt(_TaskSID));
        Access(msg, (c, obj, state) =>
        {
            if (state != NetDef.ReceiveFunState.ok) return;
            ErlKVMessage m = obj as ErlKVMessage;
            ErlType _type = m.getValue("msg") as ErlType;
            if(_callBack != null)
            {
                // The reply value is converted from its string form with Str2Int before reaching
                // the callback.
                _callBack(GameUtils.Str2Int(_type.getValueString()));
            }
        }, NetDef.SendType.nonblock);
    }

    /// <summary>
    /// 刷新离线任务
    /// </summary>
    public void OnRefreshOfflineTask(CallBack _callBack)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/offline_task/refresh");
        Access(msg, (c, obj, state) =>
        {
            if (state != NetDef.ReceiveFunState.ok) return;
            ErlKVMessage m = obj as ErlKVMessage;
            // Only success is signalled; the reply body is not read.
            if (_callBack != null)
            {
                _callBack();
            }
        }, NetDef.SendType.nonblock);
    }

    /// <summary>
    /// 加速离线任务
    /// </summary>
    public void OnSpeedUpOfflineTask(int _TaskSID, CallBack _callBack = null)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/offline_task/speed_up");
        msg.addValue("sid", new ErlInt(_TaskSID));
        Access(msg, (c, obj, state) =>
        {
            if (state != NetDef.ReceiveFunState.ok) return;
            ErlKVMessage m = obj as ErlKVMessage;
            // The array is read but not forwarded, so callers learn only that the speed-up
            // succeeded.
            ErlArray _arr = m.getValue("msg") as ErlArray;
            if (_callBack != null)
            {
                _callBack();
            }
        }, NetDef.SendType.nonblock);
    }

    /// <summary>
    /// 领取离线任务奖励
    /// </summary>
    public void OnGetOfflineTaskReward(int _TaskSID, CallBack<object> _callBack = null)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/offline_task/award");
        msg.addValue("sid", new ErlInt(_TaskSID));
        Access(msg, (c, obj, state) =>
        {
            if (state != NetDef.ReceiveFunState.ok) return;
            ErlKVMessage m = obj as ErlKVMessage;
            // The callback gets the award array, or null if msg is not an array.
            ErlArray _arr = m.getValue("msg") as ErlArray;
            if (_callBack != null)
            {
                _callBack(_arr);
            }
        }, NetDef.SendType.nonblock);
    }

    /// <summary>
    /// 获取城镇(城池)任务列表
    /// </summary>
    public void GetTownTaskList(long townSid, CallBack<object> _callBack = null)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/achieve/town_achieve");
        // The town id is sent as text, as in the other town-task requests.
        msg.addValue("town_sid", new ErlString(townSid.ToString()));
        Access(msg, (c, obj, state) =>
        {
            ErlKVMessage m = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(m);
            if (state != NetDef.ReceiveFunState.ok) return;
            ErlArray _arr = m.getValue("msg") as ErlArray;
            if (_callBack != null)
            {
                _callBack(_arr);
            }
        }, NetDef.SendType.nonblock);
    }
    /// <summary>
    /// 接受任务
    /// </summary>
    public void AcceptTownTask(long townSid, long taskId, CallBack<object> _callBack = null)
    {
        ErlKVMessage msg = new ErlKVMessage("/game/achieve/accept");
        msg.addValue("town_sid", new ErlString(townSid.ToString()));
        // The task id is sent under "m_sid"; the reply array, or null, goes to the caller.
        msg.addValue("m_sid", new ErlString(taskId.ToString()));
        Access(msg, (c, obj, state) =>
        {
            ErlKVMessage m = obj as ErlKVMessage;
            GameUtils.PrintCmdInfo(m);
            if (state != NetDef.ReceiveFunState.ok) return;
            ErlArray _arr = m.getValue("msg") as ErlArray;
            if (_callBack != null)
            {
                _callBack(_arr);
            }
        }, NetDef.SendType.nonblock);
    }

}
