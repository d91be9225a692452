/*
 * Keeps the player's strategy levels and the single active strategy academy upgrade, checks
 * upgrade requests against level cap, academy building level, bag items or gold, and hands them to
 * BuildingManager, whose callbacks update the model. State shared by all paths is m_strategyList
 * (sid to StrategyData), m_nCurUpgradeId (0 when idle) with its times, and the config table loaded
 * in the constructor. A normal upgrade runs SendUpgrade, then OnReceiveUpgrade, which takes the
 * materials and adds a queue entry. The queue timer event, SendNormalUpgradeFinish,
 * SendGoldUpgradeFinish and OnReceiveUpgradeImmediately all end in UpgradeFinish, which raises the
 * level, drops the queue entry and resets the state. Cancelling runs SendCancelUpgrade, then the
 * confirm dialog, then CancleQueue, then OnReceiveCancelUpgrade.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Events;
using YoukiaUnity.Stage;
using YoukiaUnityDemo.Manager;
using YoukiaUnity.Manager;

/// <summary>
/// 策略馆数据
/// </summary>
public class StrategyModel : ModelBase
{
	// 单例
	private static StrategyModel m_instance;
	/// <summary>
	/// 获得策略馆数据的单例
	/// </summary>
	/// <value>The instance.</value>
	public static StrategyModel Instance
	{
		get
		{
			if (m_instance == null)
			{
				// Construction parses a global def, loads every StrategyConfig and subscribes to
				// the queue timer event, so the first Instance access does all of that.
				m_instance = new StrategyModel();
			}
			return m_instance;
		}
	}
	
	/// <summary>
	/// An entry with Lv 0 is a strategy whose first upgrade is running, added by OnReceiveUpgrade
	/// or InitQueue. CheckIsActive, GetStratgyCount and CheckHasEmptyStrategy ignore such entries,
	/// and OnReceiveCancelUpgrade deletes them.
	/// </summary>
	private Dictionary<long, StrategyData> m_strategyList;
	public Dictionary<long, StrategyData> StrategyList { get { return m_strategyList; } }
	
	/// <summary>
	/// 0 means no upgrade is running. SendUpgrade refuses to start while it is nonzero, and
	/// UpgradeFinish and OnReceiveCancelUpgrade set it back to 0.
	/// </summary>
	private long m_nCurUpgradeId;
	public long CurUpgradeId { get { return m_nCurUpgradeId; } }
	
	private long m_nUpgradeStartTime;
	/// <summary>
	/// GetUpgradeRemainTime returns this when there is no queue entry; it is 0 after a finish or
	/// cancel.
	/// </summary>
	private int m_nUpgradeNeedTime;
	public int UpgradeSumNeedTime { get { return m_nUpgradeNeedTime; } }
	
	//当前升级队列
	public MSGQueueItemData GetQueueData
	{
		get
		{
			// Only the first StrategyAcademy queue entry is read, so the model handles one academy
			// upgrade at a time.
			var dataList = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.StrategyAcademy);
			if (dataList == null || dataList.Count <= 0)
			{
				return null;
			}
			return dataList[0];
		}
	}

	/// <summary>
	/// Filled once in the constructor; if two configs share an id, the later one overwrites the
	/// earlier.
	/// </summary>
	private Dictionary<long, StrategyConfig> m_BaseDataDic;
	public Dictionary<long, StrategyConfig> BaseDataDic { get { return m_BaseDataDic; } }
	
	private float m_nCancelReturnRation;
	private long m_nPreSelectId;
	/// <summary>
	/// The setter silently ignores ids that are not in the config table. The only other write is
	/// the reset to 0 on cancel.
	/// </summary>
	public long PreSelectID
	{
		get
		{
			return m_nPreSelectId;
		}
		set
		{
			if (!m_BaseDataDic.ContainsKey(value))
			{
				return;
			}
			
			m_nPreSelectId = value;
		}
	}
	
    public bool IsUpgrading
	{
		get 
		{
			// Depends on the message queue, not on m_nCurUpgradeId, so the two can disagree while
			// queue and model are out of step.
			return GetQueueData != null;
		}
	}

	/// <summary>
	/// 策略馆数据构造
	/// </summary>
	public StrategyModel()
	{
		m_strategyList = new Dictionary<long, StrategyData>();
		m_BaseDataDic = new Dictionary<long, StrategyConfig>();
		m_nCurUpgradeId = 0;
		
		// float.Parse throws if the global def is not a number, which would abort construction.
		m_nCancelReturnRation = float.Parse(GameUtils.GetGlobalDef(GlobalDef.Strategy_ResetBack));
		
		List<StrategyConfig> tempList = new List<StrategyConfig>(ConfigManager.Instance.GetConfigDic<StrategyConfig>());
		for (int i = 0; i < tempList.Count; i++)
		{
			m_BaseDataDic[tempList[i].id] = tempList[i];
		}
		
		(YKApplication.Instance.GlobalEvent as YKEvent).AddEvent(MSGQueueState.QueueTimerOver, OnQueueTimerOver);
	}

	/// <summary>
	/// args[0] must be a MSGQueueType. Every queue's timer end arrives here, and only
	/// StrategyAcademy asks the server for a normal finish.
	/// </summary>
	void OnQueueTimerOver(params object[] args)
	{
		MSGQueueType type = (MSGQueueType)args[0];
		if (type == MSGQueueType.StrategyAcademy)
		{
			SendNormalUpgradeFinish();			
		}
	}
	
	/// <summary>
	/// Rebuilds the current upgrade from an existing queue entry, for example after Init has
	/// reloaded levels. If the upgraded strategy has no entry yet (first level), it adds a Lv 0
	/// placeholder before setting DisplayTitle, because GetUpgradingDatDesc returns an empty string
	/// for ids missing from m_strategyList.
	/// </summary>
	public void InitQueue()
	{
		if (GetQueueData != null)
		{
			m_nCurUpgradeId = GetQueueData.SID;
			m_nUpgradeNeedTime = GetQueueData.NeedTime;
			m_nUpgradeStartTime = GetQueueData.StartTime;
		}
		
		if (GetQueueData != null && !m_strategyList.ContainsKey(m_nCurUpgradeId))
		{
			var curData = new StrategyData(m_nCurUpgradeId, 0);
			m_strategyList[m_nCurUpgradeId] = curData;
			GetQueueData.DisplayTitle = GetUpgradingDatDesc();
		}
	}
    
    public bool HasOperateStrategy
    {
        get
        {
            // True while an upgrade is queued or when any entry exists, including Lv 0
            // placeholders.
            return GetQueueData != null || m_strategyList.Count > 0;
        }
    }

    /// <summary>
    /// Each element of data is an ErlArray of [sid, level], read through its string form. Parse
    /// errors throw, and sids absent from the config are skipped. Clearing first removes any Lv 0
    /// placeholder, which InitQueue can restore.
    /// </summary>
    public void Init(ErlArray data)
    {
        //策略
		m_strategyList.Clear();

        for (int i = 0; i < data.Value.Length; i++)
        {
            ErlArray erlArray = (ErlArray)data.Value[i];

            long sid = long.Parse(erlArray.Value[0].getValueString());
            int lv = int.Parse(erlArray.Value[1].getValueString());

            //检测有效性
            if (!m_BaseDataDic.ContainsKey(sid))
            {
                continue;
            }

            StrategyData strategyInfo = new StrategyData(sid, lv);

            m_strategyList[sid] = strategyInfo;
        }
    }

    /// <summary>
    /// Clears the levels and the singleton but leaves the config table on this instance; a new
    /// instance reloads it.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();

		(YKApplication.Instance.GlobalEvent as YKEvent).RemoveEvent(MSGQueueState.QueueTimerOver, OnQueueTimerOver);
		m_strategyList.Clear();
		
        m_instance = null;        
    }

	/// <summary>
	/// 请求升级
	/// </summary>
	/// <param name="sid"></param>
	public void SendUpgrade(long sid)
	{
		// Only one strategy may be upgrading at a time.
		if (m_nCurUpgradeId != 0)
		{
			PopViewManager.Instance.ShowPopView(Lang.get("Strategy_Tip1"));
			return;
		}
		
		// Same checks as CheckEnableUpgrade with cost checking on, but each failure shows its own
		// message.
		int nCurLv = GetLevel(sid);
		int nCurMaxLv = GetMaxLevel(sid);
		if (nCurLv >= nCurMaxLv)
		{
			PopViewManager.Instance.ShowPopView(Lang.get("Strategy_Tip4"));
			return;
		}
		
		StrategyConfig config = GetConfig(sid);
		int needLv = GetUpgradeNeedLv(config, nCurLv);
		int curLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.StrategyAcademy);
		if (curLv < needLv)
		{
			PopViewManager.Instance.ShowFloatView(Lang.get("Strategy_NeedLvTip", new object[] { needLv }), 0.5f);
			return;
		}
		
		// Null when the config tables do not cover nCurLv or when ResourceCostModel has no cost
		// for this level.
		long[][] needList = GetUpgradeCost(sid, nCurLv);
		if (needList == null)
		{
			PopViewManager.Instance.ShowPopView(Lang.get("Strategy_Tip5"));
			return;
		}
		
		if (!BagManager.Inst.CheckItemCountEnough(needList))
		{
			PopViewManager.Instance.ShowPopView(Lang.get("Strategy_Tip2"));
			return;
		}
		
		// Server request; OnReceiveUpgrade runs when the server replies with sid, start time and
		// need time.
		BuildingManager.Inst.StartDevelopment(32801, sid, BuildingDevelopmentType.Normal, OnReceiveUpgrade);
	}
	
	/// <summary>
	/// Makes a Lv 0 entry for a first upgrade and records the running upgrade. It removes materials
	/// priced at the current level, which is not yet raised, so the cost matches the one checked in
	/// SendUpgrade. It then queues the item and shows the target level, lv + 1 (level 2 shows
	/// Lv.3).
	/// </summary>
	public void OnReceiveUpgrade(long sid, int startTime, int needTime)
	{
		StrategyData curStrategy = null;
		m_strategyList.TryGetValue(sid, out curStrategy);
		
		if (curStrategy == null)
		{
			curStrategy = new StrategyData(sid, 0);
			m_strategyList[sid] = curStrategy;
		}
		
		int lv = curStrategy.Lv;
		m_nCurUpgradeId = sid;
		m_nUpgradeStartTime = startTime;
		m_nUpgradeNeedTime = needTime;
		
		//摧毁耗费的材料道具
		long[][] needList = GetUpgradeCost(sid, GetLevel(sid));
		
		BagManager.Inst.RemoveItemDataForConfig(needList);

        (YKApplication.Instance.GlobalEvent as YKEvent).DispatchEvent(eNameUI.StrategyView_Upgrade);
        
		// The m_strategyList entry already exists at this point, so GetUpgradingDatDesc gives a
		// non-empty title such as "name Lv.2".
		MSGQueueItemData itemData = new MSGQueueItemData();
		itemData.QueueType = MSGQueueType.StrategyAcademy;
		itemData.SID = sid;
		itemData.StartTime = startTime;
		itemData.NeedTime = m_nUpgradeNeedTime;
		itemData.DisplayTitle = GetUpgradingDatDesc();
		MSGQuequeManager.Inst.AddToMSGQueue(itemData);
		
		string name = curStrategy.BaseData.name;
		PopViewManager.Instance.ShowFloatView(string.Format("<color=#7fb05e>【{0} Lv.{1}】</color>{2}", name, lv + 1, Lang.get("Tips_ImplentSucceed")));
	}
	
	/// <summary>
	/// 请求立即升级
	/// </summary>
	/// <param name="sid"></param>
	public void SendUpgradeImmediately(long sid)
	{
		// Allowed when idle or when sid is the running upgrade; in the second case
		// GetUpgradeImmediatelyCost prices only the remaining time.
		if (m_nCurUpgradeId != 0 && m_nCurUpgradeId != sid)
		{
			PopViewManager.Instance.ShowPopView(Lang.get("Strategy_Tip1"));
			return;
		}
		
		int nCurLv = GetLevel(sid);
		int nCurMaxLv = GetMaxLevel(sid);
		if (nCurLv >= nCurMaxLv)
		{
			PopViewManager.Instance.ShowPopView(Lang.get("Strategy_Tip4"));
			return;
		}
		
		StrategyConfig config = GetConfig(sid);
		int needLv = GetUpgradeNeedLv(config, nCurLv);
		int curLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.StrategyAcademy);
		if (curLv < needLv)
		{
			PopViewManager.Instance.ShowFloatView(Lang.get("Strategy_NeedLvTip", new object[] { needLv }), 0.5f);
			return;
		}
		
		// The cost is computed before confirmation so the dialog can show it.
		int goldCost = GetUpgradeImmediatelyCost(sid, nCurLv);
		
		if(!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, goldCost))
		{
			return;
		}
		
		PopViewManager.Instance.ShowConfirmView(Lang.get("QueueSpeed_FunctionRmbTip14", new object[] { goldCost }),"","",       
            delegate(object[] args)
            {
                // The server request is sent only after the player confirms.
                BuildingManager.Inst.StartDevelopment(32801, sid, BuildingDevelopmentType.UseGold, OnReceiveUpgradeImmediately);
            }
        );
	}
	
	/// <summary>
	/// The cost is recomputed before m_nCurUpgradeId is set. A fresh upgrade is therefore priced
	/// from config time plus materials, and an already running one from its remaining time.
	/// Assigning the id first would price a fresh upgrade as running, with no material cost.
	/// </summary>
	private void OnReceiveUpgradeImmediately(long sid, int startTime, int needTime)
	{
		StrategyData curStrategy = null;
		m_strategyList.TryGetValue(sid, out curStrategy);
		
		if (curStrategy == null)
		{
			curStrategy = new StrategyData(sid, 0);
			m_strategyList[sid] = curStrategy;
		}
		
		int lv = curStrategy.Lv;
		
		//计算花费
		int goldCost = GetUpgradeImmediatelyCost(sid, lv);
		BagManager.Inst.RemoveItemData(90101, goldCost);
		
		m_nCurUpgradeId = sid;

		// Finishes at once; UpgradeFinish raises the level and clears the running state.
		UpgradeFinish();
	}
	
	/// <summary>
	/// 请求升级完毕
	/// </summary>
	/// <param name="_CallBack"></param>
	public void SendNormalUpgradeFinish(CallBack _CallBack = null)
	{
		// Uses m_nCurUpgradeId as it is at call time. UpgradeFinish and the optional callback run
		// only after the server replies.
		BuildingManager.Inst.FinishDevelopment(32801, m_nCurUpgradeId, BuildingDevelopmentType.Normal, (int _ReturnBuldingSID, int _SID, int _CostRmb) =>
		{
			UpgradeFinish();
			if(_CallBack!=null)
			{
				_CallBack();
            }
		});
	}

	/// <summary>
	/// Reports false when idle or when gold is short. On the VIP free path it sets the queue
	/// entry's NeedTime to 0 and reports true without any server request from this method.
	/// Otherwise it reports true after the confirmed server finish.
	/// </summary>
	public void SendGoldUpgradeFinish(CallBack<bool> _CallBack = null)
	{
		if (m_nCurUpgradeId == 0)
		{
			if(_CallBack!=null)
			{
				_CallBack(false);
			}
			return;
		}
		
		// Free when the remaining time is within the VIP free window, for example 200 left against
		// a window of 300.
		if (BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.StrategyAcademy) && GetUpgradeRemainTime() <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
		{
			GetQueueData.NeedTime = 0;
			if(_CallBack!=null)
			{
                _CallBack(true);
			}
			return;
		}
		
		// sid equals the running id here, so the price covers only the remaining time, less the
		// VIP window.
		int goldCost = GetUpgradeImmediatelyCost(m_nCurUpgradeId, GetLevel(m_nCurUpgradeId));
		
		if(!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, goldCost))
		{
			if(_CallBack!=null)
			{
				_CallBack(false);
			}
			return;
		}
		PopViewManager.Instance.ShowConfirmView(Lang.get("QueueSpeed_FunctionRmbTip14", new object[] { goldCost }),"","",      
            delegate(object[] args)
			{
				BuildingManager.Inst.FinishDevelopment(32801, m_nCurUpgradeId, BuildingDevelopmentType.UseGold, (int _ReturnBuldingSID, int _SID, int _CostRmb) =>
				{
					// Removes the gold amount reported by the server, not the locally computed
					// goldCost.
					BagManager.Inst.RemoveItemData(90101, _CostRmb);
					UpgradeFinish();
					if(_CallBack!=null)
					{
                        _CallBack(true);
					}
				});
			}
		);
	}
	
	/// <summary>
	/// 升级完毕
	/// </summary>
	private void UpgradeFinish()
	{
		StrategyData curStrategy = null;
		m_strategyList.TryGetValue(m_nCurUpgradeId, out curStrategy);
		
		if (curStrategy == null)
		{
			curStrategy = new StrategyData(m_nCurUpgradeId, 0);
			m_strategyList[m_nCurUpgradeId] = curStrategy;
		}
		
		curStrategy.UpLevel();
		
		MSGQuequeManager.Inst.RemoveFromMSGQueue(m_nCurUpgradeId, MSGQueueType.StrategyAcademy);
		
		m_nUpgradeStartTime = 0;
		m_nCurUpgradeId = 0;
		m_nUpgradeNeedTime = 0;

		(YKApplication.Instance.GlobalEvent as YKEvent).DispatchEvent(TaskChangeEvent.RefreshTaskModel);
        (YKApplication.Instance.GlobalEvent as YKEvent).DispatchEvent(eNameUI.StrategyView_Upgrade);
	
		if (YKApplication.Instance.GetManager<StageManager>().CurSceneType == SceneType.Battle
			|| LoadingController.IsShowLoading)
		{
			return;
		}
		if(curStrategy!=null)
		{
			string name = curStrategy.BaseData.name;
			// Shows the level after UpLevel, for example Lv.3 after upgrading from 2.
			PopViewManager.Instance.ShowFloatView(string.Format("<color=#7fb05e>【{0} Lv.{1}】</color>{2}", name, curStrategy.Lv, Lang.get("Tips_ImplentFinish")));
		}
	}

	/// <summary>
	/// 取消升级
	/// </summary>
	public void SendCancelUpgrade()
	{
		// Does nothing when idle; the dialog appears only if a queue entry exists.
		if (m_nCurUpgradeId == 0)
		{
			return;
		}
		
		MSGQueueItemData curData = GetQueueData;
		if (curData != null)
		{
			// The finish time is passed to the confirm view alongside the callback.
			int finish = curData.StartTime + curData.NeedTime;
			PopViewManager.Instance.ShowConfirmView(
				Lang.get("Strategy_Tip3"),
				"","",               
                ConfirmSendCancelUpgrade,
                null,
				finish
			);
		}		
	}

	/// <summary>
	/// 确认取消建队列
	/// </summary>
    private void ConfirmSendCancelUpgrade(object[] args)
	{
		MSGQuequeManager.Inst.CancleQueue(MSGQueueType.StrategyAcademy, m_nCurUpgradeId, -1, OnReceiveCancelUpgrade);
	}

	/// <summary>
	/// 确认取消升级
	/// </summary>
	public void OnReceiveCancelUpgrade()
	{
		//判断是否升过，等级为0的需要删除
		if(m_strategyList.ContainsKey(m_nCurUpgradeId))
		{
			StrategyData data=m_strategyList[m_nCurUpgradeId];
			if(data.Lv==0)
			{
				m_strategyList.Remove(m_nCurUpgradeId);

			}
		}
		MSGQuequeManager.Inst.RemoveFromMSGQueue(m_nCurUpgradeId, MSGQueueType.StrategyAcademy);
		m_nCurUpgradeId = 0;
		m_nUpgradeStartTime = 0;
		m_nUpgradeNeedTime = 0;
		m_nPreSelectId = 0;
        (YKApplication.Instance.GlobalEvent as YKEvent).DispatchEvent(eNameUI.StrategyView_Upgrade);
	}

	/// <summary>
	/// 是否存在可编入的兵法
	/// </summary>
	/// <returns></returns>
	public bool CheckHasEmptyStrategy()
	{
		// True when any owned strategy (Lv above 0) appears in no formation.
		List<StrategyData> tempList = new List<StrategyData>(m_strategyList.Values);
		
		for (int i = 0; i < tempList.Count; i++)
		{
			if (tempList[i].Lv > 0 && !HasBeenUsed(tempList[i].Sid))
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// 是否已经开放
	/// </summary>
	/// <param name="sid"></param>
	/// <returns></returns>
	public bool CheckIsActive(long sid)
	{
		if (!m_strategyList.ContainsKey(sid))
		{
			return false;
		}
		
		StrategyData curData =  m_strategyList[sid];
		
		if (curData.Lv <=0)
		{
			return false;
		}
			
		return true;
	}

	/// <summary>
	/// 是否被使用
	/// </summary>
	/// <param name="sid"></param>
	/// <returns></returns>
	public bool HasBeenUsed(long sid)
	{
		// Values are copied to an array and each formation is checked with ExistSkill.
		int count = FormationManager.Instance.FormationDic.Count;
		FormationData[] forms = new FormationData[count];
		FormationManager.Instance.FormationDic.Values.CopyTo(forms, 0);
		for (int i = 0; i < count; i++)
		{
			if (forms[i].ExistSkill(sid))
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// 兵法是否被使用
	/// </summary>
	/// <param name="sid">兵法id</param>
	/// <returns> 阵法id，-1表示未被使用</returns>
	public long GetBeUsedTeamIndex(long sid)
	{
		// Returns the id of the first formation that holds the strategy, in the dictionary's value
		// order.
		int count = FormationManager.Instance.FormationDic.Count;
		FormationData[] forms = new FormationData[count];
		FormationManager.Instance.FormationDic.Values.CopyTo(forms, 0);
		for (int i = 0; i < count; i++)
		{
			if (forms[i].ExistSkill(sid))
			{
				return forms[i].id;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// 获得兵法的个数
	/// </summary>
	/// <returns> 兵法的个数</returns>
	public int GetStratgyCount()
	{
		int size = 0;
		List<StrategyData> dataList = new List<StrategyData>(m_strategyList.Values);
		for (int i = 0; i < dataList.Count; i++)
		{
			if (dataList[i].Lv > 0)
			{
				size++;
			}
		}
		
		return size;
	}
	
	/// <summary>
	/// 获取兵法配置文件
	/// </summary>
	/// <param name="sid"></param>
	/// <returns></returns>
	public StrategyConfig GetConfig(long sid)
	{
		if (!m_BaseDataDic.ContainsKey(sid))
		{
			return null;
		}
		
		return m_BaseDataDic[sid];
	}
	
	/// <summary>
	/// 获取当前等级
	/// </summary>
	/// <param name="sid"></param>
	/// <returns></returns>
	public int GetLevel(long sid)
	{
		// Unknown sids and Lv 0 placeholders both give 0.
		StrategyData curData = null;
		m_strategyList.TryGetValue(sid, out curData);
		
		if (curData == null)
		{
			return 0;
		}
		
		return curData.Lv;
	}
	
	/// <summary>
	/// 获得最大等级
	/// </summary>
	/// <param name="sid"></param>
	/// <returns></returns>
	public int GetMaxLevel(long sid)
	{
		StrategyConfig config = null;
		config = GetConfig(sid);
		
		if (config == null)
		{
			return 0;
		}
		
		// The max level equals the number of lvLimit entries; with 5 entries, levels run 0 to 5
		// and the step from 4 to 5 uses lvLimit[4].
		return config.lvLimit.Length;
	}
	
	/// <summary>
	/// 获得icon
	/// </summary>
	/// <param name="sid"></param>
	/// <returns></returns>
	public string GetIcon(long sid)
	{
		StrategyConfig config = null;
		config = GetConfig(sid);
		
		if (config == null)
		{
			return "";
		}
		
		return config.icon;
	}

    /// <summary>
    /// 满级判断
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public bool IsReachMaxLevel(long sid)
	{
		int nCurLv = GetLevel(sid);
		int nCurMaxLv = GetMaxLevel(sid);
		return nCurLv >= nCurMaxLv;
	}

	/// <summary>
	/// 获得升级时间
	/// </summary>
	/// <param name="sid"></param>
	/// <param name="lv"></param>
	/// <returns></returns>
	public int GetUpgradeNeedTime(long sid, int lv)
	{
		int nTime = 0;
		StrategyConfig config = GetConfig(sid);
		if (config == null)
		{
			return 0;
		}
		
		// Levels beyond the time table give 0; otherwise the config time goes through the academy
		// speed modifiers.
		if (config.time.Length > lv)
		{
			nTime = AddAttrModel.Instance.GetTimeAfterSpeed(MSGQueueType.StrategyAcademy, config.time[lv]);
		}
		return nTime;
	}
	
    /// <summary>
    /// 获取配置文件的升级所需时间
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public int GetUpgradeConfigNeedTimeConfig(long sid,int lv)
    {
        StrategyConfig config = GetConfig(sid);

        int needtime = 0;

        if (config == null)
            return 0;
        // Raw config time, without speed modifiers.
        if(config.time.Length > lv)
        {
            needtime = config.time[lv];
        }

        return needtime;  
    }
	/// <summary>
	/// 检查是否消耗升级
	/// </summary>
	/// <param name="sid"></param>
	/// <param name="lv"></param>
	/// <returns></returns>
	public bool CheckUpgradeCost(long sid, int lv)
	{
		StrategyConfig config = GetConfig(sid);
		if (config == null)
		{
			return false;
		}
		
		// Both the time and lvLimit tables must cover lv; config.cost is a cost id that is passed
		// with lv to ResourceCostModel.
		if (config.time.Length > lv && config.lvLimit.Length > lv)
		{
			long cost = config.cost;
			
			return ResourceCostModel.Instance.CheckResouceIsEnough(cost, lv);
		}

		return false;
	}
	/// <summary>
	/// 获得升级消耗
	/// </summary>
	/// <param name="sid"></param>
	/// <param name="lv"></param>
	/// <returns></returns>
	public long[][] GetUpgradeCost(long sid, int lv)
	{
		StrategyConfig config = GetConfig(sid);
		if (config == null)
		{
			return null;
		}
		
		if (config.time.Length > lv
			&& config.lvLimit.Length > lv)
		{
			long cost = config.cost;
			
			long[][] data = ResourceCostModel.Instance.GetResourceCost(cost, lv);
			
			if (data == null)
			{
				return null;
			}
			return data;
		}
		
		return null;
	}
	
	/// <summary>
	/// 获得升级所需等级
	/// </summary>
	/// <param name="config"></param>
	/// <param name="lv"></param>
	/// <returns></returns>
	public int GetUpgradeNeedLv(StrategyConfig config, int lv)
	{
		int nNeedLv = 0;
		
		// Levels past the table reuse the last requirement.
		if (config.lvLimit.Length > lv)
		{
			nNeedLv = config.lvLimit[lv];
		}
		else 
		{
			nNeedLv = config.lvLimit[config.lvLimit.Length - 1];
		}
		
		return nNeedLv;
	}

	/// <summary>
	/// 得到立即升级要花费的道具
	/// </summary>
	/// <returns></returns>
	public int GetUpgradeImmediatelyCost(long sid, int lv)
	{
		int goldCost = 0;
			
		int nNeedTime = 0;
        long[][] needItemCfg = null;
		if (m_nCurUpgradeId != sid)
		{
			needItemCfg = GetUpgradeCost(sid, lv);
			nNeedTime = GetUpgradeNeedTime(sid, lv);
		}
		else 
		{
			nNeedTime = (int)GetUpgradeRemainTime();
		}
		
		if (BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.StrategyAcademy))
		{
			nNeedTime -= MSGQuequeManager.Inst.VipCanFreeSpeedTime;
		}
		
		goldCost = GameUtils.GetTimeAndResChangeRmb(nNeedTime,needItemCfg);		
		return goldCost;
	}
	
	/// <summary>
	/// 获得描述
	/// </summary>
	/// <param name="config"></param>
	/// <param name="lv"></param>
	/// <returns></returns>
	public string GetUpgradeDesc(StrategyConfig config, int lv)
	{
		string desc = "";
		
		int nCurDescLength = config.lvDescValue.Length;
		int nCurLvLength = config.lvLimit.Length;
		
		List<string> descValList = new List<string>();
		
		if (nCurLvLength > lv && nCurDescLength > lv)
		{
			if (lv == 0)
			{
				for (int i = 0; i < config.lvDescValue[lv].Length; i++)
				{
					descValList.Add(string.Format("<color=#7fb05e>{0}</color>", "0"));
					descValList.Add(string.Format("<color=#7fb05e>{0}</color>", config.lvDescValue[lv][i]));
				}
				
				desc = string.Format(config.lvDesc, descValList.ToArray());
			}
			else if (nCurDescLength == lv)
			{
				for (int i = 0; i < config.lvDescValue[lv].Length; i++)
				{
					descValList.Add(string.Format("<color=#7fb05e>{0}</color>", config.lvDescValue[lv - 1][i]));
					descValList.Add(string.Format("<color=#7fb05e>{0}</color>", Lang.get("Common_ReachMaxLevel")));
				}
				
				desc = string.Format(config.lvDesc, descValList.ToArray());
			}
			else 
			{
				for (int i = 0; i < config.lvDescValue[lv].Length; i++)
				{
					descValList.Add(string.Format("<color=#7fb05e>{0}</color>", config.lvDescValue[lv - 1][i]));
					descValList.Add(string.Format("<color=#7fb05e>{0}</color>", config.lvDescValue[lv][i]));
				}
				
				desc = string.Format(config.lvDesc, descValList.ToArray());
			}
		}
		else 
		{
			if (nCurDescLength > 0)
			{
				for (int i = 0; i < config.lvDescValue[nCurDescLength - 1].Length; i++)
				{
					descValList.Add(string.Format("<color=#7fb05e>{0}</color>", config.lvDescValue[config.lvDescValue.Length - 1][i]));
					descValList.Add(string.Format("<color=#7fb05e>{0}</color>", Lang.get("Common_ReachMaxLevel")));
				}
			}
			
			desc = string.Format(config.lvDesc, descValList.ToArray());
		}
		
		return desc;
	}
	
	/// <summary>
	/// 研究剩余时间
	/// </summary>
	/// <returns></returns>
	public long GetUpgradeRemainTime()
	{
		// Prefers the queue entry's LeftTime and falls back to the stored need time.
		if (GetQueueData != null)
		{
			return GetQueueData.LeftTime;
		}

        return m_nUpgradeNeedTime;
	}
	
	/// <summary>
	/// 获得解锁数据
	/// </summary>
	/// <returns></returns>
	public List<StrategyConfig> GetUnlockDatByNextBuildingLv()
	{
		// Lists strategies whose first-level building requirement equals the academy's next level
		// and that are not yet in m_strategyList.
		int nCurBuilding = BuildingManager.Inst.GetBuildingLv(BuildingSID.StrategyAcademy) + 1;
		
		List<StrategyConfig> unlockList = new List<StrategyConfig>();
		List<StrategyConfig> tempList = new List<StrategyConfig>(m_BaseDataDic.Values);

		for (int i = 0; i < tempList.Count; i++)
		{
			if (GetUpgradeNeedLv(tempList[i], 0) == nCurBuilding
				&& !m_strategyList.ContainsKey(tempList[i].id))
			{
				unlockList.Add(tempList[i]);
			}
		}
		
		return unlockList;
	}
	
	/// <summary>
	/// 获取升级中策略馆信息
	/// </summary>
	/// <returns></returns>
	public string GetUpgradingDatDesc()
	{
		string desc = "";
		// Shows the pre-upgrade level, so a first upgrade reads Lv.0.
		if (m_nCurUpgradeId != 0
			&& m_strategyList.ContainsKey(m_nCurUpgradeId))
		{
			StrategyData data = m_strategyList[m_nCurUpgradeId];
			desc = string.Format("{0} Lv.{1}", data.BaseData.name, data.Lv);
		}
		
		return desc;
	}
	
	/// <summary>
	/// 判断策略馆是否可以升级
	/// </summary>
	/// <param name="sid"></param>
	/// <param name="bJudgeCost"></param>
	/// <returns></returns>
	public bool CheckEnableUpgrade(long sid, bool bJudgeCost = true)
	{
		int nCurLv = GetLevel(sid);
		int nCurMaxLv = GetMaxLevel(sid);
		if (nCurLv >= nCurMaxLv)
		{
			return false;
		}
		
		StrategyConfig config = GetConfig(sid);
		int needLv = GetUpgradeNeedLv(config, nCurLv);
		int curLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.StrategyAcademy);
		if (curLv < needLv)
		{
			return false;
		}
		
		// With bJudgeCost false, only level cap and building level are checked; whether another
		// upgrade is running is not checked.
		if (bJudgeCost)
		{
			long[][] needList = GetUpgradeCost(sid, nCurLv);
			if (needList == null)
			{
				return false;
			}
			
			if (!BagManager.Inst.CheckItemCountEnough(needList))
			{
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// 获得晋升数值
	/// </summary>
	/// <param name="curLv"></param>
	/// <returns></returns>
	public List<KeyValuePair<string, string>> GetPromotion(int curLv)
	{
		// Speeds are converted to integer percentages of the level-0 speed, truncated. Base 100,
		// current 120 and next 150 give "120%+30%". The list is empty when the academy is at max
		// level.
		List<KeyValuePair<string, string>> dataList = new List<KeyValuePair<string, string>>();
		
		int nBuildingLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.StrategyAcademy);
		int nMaxLv = BuildingManager.Inst.GetBuildingMaxLevel(BuildingSID.StrategyAcademy);
		if(nBuildingLv < nMaxLv)
		{
			int oldVal = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.StrategyAcademy,0);
			int curVal = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.StrategyAcademy,nBuildingLv);
			int nextVal = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.StrategyAcademy,nBuildingLv + 1);

			int nCurRatio = (int)((float)curVal/(float)oldVal*100);
			int nNextRatio = (int)((float)nextVal/(float)oldVal*100);
			if (nCurRatio != nNextRatio)
			{
				string key = Lang.get("Common_StrategyUpgradeSpeed");
				string value = string.Format("{0}%+<color=#7fb05e>{1}%</color>", nCurRatio, nNextRatio - nCurRatio);
				dataList.Add(new KeyValuePair<string, string>(key, value));
			}
			else 
			{
				string key = Lang.get("Common_StrategyUpgradeSpeed");
				string value = string.Format("{0}%", nCurRatio);
				dataList.Add(new KeyValuePair<string, string>(key, value));
			}
				
		}
		
		return dataList;
	}
    
    /// <summary>
    /// 记录达到当前级别的兵法数
    /// </summary>
    public int GetReachLVStrategyCount(int _NeedReachLV)
    {
        // A threshold of 0 or less also counts Lv 0 placeholders.
        int sum=0;

        List<StrategyData> dataList = new List<StrategyData>(m_strategyList.Values);
        for (int i = 0; i < dataList.Count; i++)
        {
            if (dataList[i].Lv >= _NeedReachLV)
            {
                sum++;
            }
        }
        
        return sum;
    }
}
