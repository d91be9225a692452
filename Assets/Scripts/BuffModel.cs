/*
 * Tracks timed buffs for the player and tells the attribute system when their totals need
 * recalculating. Two kinds are held. Config buffs have their sids in m_nCurBuffIdList and details
 * in BuffConfig rows. Activity buffs arrive as type/value pairs, are turned into AttrData and are
 * keyed by sid in m_ActivityBuffList. Both kinds are timed by MSGQuequeManager under
 * MSGQueueType.Buff, and its QueueTimerOver event drives expiry. Each change ends by dispatching
 * AddAttrRecalculate with the source (Buff or ActivityBuff), so listeners re-read AttrIdDic or
 * ActivityBuffList.
 */
using System.Collections.Generic;
using Youkia.BattleCore;
using YoukiaCore;
using YoukiaUnity.App;

public class BuffModel : ModelBase
{
    private static BuffModel m_Instance;

    /// <summary>
    /// Lazily creates the single instance on first access; Dispose sets it back to null so the next
    /// access builds a fresh model, reloading config and registering the timer listener again.
    /// </summary>
    public static BuffModel Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new BuffModel();
            }

            return m_Instance;
        }
    }

    private Dictionary<long, BuffConfig> m_BaseDataDic;

    private List<long> m_nCurBuffIdList = new List<long>();

    /// <summary>
    /// Rebuilt by CalcSumAttr with one entry per current config buff, holding that buff's attr id
    /// and 0, so two buffs with the same attr give two entries.
    /// </summary>
    private List<KeyValuePair<long, int>> m_AttrIdDic = new List<KeyValuePair<long, int>>();

    // 运营端充值属性
    private Dictionary<long, AttrData> m_ActivityBuffList = new Dictionary<long, AttrData>();

    public BuffModel()
    {
        m_BaseDataDic = new Dictionary<long, BuffConfig>();
        // Subscribes to queue timer expiry for the lifetime of the instance; Dispose removes it.
        YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueTimerOver,
            new EventCallBack(OnReceiveBuffOver));

        Init();
    }

    private void Init()
    {
        m_BaseDataDic.Clear();
        BuffConfig[] baseDataList = ConfigManager.Instance.GetConfigDic<BuffConfig>();
        for (int i = 0; i < baseDataList.Length; i++)
        {
            // Keyed by config id; a later row with the same id replaces an earlier one.
            m_BaseDataDic[baseDataList[i].id] = baseDataList[i];
        }
    }

    /// <summary>
    /// The payload has two arrays: index 0 holds config buffs as [sid, start, end] and index 1
    /// holds activity buffs as [sid, type, value, start, end].
    /// </summary>
    public void InitData(ErlArray array)
    {
        Log.Info("BuffInit:\n" + array.getValueString());

        // Only the config buff id list is reset here; activity entries are overwritten by sid
        // below.
        m_nCurBuffIdList.Clear();
        ErlArray curBuffArray = (ErlArray)array.Value[0];
        int Len = curBuffArray.Value.Length;
        if (Len > 0)
        {
            for (int i = 0; i < Len; i++)
            {
                ErlArray detail = (ErlArray)curBuffArray.Value[i];
                int buffSid = GameUtils.Str2Int(detail.Value[0].getValueString());
                int startTime = GameUtils.Str2Int(detail.Value[1].getValueString());
                int endTime = GameUtils.Str2Int(detail.Value[2].getValueString());
                // The queue stores a start and a duration, so a buff from 100 to 400 is queued
                // with needTime 300.
                int needTime = endTime - startTime;
                MSGQueueItemData itemData = new MSGQueueItemData(MSGQueueType.Buff, buffSid, startTime, needTime);
                MSGQuequeManager.Inst.AddToMSGQueue(itemData);
                if (!this.m_nCurBuffIdList.Contains(buffSid))
                {
                    this.m_nCurBuffIdList.Add(buffSid);
                }
            }

            // Runs only when the payload has at least one config buff, and never asks for a fight
            // value recalculation.
            CalcSumAttr(false);
        }

        ErlArray activityBuffArray = (ErlArray)array.Value[1];
        int activityBuffLen = activityBuffArray.Value.Length;
        if (activityBuffLen > 0)
        {
            for (int index = 0; index < activityBuffLen; index++)
            {
                ErlArray detail = (ErlArray)activityBuffArray.Value[index];
                int idx = 0;
                int activitySid = GameUtils.Str2Int(detail.Value[idx++].getValueString());
                string type = detail.Value[idx++].getValueString();
                double value = GameUtils.Str2Double((detail.Value[idx++].getValueString()));
                int startTime = GameUtils.Str2Int(detail.Value[idx++].getValueString());
                int endTime = GameUtils.Str2Int(detail.Value[idx++].getValueString());
                int needTime = endTime - startTime;
                var attrdata = AddAttrModel.Instance.GetAttrDataByActivityBuff(type, value);
                // Activity buff types that AddAttrModel cannot map are logged and skipped, so they
                // are never queued or stored.
                if (attrdata == null)
                {
                    Log.Error("未配置的后台属性翻译类型！ type:" + type);
                    continue;
                }

                MSGQueueItemData itemData =
                    new MSGQueueItemData(MSGQueueType.Buff, activitySid, startTime, needTime);
                MSGQuequeManager.Inst.AddToMSGQueue(itemData);
                m_ActivityBuffList[activitySid] = attrdata;
            }

            // A single recalculation is dispatched after every entry is stored rather than one per
            // entry.
            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.ActivityBuff);
        }
    }

    public void AddBuffQueue(long buffSid, int startTime, int needTime)
    {
        // The sid must exist in the config dictionary; the indexer throws KeyNotFoundException
        // otherwise.
        BuffConfig buff = m_BaseDataDic[buffSid];

        MSGQueueItemData itemData = new MSGQueueItemData(MSGQueueType.Buff, buffSid, startTime, needTime);
        // An already queued buff has its timing replaced instead of gaining a second queue entry.
        if (!MSGQuequeManager.Inst.IsInMSGQueue(buffSid, MSGQueueType.Buff))
        {
            MSGQuequeManager.Inst.AddToMSGQueue(itemData);
        }
        else
        {
            MSGQuequeManager.Inst.UpdateMSGQueueData(MSGQueueType.Buff, buffSid, itemData);
        }

        if (!this.m_nCurBuffIdList.Contains(buffSid))
        {
            this.m_nCurBuffIdList.Add(buffSid);
        }

        // Only a buff whose config sets ifChangeFightValue asks listeners to recalculate fight
        // value.
        bool calcFightValue = false;
        if (m_BaseDataDic.ContainsKey(buffSid))
        {
            calcFightValue = m_BaseDataDic[buffSid].ifChangeFightValue;
        }

        //更新属性
        CalcSumAttr(calcFightValue);
    }

    //君主队列增益数据增加
    public void AddMonarchBuffQueueList(List<BuffData> buffList)
    {
        bool calcFightValue = false;
        List<long> needDeleteMonarchBuffList = new List<long>();
        // Walks backwards so RemoveAt does not shift the indexes still to be visited; buffs of
        // other types are left alone.
        for (int i = m_nCurBuffIdList.Count - 1; i >= 0; i--)
        {
            BuffType buffType = GetBuffType(m_nCurBuffIdList[i]);
            if (buffType == BuffType.MonarchBenefit && !CheckHasContainBuffBySid(buffList, m_nCurBuffIdList[i]))
            {
                needDeleteMonarchBuffList.Add(m_nCurBuffIdList[i]);
                m_nCurBuffIdList.RemoveAt(i);
            }
        }

        // Removal from the queue comes after the scan so the id list and the queue drop the same
        // sids.
        for (int i = 0; i < needDeleteMonarchBuffList.Count; i++)
        {
            MSGQuequeManager.Inst.RemoveFromMSGQueue(needDeleteMonarchBuffList[i], MSGQueueType.Buff);
        }

        for (int i = 0; i < buffList.Count; i++)
        {
            BuffConfig buff = m_BaseDataDic[buffList[i].buffSid];

            MSGQueueItemData itemData =
                new MSGQueueItemData(MSGQueueType.Buff, buffList[i].buffSid, buffList[i].startTime,
                    buffList[i].needTime);
            if (!MSGQuequeManager.Inst.IsInMSGQueue(buffList[i].buffSid, MSGQueueType.Buff))
            {
                MSGQuequeManager.Inst.AddToMSGQueue(itemData);
            }
            else
            {
                MSGQuequeManager.Inst.UpdateMSGQueueData(MSGQueueType.Buff, buffList[i].buffSid, itemData);
            }

            if (needDeleteMonarchBuffList.Contains(buffList[i].buffSid))
            {
                needDeleteMonarchBuffList.Remove(buffList[i].buffSid);
            }

            if (!this.m_nCurBuffIdList.Contains(buffList[i].buffSid))
            {
                this.m_nCurBuffIdList.Add(buffList[i].buffSid);
            }

            if (m_BaseDataDic.ContainsKey(buffList[i].buffSid))
            {
                calcFightValue = m_BaseDataDic[buffList[i].buffSid].ifChangeFightValue;
            }
        }

        //更新战斗力
        CalcSumAttr(calcFightValue);
    }

    /// <summary>
    /// Linear scan of buffs by sid.
    /// </summary>
    bool CheckHasContainBuffBySid(List<BuffData> buffs, long sid)
    {
        for (int i = 0; i < buffs.Count; i++)
        {
            if (buffs[i].buffSid == sid)
                return true;
        }

        return false;
    }

    //=====================================活动状态下童子给予的增益=====================================
    public void AddAcitivityBuff(ActivityDataBuff buffData)
    {
        // State 2 entries are ignored and nothing is queued.
        if (buffData.State == 2)
            return;

        var attrdata = AddAttrModel.Instance.GetAttrDataByActivityBuff(buffData.Type, buffData.Value);
        // The value is multiplied by 10000 before mapping, so 0.05 reaches the overload as 500.
        AddAcitivityBuff(buffData.sid, buffData.Type, buffData.Value * 10000, buffData.startTime, buffData.durationTime);
    }

    /// <summary>
    /// Maps the type/value pair to AttrData, queues or re-times the sid, stores the data under the
    /// sid and dispatches an ActivityBuff recalculation.
    /// </summary>
    public void AddAcitivityBuff(long activitySid, string type, double value, long startTime, long duration)
    {
        var attrdata = AddAttrModel.Instance.GetAttrDataByActivityBuff(type, value);
        if (attrdata == null)
        {
            Log.Error("未配置的后台属性翻译类型！ type:" + type);
            return;
        }

        // Start and duration are narrowed from long to int to fit MSGQueueItemData.
        MSGQueueItemData itemData = new MSGQueueItemData(MSGQueueType.Buff, activitySid, (int)startTime, (int)duration);
        if (!MSGQuequeManager.Inst.IsInMSGQueue(activitySid, MSGQueueType.Buff))
        {
            MSGQuequeManager.Inst.AddToMSGQueue(itemData);
        }
        else
        {
            MSGQuequeManager.Inst.UpdateMSGQueueData(MSGQueueType.Buff, activitySid, itemData);
        }

        m_ActivityBuffList[activitySid] = attrdata;

        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.ActivityBuff);
    }

    public void ModifyAcitivityBuff(ActivityDataBuff buffData)
    {
        int state = buffData.State;
    }

    /// <summary>
    /// Handles every queue expiry, expecting args[0] to be the queue type and args[1] a boxed long
    /// sid; other queue types are ignored.
    /// </summary>
    void OnReceiveBuffOver(params object[] args)
    {
        MSGQueueType type = (MSGQueueType) args[0];
        if (type != MSGQueueType.Buff)
            return;

        long sid = (long) args[1];
        // Config buffs are checked first, so a sid present in both collections only leaves the
        // config list on this call.
        if (this.m_nCurBuffIdList.Contains(sid))
        {
            this.m_nCurBuffIdList.Remove(sid);
            bool calcFightValue = false;
            if (m_BaseDataDic.ContainsKey(sid))
            {
                calcFightValue = m_BaseDataDic[sid].ifChangeFightValue;
            }

            CalcSumAttr(calcFightValue);
        }
        else if (m_ActivityBuffList.ContainsKey(sid))
        {
            m_ActivityBuffList.Remove(sid);

            YKApplication.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate,
                AddAttrSource.ActivityBuff);
        }
    }

    /// <summary>
    /// Rebuilds AttrIdDic from the current config buff list; every id in that list must have a
    /// config row or the indexer throws.
    /// </summary>
    void CalcSumAttr(bool calcFightValue)
    {
        m_AttrIdDic.Clear();
        Dictionary<AddAttrType, double> dic = new Dictionary<AddAttrType, double>();
        for (int i = 0; i < this.m_nCurBuffIdList.Count; i++)
        {
            var config = m_BaseDataDic[this.m_nCurBuffIdList[i]];
            m_AttrIdDic.Add(new KeyValuePair<long, int>(config.attr, 0));
        }

        // Listeners receive the source and the fight value flag and read AttrIdDic to do the
        // summing.
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.Buff,
            calcFightValue);
    }

    /// <summary>
    /// Returns BuffType.None when the sid has no config, which AddMonarchBuffQueueList treats as
    /// not a monarch buff.
    /// </summary>
    public BuffType GetBuffType(long sid)
    {
        var _config = GetConfig(sid);
        if (_config != null)
        {
            return (BuffType) _config.buffType;
        }

        return BuffType.None;
    }

    public BuffConfig GetConfig(long sid)
    {
        if (m_BaseDataDic.ContainsKey(sid))
        {
            return m_BaseDataDic[sid];
        }

        return null;
    }

    /// <summary>
    /// Reads straight from the queue manager, so it lists config and activity buffs alike, since
    /// both are queued as MSGQueueType.Buff.
    /// </summary>
    public List<MSGQueueItemData> CurBuffList
    {
        get
        {
            return MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Buff);
        }
    }

    public Dictionary<long, BuffConfig> BaseDataDic
    {
        get { return m_BaseDataDic; }
    }

    public List<KeyValuePair<long, int>> AttrIdDic
    {
        get { return m_AttrIdDic; }
    }

    public Dictionary<long, AttrData> ActivityBuffList
    {
        get
        {
            return m_ActivityBuffList;
        }
    }

    /// <summary>
    /// Returns 0 when the sid has no config row.
    /// </summary>
    public long GetBuffAttrId(long sid)
    {
        var buffconfig = GetConfig(sid);
        if (buffconfig != null)
        {
            return buffconfig.attr;
        }

        return 0;
    }

    /// <summary>
    /// Scans only activity buffs and stops at the first matching attribute type.
    /// </summary>
    public bool IsHaveBuffByType(AddAttrType _ty)
    {
        foreach (var data in m_ActivityBuffList.Values)
        {
            if (data.m_nType == _ty)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the first activity buff with the given type in dictionary enumeration order, or
    /// null.
    /// </summary>
    public AttrData GetBuffDataByType(AddAttrType _ty)
    {
        foreach (var data in m_ActivityBuffList.Values)
        {
            if (data.m_nType == _ty)
                return data;
        }

        return null;
    }

    public override void Dispose()
    {
        base.Dispose();
        // Unhooks the expiry listener so a disposed instance no longer reacts to queue timers.
        YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueTimerOver, OnReceiveBuffOver);
        m_nCurBuffIdList.Clear();
        m_AttrIdDic.Clear();
        m_Instance = null;
    }
}

/// <summary>
/// Plain holder for one monarch buff's sid, start time and duration, as consumed by
/// AddMonarchBuffQueueList.
/// </summary>
public class BuffData
{
    public long buffSid;
    public int startTime;
    public int needTime;

    public BuffData(long sid, int _startTime, int _needTime)
    {
        buffSid = sid;
        startTime = _startTime;
        needTime = _needTime;
    }
}
