/*
 * Keeps the player's researched technologies and the one technology under research, and runs the
 * research flow through the building, bag and message-queue managers. The constructor indexes
 * every TechnologyConfig by id, groups the ids by the first entry of lvLimit, and subscribes to
 * the queue timer event. Server state arrives through Init (levels) and InitQueue (the running
 * upgrade, read from the Technology entry of the message queue). A normal upgrade goes
 * SendUpgrade, OnReceiveUpgrade, then the queue timer or a speed-up, then UpgradeFinish. A
 * non-zero m_nCurUpgradeTechId marks a running upgrade, and finishing or cancelling resets it to
 * 0; Init and UpgradeFinish end in CalcAttrs, which rebuilds the attribute list.
 */
using UnityEngine;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.Resource;
using YoukiaUnity.Stage;
using YoukiaUnity;
using YoukiaUnity.App;

public class TechnologyModel: ModelBase
{

    /// <summary>
    /// Created on first access to Instance and set back to null by Dispose, so the next access
    /// builds a fresh model and re-reads the configs.
    /// </summary>
    private static TechnologyModel m_instance;
    /// <summary>
    /// Keyed by technology id. An entry at level 0 can exist for the technology under research
    /// before its first level completes: OnReceiveUpgrade and InitQueue add it, and
    /// OnReceiveCancelUpgrade removes it.
    /// </summary>
    private Dictionary<long, TechnologyData> m_technologyList = null;     //已研究科技
    /// <summary>
    /// 0 means no upgrade is running. SendUpgrade refuses to start while it is non-zero, and
    /// UpgradeFinish and OnReceiveCancelUpgrade reset it.
    /// </summary>
    private long m_nCurUpgradeTechId = 0L;                                  //升级中科技ID
    private long m_nUpgradeStartTime = 0L;                                  //升级中科技开始时间点
    private int m_nUpgradeNeedTime = 0;                                   //升级中科技需求时间

    //---基础数据---
    private Dictionary<int, List<long>> m_LvDic = null;                 //等级限制分组列表
    private Dictionary<long, TechnologyConfig> m_BaseDataDic = null;                //基础数据
    //---------------

    private List<KeyValuePair<long, int>> m_AttrIdDic = null;                 //已开启属性加成列表(属性ID,科技研究等级)

    private float m_nCancelReturnRation = 0;                              //取消升级返还比例

    /// <summary>
    /// Reset to 0 when an upgrade is cancelled.
    /// </summary>
    private long m_nPreSelectId = 0;                                     //预选科技

    public static TechnologyModel Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new TechnologyModel();
            }
            return m_instance;
        }
    }
    public Dictionary<long, TechnologyData> TechnoligyList
    {
        get { return m_technologyList; }
    }
    public long CurUpgradeTechId
    {
        get { return m_nCurUpgradeTechId; }
    }
    public int UpgradeSumNeedTime
    {
        get { return m_nUpgradeNeedTime; }
    }
    /// <summary>
    /// 获得升级科技队列数据
    /// </summary>
    public MSGQueueItemData  GetQueueData
    {
        get 
        {
            // Takes the first Technology-type entry from the message queue, or null if there is
            // none. Each read queries the manager again; nothing is cached here.
            List<MSGQueueItemData> msgList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Technology);
            if (msgList == null || msgList.Count <= 0)
            {
                return null;
            }
            return msgList[0];
        }
    }
    public bool IsUpgrading
    {
        get 
        {
            // Judged by the queue entry, not by m_nCurUpgradeTechId.
            return GetQueueData != null;
        }
    }
    /// <summary>
    /// 策划数据表
    /// </summary>
    public Dictionary<int, List<long>> LvDic
    {
        get { return m_LvDic; }
    }
    public Dictionary<long, TechnologyConfig> BaseDataDic
    {
        get { return m_BaseDataDic; }
    }
    public List<KeyValuePair<long, int>> AttrIdDic
    {
        get { return m_AttrIdDic; }
    }

    /// <summary>
    /// 科技预选ID
    /// </summary>
    public long PreSelectID
    {
        get { return m_nPreSelectId; }
        set
        {
            // Ids with no config are ignored, so the stored value is always 0 or a known
            // technology id.
            if (!m_BaseDataDic.ContainsKey(value))
            {
                return;
            }
            m_nPreSelectId = value;
        }
    }

    public TechnologyModel()
    {
        m_technologyList = new Dictionary<long, TechnologyData>();
        m_LvDic = new Dictionary<int, List<long>>();
        m_BaseDataDic = new Dictionary<long, TechnologyConfig>();
        m_AttrIdDic = new List<KeyValuePair<long, int>>();
        m_nCurUpgradeTechId = 0;        
        // float.Parse throws a FormatException if the global definition is not a number.
        m_nCancelReturnRation = float.Parse(GameUtils.GetGlobalDef(GlobalDef.Technology_ResetBack));
        List<TechnologyConfig> baseDataList = new List<TechnologyConfig>(ConfigManager.Instance.GetConfigDic<TechnologyConfig>());
        for (int i = 0; i < baseDataList.Count; i++)
        {
            // A later config with the same id overwrites the earlier one here.
            m_BaseDataDic[baseDataList[i].id] = baseDataList[i];

            // lvLimit[0] is the academy level needed for the first level. For example, configs A
            // and B with 3 and C with 5 give m_LvDic {3: [A, B], 5: [C]}.
            int needLv = baseDataList[i].lvLimit[0];
            if (!m_LvDic.ContainsKey(needLv))
            {
                m_LvDic[needLv] = new List<long>();
            }
            m_LvDic[needLv].Add(baseDataList[i].id);
        }
        // Removed again in Dispose.
        YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueTimerOver, OnQueueTimerOver);
    }

    void OnQueueTimerOver(params object[] args)
    {
        // args[0] carries the queue type. Only Technology timers trigger the finish request; every
        // other type is ignored.
        MSGQueueType type = (MSGQueueType)args[0];
        if (type == MSGQueueType.Technology)
        {
            this.SendNormalUpgradeFinish();
        }
    }


    #region 升级数据相关
    public void InitQueue()
    {
        // Copies the running upgrade from the queue into the fields. If Init runs after this, its
        // Clear drops the level-0 entry added below.
        if (GetQueueData !=null)
        {
            m_nCurUpgradeTechId = GetQueueData.SID;
            m_nUpgradeNeedTime = GetQueueData.NeedTime;
            m_nUpgradeStartTime = GetQueueData.StartTime;
        }
        // Adds a level-0 entry when the running technology has no level yet, so
        // GetUpgradingDatDesc can find its name. The queue title then reads "name Lv.0".
        if (GetQueueData != null && !m_technologyList.ContainsKey(m_nCurUpgradeTechId))
        {
            TechnologyData technologyData = new TechnologyData(m_nCurUpgradeTechId,0);
            m_technologyList[m_nCurUpgradeTechId] = technologyData;
                GetQueueData.DisplayTitle = this.GetUpgradingDatDesc();
        }
    }
    public void Init(ErlArray data)
    {
        // The list is replaced, not merged.
        m_technologyList.Clear();
        ErlArray erlarray = null;
        for (int i = 0; i < data.Value.Length; i++)
        {
            // Each element is a pair [id, level], and both values are parsed from their string
            // form. Ids without a config are skipped, and a repeated id keeps its last level.
            erlarray = data.Value[i] as ErlArray;
            long sid = long.Parse(erlarray.Value[0].getValueString());
            int lv = int.Parse(erlarray.Value[1].getValueString());
            if (!m_BaseDataDic.ContainsKey(sid))
            {
                continue;
            }
            TechnologyData technologyData = new TechnologyData(sid, lv);
            m_technologyList[sid] = technologyData;
        }
        // Passes false, so this recalculation is not flagged as changing the fight value.
        CalcAttrs(false);
    }

    ///<summary>
    /// 清除数据
    ///</summary>
    public override void Dispose()
    {
        base.Dispose();
        YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueTimerOver, OnQueueTimerOver);

        m_technologyList.Clear();         //已研究科技
        m_AttrIdDic.Clear();
        m_instance = null;
    }

    /// <summary>
    /// 计算属性
    /// </summary>
    private void CalcAttrs(bool calcFightValue)
    {
        // Pairs each researched technology's attr id with Lv - 1, the zero-based level index (Lv 3
        // gives index 2). A level-0 entry under research yields -1.
        m_AttrIdDic.Clear();
        List<TechnologyData> techList = new List<TechnologyData>(m_technologyList.Values);
        for (int i = 0; i < techList.Count; i++)
        {
            m_AttrIdDic.Add(new KeyValuePair<long,int>(techList[i].BaseData.attr, techList[i].Lv - 1));
        }
        // Listeners rebuild the attributes, with the source Technology and the calcFightValue
        // flag.
        YKApplication.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.Technology, calcFightValue);
    }

    /// <summary>
    /// 发送升级科技协议
    /// </summary>
    /// <param name="sid">科技ID</param>
    public void SendUpgrade(long sid)
    {
        // The checks run in order: another upgrade running, max level, academy level, then
        // materials. The first three show a tip; a material shortfall returns with no tip from
        // this method.
        if (m_nCurUpgradeTechId != 0)
        {//科技研究中
			PopViewManager.Instance.ShowFloatView(Lang.get("Technology_Tip1"), 0.5f, 0f, false);
			return;
        }
        int lv = GetLevel(sid);
        int maxLv = GetMaxLevel(sid);
        if (lv >= maxLv)
        {//科技满级
			PopViewManager.Instance.ShowFloatView(Lang.get("Technology_Tip4"), 0.5f, 0f, false);
			return;
        }
        TechnologyConfig config = GetConfig(sid);
        // For current level lv this is lvLimit[lv], the academy level needed to go from lv to
        // lv+1.
        int needLv = GetUpgradeNeedLv(config, lv);      //解锁需求   
        int tempLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.TechnologyAcademy);
        if (tempLv < needLv)
        {//建筑等级不满足
			PopViewManager.Instance.ShowFloatView(Lang.get("Technology_NeedLvTip", needLv), 0.5f, 0f, false);
			return;
        }
        if (!CheckUpgradeCost(sid, lv))
        {//材料不足
            return;
        }

        // OnReceiveUpgrade handles the reply.
        BuildingManager.Inst.StartDevelopment(32201, sid, BuildingDevelopmentType.Normal, OnReceiveUpgrade);
    }
    /// <summary>
    /// 收到升级科技回应
    /// </summary>
    /// <param name="startTime">开始时间</param>
    /// <param name="needTime">需求时间</param>
    public void OnReceiveUpgrade(long sid, int startTime, int needTime)
    {
        // The level is not raised here. A new technology gets a level-0 entry, which stays until
        // UpgradeFinish or a cancel.
        TechnologyData data = null;
        m_technologyList.TryGetValue(sid, out data);
        if (data == null)
        {
            data = new TechnologyData(sid, 0);
            m_technologyList[sid] = data;
        }
        int lv = data.Lv;

        // These fields must be set before GetUpgradingDatDesc builds the queue title below,
        // because that method reads m_nCurUpgradeTechId and the list entry.
        m_nCurUpgradeTechId = sid;
        m_nUpgradeStartTime = startTime;
        m_nUpgradeNeedTime = needTime;

        // Deducts the cost for the current level, the same cost that SendUpgrade checked.
        long[][] cost = GetUpgradeCost(sid, GetLevel(sid));
        BagManager.Inst.RemoveItemDataForConfig(cost, 1);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.TechnologyView_Upgrade);

        MSGQueueItemData pqiData = new MSGQueueItemData();
        pqiData.QueueType = MSGQueueType.Technology;
        pqiData.SID = sid;
        pqiData.StartTime = startTime;
        pqiData.NeedTime = m_nUpgradeNeedTime;
        pqiData.DisplayTitle = GetUpgradingDatDesc();
        MSGQuequeManager.Inst.AddToMSGQueue(pqiData);

        string technologyName = data.BaseData.name;
		// Shows lv + 1, the level now being researched.
		PopViewManager.Instance.ShowFloatView(string.Format("<color=#7fb05e>【{0} Lv.{1}】</color>{2}", technologyName, lv + 1, Lang.get("Tips_ImplentSucceed")), 0.5f, 0f, false);
    }




    /// <summary>
    /// 发送立即升级科技协议
    /// </summary>
    public void SendUpgradeImmediately(long sid)
    {
        // The technology already running is allowed through, so that it finishes at once. Any
        // other technology is refused while one runs.
        if (m_nCurUpgradeTechId != 0 && m_nCurUpgradeTechId != sid)
        {//升级其他科技
			PopViewManager.Instance.ShowFloatView(Lang.get("Technology_Tip1"), 0.5f, 0f, false);
			return;
        }
        int lv = GetLevel(sid);
        int maxLv = GetMaxLevel(sid);
        if (lv >= maxLv)
        {//科技满级
			PopViewManager.Instance.ShowFloatView(Lang.get("Technology_Tip4"), 0.5f, 0f, false);
			return;
        }

        TechnologyConfig config = GetConfig(sid);
        int needLv = GetUpgradeNeedLv(config, lv);      //解锁需求   
        int tempLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.TechnologyAcademy);
        if (tempLv < needLv)
        {//建筑等级不满足
			PopViewManager.Instance.ShowFloatView(Lang.get("Technology_NeedLvTip", needLv), 0.5f, 0f, false);
			return;                                                                                    
        }

        // For an idle technology the cost covers the full time plus materials (see
        // GetUpgradeImmediatelyCost). The player must confirm before the request is sent.
        int cost = GetUpgradeImmediatelyCost(sid, lv);
        if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, cost, true, ""))
        {
            return;
        }

        PopViewManager.Instance.ShowConfirmView(Lang.get("QueueSpeed_FunctionRmbTip14", cost), "", "",
            delegate
            {
                BuildingManager.Inst.StartDevelopment(32201, sid, BuildingDevelopmentType.UseGold,OnReceiveUpgradeImmediately);
            });
    }
    /// <summary>
    /// 收到立即升级科技回应
    /// </summary>
    private void OnReceiveUpgradeImmediately(long sid, int startTime, int needTime)
    {
        TechnologyData data = null;
        m_technologyList.TryGetValue(sid, out data);
        if (data == null)
        {
            data = new TechnologyData(sid, 0);
            m_technologyList[sid] = data;
        }
        int lv = data.Lv;

        // The cost is computed before m_nCurUpgradeTechId is set. If sid was not running, this
        // gives the full-time-plus-materials cost; if it was running, the remaining-time cost.
        int cost = GetUpgradeImmediatelyCost(sid, lv);
        BagManager.Inst.RemoveItemData(90101, cost, true);

        m_nCurUpgradeTechId = sid;
        // UpgradeFinish raises the level and resets the upgrade state, using the id set just
        // above.
        UpgradeFinish();
    }

    /// <summary>
    /// 发送普通升级完成协议
    /// </summary>
    public void SendNormalUpgradeFinish(YoukiaCore.CallBack _CallBack = null)
    {
        // Uses m_nCurUpgradeTechId as it stands when the request is sent. The reply runs
        // UpgradeFinish first, then the caller's callback.
        BuildingManager.Inst.FinishDevelopment(32201, m_nCurUpgradeTechId, BuildingDevelopmentType.Normal, delegate(int _ReturnBuldingSID, int _SID, int _CostRmb)
        {
            this.UpgradeFinish();

			if (_CallBack != null)
				_CallBack();
        });
    }

    /// <summary>
    /// 发送金币升级完成协议
    /// </summary>
    public void SendGoldUpgradeFinish(YoukiaCore.CallBack<bool> _CallBack = null)
    {
        // With no running upgrade the callback gets false and no request is sent.
        if (m_nCurUpgradeTechId == 0)
        {
            if (_CallBack != null)
                _CallBack(false);
            return;
        }

        // 凑整协议，直接全部加速
        if (BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.TechnologyAcademy)
            && GetUpgradeRemainTime() <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            // The request, the cost and UpgradeFinish are skipped. Only the queue entry's NeedTime
            // is set to 0, and the callback gets true.
            this.GetQueueData.NeedTime = 0;

            if (_CallBack != null)
                _CallBack(true);
            return;
        }

        // Because the id is the running one, the cost covers the remaining time only, with no
        // materials.
        int cost = GetUpgradeImmediatelyCost(m_nCurUpgradeTechId, GetLevel(m_nCurUpgradeTechId));

        if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, cost, true, ""))
        {
            if (_CallBack != null)
                _CallBack(false);
            return;
        }

        PopViewManager.Instance.ShowConfirmView(Lang.get("QueueSpeed_FunctionRmbTip14", cost), "", "",
            delegate
            {
                BuildingManager.Inst.FinishDevelopment(32201, m_nCurUpgradeTechId, BuildingDevelopmentType.UseGold, delegate(int _ReturnBuldingSID, int _SID, int _CostRmb)
                {
                    // Removes the _CostRmb amount reported in the reply, not the local estimate.
                    BagManager.Inst.RemoveItemData(90101, _CostRmb, true);

                    this.UpgradeFinish();

                    if (_CallBack != null)
                        _CallBack(true);
                });
            });
    }

    /// <summary>
    /// 升级完成
    /// </summary>
    private void UpgradeFinish()
    {
        // Kept because the fields are reset below, before the UI event that carries this id.
        long preTechId = m_nCurUpgradeTechId;
        TechnologyData technologyData = null;
        m_technologyList.TryGetValue(m_nCurUpgradeTechId, out technologyData);
        if (technologyData == null)
        {
            technologyData = new TechnologyData(m_nCurUpgradeTechId, 0);
            m_technologyList[m_nCurUpgradeTechId] = technologyData;
        }
        technologyData.UpLevel();
        MSGQuequeManager.Inst.RemoveFromMSGQueue(m_nCurUpgradeTechId,MSGQueueType.Technology);
        m_nUpgradeStartTime = 0L;
        m_nCurUpgradeTechId = 0L;
        m_nUpgradeNeedTime = 0;
        // Raises the level, drops the queue entry and clears the upgrade state. ifChangeFightValue
        // from the config decides whether the fight value is recalculated.
        CalcAttrs(technologyData.BaseData.ifChangeFightValue);
        
        YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.TechnologyView_Upgrade, preTechId);
        // The completion tip is shown only outside battle and while no loading screen is up. It
        // shows the new level.
        if (YKApplication.Instance.GetManager<StageManager>().CurSceneType != SceneType.Battle
            && LoadingController.IsShowLoading == false)
        {
            if (technologyData!=null)
            {
                string technologyName = technologyData.BaseData.name;
				PopViewManager.Instance.ShowFloatView(string.Format("<color=#7fb05e>【{0} Lv.{1}】</color>{2}", technologyName, technologyData.Lv, Lang.get("Tips_ImplentFinish")), 0.5f, 0f, false);
            }
        }
    }

    /// <summary>
    /// 发送取消升级协议
    /// </summary>
    public void SendCancelUpgrade()
    {
        if (m_nCurUpgradeTechId == 0)
        {
            return;
        }
        MSGQueueItemData msgData = GetQueueData;
        if (msgData != null)
        {
            // The queue's end time, passed as the last argument of the confirm view.
            int returnTime = msgData.StartTime + msgData.NeedTime;
            PopViewManager.Instance.ShowConfirmView(Lang.get("Technology_Tip3"), "", "", ConfirmSendCancelUpgrade, null, returnTime);
        }
    }
    /// <summary>
    /// 确定取消升级
    /// </summary>
    private void ConfirmSendCancelUpgrade(object[] args)
    {
        // OnReceiveCancelUpgrade runs on the reply.
        MSGQuequeManager.Inst.CancleQueue(MSGQueueType.Technology, m_nCurUpgradeTechId, -1, OnReceiveCancelUpgrade);
    }
    /// <summary>
    /// 收到取消升级科技回应
    /// </summary>
    public void OnReceiveCancelUpgrade()
    {
        int lv = GetLevel(m_nCurUpgradeTechId);
        // A technology whose first level never finished leaves the list. A higher level is kept,
        // because cancelling does not lower it.
        if (m_technologyList.ContainsKey(m_nCurUpgradeTechId))
        {
            TechnologyData data = m_technologyList[m_nCurUpgradeTechId];
            if (data.Lv == 0)
            {
                m_technologyList.Remove(m_nCurUpgradeTechId);
            }
        }        
        MSGQuequeManager.Inst.RemoveFromMSGQueue(m_nCurUpgradeTechId, MSGQueueType.Technology);
        m_nCurUpgradeTechId = 0;
        m_nUpgradeStartTime = 0;
        m_nUpgradeNeedTime = 0;
        m_nPreSelectId = 0;
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.TechnologyView_Upgrade);
    }

    #endregion

    /// <summary>
    /// 按ID获得科技配置数据
    /// </summary>
    public TechnologyConfig GetConfig(long sid)
    { 
        // Returns null for an id with no config.
        if (!m_BaseDataDic.ContainsKey(sid))
        {
            return null;
        }
        return m_BaseDataDic[sid];
    }
    /// <summary>
    /// 获得指定科技等级
    /// </summary>
    public int GetLevel(long sid)
    {
        // Returns 0 for a technology that is not in the list.
        TechnologyData data = null;
        m_technologyList.TryGetValue(sid, out data);
        if (data == null)
        {
            return 0;
        }
        return data.Lv;
    }
    /// <summary>
    /// 獲得指定科技等级上限
    /// </summary>
    public int GetMaxLevel(long sid)
    {
        // Returns 0 for an unknown id, so IsReachMaxLevel reports true for such an id (0 >= 0).
        TechnologyConfig config = null;
        config = GetConfig(sid);
        if (config == null)
        {
            return 0;
        }
        return config.maxLv;
    }

    /// <summary>
    /// 判断指定科技是否满级
    /// </summary>
    public bool IsReachMaxLevel(long sid)
    {
        int lv = GetLevel(sid);
        int maxLv = GetMaxLevel(sid);
        return lv >= maxLv;
    }
    /// <summary>
    /// 获得指定科技升级需要时间 (已计算加速)
    /// </summary>
    public int GetUpgradeNeedTime(long sid, int lv)
    {
        // config.time[lv] is the time to go from lv to lv+1, adjusted by AddAttrModel. An index
        // past the end of the array gives 0.
        TechnologyConfig config = GetConfig(sid);
        int needTime = 0;
        if (config == null)
        {
            return 0;
        }
        if (config.time.Length > lv)
        {
            needTime = AddAttrModel.Instance.GetTimeAfterSpeed(MSGQueueType.Technology, config.time[lv]);
        }
        return needTime;
    }

    /// <summary>
    /// 获得指定科技升级需要时间 (未计算加速)
    /// </summary>
    public int GetUpgradeConfigNeedTimeConfig(long sid, int lv)
    {
        // Same lookup as GetUpgradeNeedTime, with the raw config time.
        TechnologyConfig config = GetConfig(sid);
        int needTime = 0;
        if (config == null)
        {
            return 0;
        }
        if (config.time.Length > lv)
        {
            needTime = config.time[lv];
        }
        return needTime;
    }

    /// <summary>
    /// 判断指定科技升级消耗是否满足
    /// </summary>
    public bool CheckUpgradeCost(long sid,int lv)
    {
        TechnologyConfig config = GetConfig(sid);
        if (config == null)
        {
            return false;
        }
        // The level must index both the time array and stay below maxLv; otherwise the result is
        // false. The check is left to ResourceCostModel, keyed by config.cost and lv.
        if (config.time.Length > lv && config.maxLv > lv)
        {
            long costId = config.cost;
            bool isEnough = ResourceCostModel.Instance.CheckResouceIsEnough(costId, lv);
            return isEnough;
        }
        return false;
    }
    /// <summary>
    /// 获得指定科技升级消耗
    /// </summary>
	public long[][] GetUpgradeCost(long sid, int lv)
    {
        TechnologyConfig config = GetConfig(sid);
        if (config == null)
        {
            return null;
        }
        // Uses the same bounds as CheckUpgradeCost and returns null outside them.
        if (config.time.Length > lv && config.maxLv > lv)
        {
			long costId = config.cost;
			long[][] data = ResourceCostModel.Instance.GetResourceCost(costId, lv);
            if (data == null)
            {
                return null;
            }
            return data;
        }
        return null;
    }

    /// <summary>
    /// 获得指定科技升级需求等级
    /// </summary>
    public int GetUpgradeNeedLv(TechnologyConfig config,int lv)
    {
        // Requires a non-null config. SendUpgrade and CheckEnableUpgrade reach it only for known
        // ids, because an unknown id has max level 0 and fails the max-level check first. At or
        // past max level the last entry is used: with maxLv 5, lv 2 reads lvLimit[2] and lv 5
        // reads lvLimit[4].
        int needLv = 0;
        if (config.maxLv > lv)
        {
            needLv = config.lvLimit[lv];
        }
        else
        {
            needLv = config.lvLimit[config.maxLv-1];
        }
        return needLv;
    }

    /// <summary>
    /// 获得指定科技立即升级消耗
    /// </summary>
    public int GetUpgradeImmediatelyCost(long sid,int lv)
    {
        int cost = 0;
        int time = 0;
		long[][] materialCost = null;
        // An idle technology is priced on its full speed-adjusted time plus its material cost. The
        // running one is priced on its remaining time only, because its materials were removed in
        // OnReceiveUpgrade.
        if (m_nCurUpgradeTechId != sid)
        {
            materialCost = GetUpgradeCost(sid, lv);
            time = GetUpgradeNeedTime(sid, lv);
        }
        else
        {
            time = (int)GetUpgradeRemainTime();
        }

        if (BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.TechnologyAcademy))
        {
            // VIP free time is taken off first. For example, 600 s remaining and 300 s free leaves
            // 300 s to convert.
            time -= MSGQuequeManager.Inst.VipCanFreeSpeedTime;
        }

        cost = GameUtils.GetTimeAndResChangeRmb(time, materialCost);
        return cost;
    }

    /// <summary>
    /// 获得指定科技升级描述
    /// </summary>
    public string GetUpgradeDesc(TechnologyConfig config,int lv)
    {
        //获得当前升级属性类型
        string txtDesc = "";
        // Fills config.lvDesc with pairs of (current, next) values, one pair per attribute, so two
        // attributes give arguments {0} to {3}. Current values come from index lv-1, the same
        // zero-based index as CalcAttrs.
        int maxLv = config.maxLv;
        List<string> attrDesc = new List<string>();
        List<string> curAttrList = new List<string>();
        if (lv > 0)
        {
            curAttrList = AddAttrModel.Instance.GetValueDesc(config.attr, lv-1, false);
        }
        List<string> nextAttrList = AddAttrModel.Instance.GetValueDesc(config.attr, lv, false);
        if (maxLv > lv)
        {
            // At level 0 there is no current value, so "0" is shown beside each next value.
            if (lv == 0)
            {
                for (int i = 0; i < nextAttrList.Count; i++)
                {
                    attrDesc.Add(string.Format("<color=#7fb05e>{0}</color>", "0"));
                    attrDesc.Add(string.Format("<color=#7fb05e>{0}</color>", nextAttrList[i]));
                }
                txtDesc = string.Format(config.lvDesc, attrDesc.ToArray());
            }
            else if (maxLv == lv)
            {
                for (int i = 0; i < curAttrList.Count; i++)
                {
                    attrDesc.Add(string.Format("<color=#7fb05e>{0}</color>", curAttrList[i]));
                    attrDesc.Add(string.Format("<color=#7fb05e>{0}</color>", Lang.get("Common_ReachMaxLevel")));
                }
                txtDesc = string.Format(config.lvDesc, attrDesc.ToArray());
            }
            else
            {
                // Shorter lists are padded with 0 so that each pair keeps its place in the format.
                int count = Mathf.Max(curAttrList.Count, nextAttrList.Count);
                for (int i = 0; i < count; i++)
                {
                    if (curAttrList.Count > i)
                    {
                        attrDesc.Add(string.Format("<color=#7fb05e>{0}</color>", curAttrList[i]));
                    }
                    else
                    {
                        attrDesc.Add(string.Format("<color=#7fb05e>{0}</color>", 0));
                    }
                    if (nextAttrList.Count > i)
                    {
                        attrDesc.Add(string.Format("<color=#7fb05e>{0}</color>", nextAttrList[i]));
                    }
                    else
                    {
                        attrDesc.Add(string.Format("<color=#7fb05e>{0}</color>", 0));
                    }
                }
                txtDesc = string.Format(config.lvDesc, attrDesc.ToArray());
            }
        }
        else
        {
            // At or past max level the values at the last index are shown beside the max-level
            // text.
            curAttrList = AddAttrModel.Instance.GetValueDesc(config.attr, config.maxLv - 1, false);
            for (int i = 0; i < curAttrList.Count; i++)
            {
                attrDesc.Add(string.Format("<color=#7fb05e>{0}</color>", curAttrList[i]));
                attrDesc.Add(string.Format("<color=#7fb05e>{0}</color>", Lang.get("Common_ReachMaxLevel")));
            }
            txtDesc = string.Format(config.lvDesc, attrDesc.ToArray());
        }
        return txtDesc;
    }

    /// <summary>
    /// 获得正在研究科技剩余时间
    /// </summary>
    public long GetUpgradeRemainTime()
    {
        // Uses the queue's LeftTime if an entry exists; otherwise the stored need time, which is 0
        // after a finish or a cancel.
        if (GetQueueData != null)
        {
            return GetQueueData.LeftTime;
        }
        return m_nUpgradeNeedTime;
    }

    /// <summary>
    /// 获得指定建筑等级解锁科技数据
    /// </summary>
    public List<TechnologyConfig> GetUnlockDatByNextBuildingLv()
    {
        // Lists configs whose first level needs exactly the next academy level and that are not
        // yet in the list. At academy level 4 it matches lvLimit[0] == 5.
        int tempLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.TechnologyAcademy) + 1;
        List<TechnologyConfig> unlockList = new List<TechnologyConfig>();
        List<TechnologyConfig> configList = new List<TechnologyConfig>(m_BaseDataDic.Values);
        for (int i = 0; i < configList.Count; i++)
        {
            if (GetUpgradeNeedLv(configList[i],0) == tempLv && !m_technologyList.ContainsKey(configList[i].id))
            {
                unlockList.Add(configList[i]);
            }
        }
        return unlockList;
    }
    /// <summary>
    /// 获得正在升级科技描述
    /// </summary>
    public string GetUpgradingDatDesc()
    {
        string str = "";
        // Builds "name Lv.n", where n is the level before this upgrade completes. Returns an empty
        // string when nothing is running.
        if (m_nCurUpgradeTechId != 0 && m_technologyList.ContainsKey(m_nCurUpgradeTechId))
        {
            TechnologyData data = m_technologyList[m_nCurUpgradeTechId];
            str = string.Format("{0} Lv.{1}", data.BaseData.name, data.Lv);
        }
        return str;
    }

    /// <summary>
    /// 检查科技是否能升级
    /// </summary>
    public bool CheckEnableUpgrade(long sid,bool bJudgeCost = true)
    {
        // Runs the same level and academy checks as SendUpgrade, without tips and without the
        // running-upgrade check. Materials are checked through the bag, and a null cost counts as
        // not upgradable.
        int lv = GetLevel(sid);
        int maxLv = GetMaxLevel(sid);
        if (lv >= maxLv)
        {
            return false;
        }
        TechnologyConfig config = GetConfig(sid);
        int needLv = GetUpgradeNeedLv(config, lv);      //解锁需求   
        int tempLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.TechnologyAcademy);
        if (tempLv < needLv)
        {
            return false;
        }
        if (bJudgeCost)
        {
			long[][] cost = GetUpgradeCost(sid, lv);
            if (cost == null)
            {
                return false;
            }
			if (!BagManager.Inst.CheckItemCountEnough(cost, false, 1))
            {
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// 提升效果
    /// </summary>
    public List<KeyValuePair<string, string>> GetPromotion(int curLv)
    {
        List<KeyValuePair<string, string>> proList = new List<KeyValuePair<string, string>>();
        int buildingLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.TechnologyAcademy);
        int buildingMaxLv = BuildingManager.Inst.GetBuildingMaxLevel(BuildingSID.TechnologyAcademy);
        // The list stays empty once the academy is at max level.
        if (buildingLv < buildingMaxLv)
        {
            int baseSpeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.TechnologyAcademy, 0);
            int curSpeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.TechnologyAcademy, buildingLv);
            int nextSpeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.TechnologyAcademy, buildingLv + 1);
            // Speeds are shown as a percent of the level-0 speed, truncated. With base 100,
            // current 120 and next 135 the text is "120%+15%".
            int curPer = (int)((float)(curSpeed) / (float)baseSpeed * 100);
            int nextPer = (int)((float)(nextSpeed) / (float)baseSpeed * 100);
            if (curPer != nextPer)
            {
                string key = Lang.get("Common_TechnologyUpgradeSpeed");
                string value = string.Format("{0}%+<color=#7fb05e>{1}%</color>", curPer, nextPer - curPer);
                proList.Add(new KeyValuePair<string, string>(key, value));
            }
            else
            {
                string key = Lang.get("Common_TechnologyUpgradeSpeed");
                string value = string.Format("{0}%", curPer);
                proList.Add(new KeyValuePair<string, string>(key, value));
            }
        }

        return proList;
    }

    /// <summary>
    /// 获得已经升级到某级科技的数量
    /// </summary>
    public int GetReachLVTechnologyCount(int _NeedReachLV)
    {
        // Level-0 entries for a technology under research count when _NeedReachLV is 0 or less.
        int iRet = 0;
        List<TechnologyData> m_TechnologyList = new List<TechnologyData>(m_technologyList.Values);
        for (int i = 0; i < m_TechnologyList.Count; i++)
        {
            if (m_TechnologyList[i].Lv >= _NeedReachLV)
            {
                iRet++;
            }
        }
        return iRet;
    }
}
