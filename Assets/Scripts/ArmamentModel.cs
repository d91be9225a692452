/*
 * Keeps the player's armament records keyed by sid and runs the single armoury upgrade slot.
 * Configs are loaded once in the constructor, and owned stars come from a server array in Init.
 * Upgrade requests check the free slot, the max level, the armoury level and the cost, then go
 * through BuildingManager; the reply callbacks set m_nCurUpgradeId, deduct costs and add an
 * MSGQuequeManager entry. Timer, gold and immediate completion all end in UpgradeFinish, which
 * raises the star, removes the queue entry and zeroes the upgrade fields. Per-level config arrays
 * feed the times, costs, models and display values.
 */
using YoukiaUnity.App;
using App = YoukiaUnity.App;
using System;
using System.Collections.Generic;
using YoukiaCore;
/// <summary>  
/// 属性数据  
/// </summary>  
public class AttrData
{
    public AddAttrType m_nType; //属性类别
    public double m_nConstant;  //单属性值
    public double m_nPercent;   //多属性值
    public double m_nFinalConstant; //最终属性值
    public bool m_bShowPercent_Constant; //是否显示百分比量的单属性值
    public bool m_bShowPercent_Percent;  //是否显示百分比量的多属性值
    public bool m_bShowPercent_FinalConstant; //是否显示百分比量的最终属性值
    public bool m_bEffectByBuff; //buff是否可以改变（只针对黑市里武将）

    /// <summary>
    /// Only the type is set here; every other field keeps its default of 0 or false until the
    /// caller fills it.
    /// </summary>
    public AttrData(AddAttrType type)
    {
        m_nType = type;
    }
}

public class ArmamentModel : ModelBase
{
    /// <summary>
    /// Created lazily by Instance and set back to null in Dispose, so the next access builds a new
    /// model that re-reads config and re-registers the timer event.
    /// </summary>
    private static ArmamentModel m_instance;
    /// <summary>
    /// Records for armaments the player owns, keyed by sid. A record with star 0 is a placeholder
    /// for an armament whose first upgrade (its unlock) is queued but not finished.
    /// </summary>
    private Dictionary<long, ArmamentData> m_ArmamentList;
    /// <summary>
    /// Zero means no upgrade is running. Every send path checks this before acting, and
    /// UpgradeFinish and OnReceiveCancelUpgrade reset it.
    /// </summary>
    private long m_nCurUpgradeId;
    private long m_nUpgradeStartTime;
    private int m_nUpgradeNeedTime;
    private Dictionary<long, ArmamentConfig> m_BaseDataDic;
    /// <summary>
    /// Parsed from a global definition in the constructor. float.Parse throws if that string is not
    /// numeric, which would abort construction of the singleton.
    /// </summary>
    private float m_nCancelReturnRation;
    /// <summary>
    /// Only ids present in m_BaseDataDic are accepted by the PreSelectID setter. A cancelled
    /// upgrade resets it to 0.
    /// </summary>
    private long m_nPreSelectId;//准备选择的装备

    public static ArmamentModel Instance
    {
        get
        {
            if(m_instance == null)
            {
                m_instance = new ArmamentModel();
            }
            return m_instance;
        }
    }

    public Dictionary<long, ArmamentData> ArmamentList { get { return m_ArmamentList; } }

    public long CurUpgradeId { get { return m_nCurUpgradeId; } }

    public int UpgradeSumNeedTime { get { return m_nUpgradeNeedTime; } }

    /// <summary>
    /// The order matters: index i names attribute i in GetAttrDesc, so attack is 0 and troop bear
    /// load is 6, matching the getter order there.
    /// </summary>
    private List<string> m_strAttrName = new List<string>() { "attack", "defence", "hp", "reduceHurtPhy", "reduceHurtMag", "Armament_TroopAttack", "Armament_TroopBearLoad" };

    public MSGQueueItemData GetQueueData
    {
        get
        {
            // The first armoury entry in the message queue is treated as the current upgrade. A
            // null or empty list yields null, which IsUpgrading and HasOperateArmament read as "no
            // upgrade queued".
            List<MSGQueueItemData> temp = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Armoury);
            if (temp == null || temp.Count <= 0)
            {
                return null;
            }
            return temp[0];
        }
    }

    public Dictionary<long, ArmamentConfig> BaseDataDic { get { return m_BaseDataDic; } }

    /// <summary>
    /// Reads the queue manager, not m_nCurUpgradeId, so it reflects whatever entry MSGQuequeManager
    /// currently holds for the armoury.
    /// </summary>
    public bool IsUpgrading { get { return (GetQueueData != null); } }

    public long PreSelectID
    {
        set
        {
            // An unknown id is ignored silently and the previous selection stays.
            if(m_BaseDataDic.ContainsKey(value))
            {
                m_nPreSelectId = value;
            }

        }

        get { return m_nPreSelectId; }
    }

    public ArmamentModel()
    {
        m_ArmamentList = new Dictionary<long, ArmamentData>();
        m_BaseDataDic = new Dictionary<long, ArmamentConfig>();
        m_nCurUpgradeId = 0;
        m_nCancelReturnRation = float.Parse(GameUtils.GetGlobalDef(GlobalDef.Armament_ResetBack));

        // The config collection is copied into a list and then keyed by id; if two configs share
        // an id, the later one overwrites the earlier one.
        List<ArmamentConfig> tempList = new List<ArmamentConfig>(ConfigManager.Instance.GetConfigDic<ArmamentConfig>());
        for (int i = 0; i < tempList.Count; ++i)
        {
            m_BaseDataDic[tempList[i].id] = tempList[i];
        }

        // Paired with RemoveEvent in Dispose; without that removal, a re-created instance would
        // register a second handler.
        YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueTimerOver, OnQueueTimerOver);
    }

    void OnQueueTimerOver(params object[] args)
    {
        // args[0] must be an MSGQueueType; the cast throws otherwise. Timer ends for other queue
        // types are ignored.
        MSGQueueType queueType = (MSGQueueType)args[0];
        if (queueType == MSGQueueType.Armoury)
        {
            SendNormalUpgradeFinish();
        }
    }

    /// <summary>
    /// Copies the queued upgrade's sid and times into the model fields. It must run after Init,
    /// because Init clears m_ArmamentList and would drop the placeholder this method adds.
    /// </summary>
    public void InitQueue()
    {
        if (GetQueueData != null)
        {
            m_nCurUpgradeId = GetQueueData.SID;
            m_nUpgradeNeedTime = GetQueueData.NeedTime;
            m_nUpgradeStartTime = GetQueueData.StartTime;
        }
        // The star-0 placeholder lets GetUpgradingDatDesc find the name of an armament whose first
        // upgrade is queued. DisplayTitle is set only after the entry exists, otherwise the
        // description would be empty.
        if (GetQueueData != null && !m_ArmamentList.ContainsKey(m_nCurUpgradeId))
        {
            ArmamentData data = new ArmamentData(m_nCurUpgradeId, 0);
            m_ArmamentList[m_nCurUpgradeId] = data;
            GetQueueData.DisplayTitle = GetUpgradingDatDesc();
        }
    }
    public bool HasOperateArmament
    {
        get
        {
            // True when an upgrade is queued or any record exists, and that includes star-0
            // placeholders.
            return (GetQueueData != null || m_ArmamentList.Count > 0);
        }
    }

    /// <summary>
    /// Each element of data is an ErlArray of [sid, star]. For example, [101, 2] stores a record
    /// for sid 101 at star 2 if config has 101. Sids missing from config are skipped, and a
    /// malformed number makes Parse throw.
    /// </summary>
    public void Init(ErlArray data)
    {
        m_ArmamentList.Clear();
        ErlArray listData = null;

        //list :[1][#101,1*],[#102,2*] 星级
        for (int i = 0; i < data.Value.Length; ++i)
        {
            listData = data.Value[i] as ErlArray;
            long sid = long.Parse(listData.Value[0].getValueString());//长度数据需要用long.Parse转化
            int star = int.Parse(listData.Value[1].getValueString());
            if (m_BaseDataDic.ContainsKey(sid))
            {
                ArmamentData tempDat = new ArmamentData(sid, star);
                m_ArmamentList[sid] = tempDat;
            }
        }
    }

    /// <summary>
    /// Unregisters the timer handler and drops the singleton; the next Instance call runs the
    /// constructor again.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueTimerOver, OnQueueTimerOver);

        m_ArmamentList.Clear();
        m_instance = null;
    }

    /// <summary>
    /// 发送强化请求
    /// </summary>
    public void SendUpgrade(long sid)
    {
        // The checks run in this order: free slot, max level, armoury level, resources. Each
        // failure except resources shows a float tip and returns without sending anything. Only
        // one upgrade can be in progress.
        if (m_nCurUpgradeId != 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Armament_Tip1"), 0.5f, 0);
            return;
        }
        int lv = GetLevel(sid);
        int maxLv = GetMaxLevel(sid);
        if (lv >= maxLv)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Armament_Tip4"), 0.5f, 0);
            return;
        }
        ArmamentConfig config = GetConfig(sid);
        // The requirement to go from lv to lv+1 is lvLimit[lv]. For example, with lvLimit {1,3,5}
        // and star 1, the armoury must be at level 3.
        int needLv = GetUpgradeNeedLv(config, lv);
        int armoryLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.Armoury);
        if (armoryLv < needLv)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Armament_NeedLvTip", needLv), 0.5f, 0);
            return;
        }
        // CheckUpgradeCost shows no tip from this method, so a shortfall simply returns.
        bool enough = CheckUpgradeCost(sid, lv);
        if (!enough)
        {
            return;
        }
        // On success the server reply arrives in OnReceiveUpgrade with the start and need times.
        BuildingManager.Inst.StartDevelopment(32301L, sid, BuildingDevelopmentType.Normal, (OnReceiveUpgrade));
    }

    /// <summary>
    /// Local state changes only here, after the server accepts the request, so a rejected request
    /// leaves the model untouched.
    /// </summary>
    public void OnReceiveUpgrade(long sid, int startTime, int needTime)
    {
        ArmamentData tempDat = null;
        m_ArmamentList.TryGetValue(sid, out tempDat);
        if (tempDat == null)
        {
            tempDat = new ArmamentData(sid, 0);
            m_ArmamentList[sid] = tempDat;//开始强化时,若之前为未解锁, 则临时保存一下
        }
        int curStar = tempDat.Star;//不能写tempDat.UpLevel(),因为此时消息还未到达
        m_nCurUpgradeId = sid;
        m_nUpgradeStartTime = startTime;
        m_nUpgradeNeedTime = needTime;
        // The star has not been raised yet, so GetLevel still returns the level whose cost
        // SendUpgrade checked, and that same cost is removed from the bag.
        long[][] res = GetUpgradeCost(sid, GetLevel(sid));
        BagManager.Inst.RemoveItemDataForConfig(res, 1);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.ArmamentView_Upgrade);

        MSGQueueItemData queueData = new MSGQueueItemData();
        queueData.QueueType = MSGQueueType.Armoury;
        queueData.SID = sid;
        queueData.StartTime = startTime;
        queueData.NeedTime = needTime;
        // LeftTime starts at the full duration; GetUpgradeRemainTime later reads it from the queue
        // entry.
        queueData.LeftTime = queueData.NeedTime;
        // Called after m_nCurUpgradeId and the list entry are set, which GetUpgradingDatDesc needs
        // in order to return a name.
        queueData.DisplayTitle = GetUpgradingDatDesc();
        MSGQuequeManager.Inst.AddToMSGQueue(queueData);

        // Star 0 means this upgrade unlocks the armament, so the unlock wording is shown instead
        // of the upgrade wording.
        if (curStar == 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Armament_UpgradeStart_1"), 0.5f, 0);
        }
        else
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Armament_UpgradeStart_2"), 0.5f, 0);
        }
    }

    /// <summary>
    /// 立即完成强化的请求
    /// </summary>
    public void SendUpgradeImmediately(long sid)
    {
        // The same sid as the running upgrade is allowed through, so this path can also rush an
        // upgrade that is already in progress.
        if (m_nCurUpgradeId != 0 && m_nCurUpgradeId != sid)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Armament_Tip1"), 0.5f, 0);
            return;
        }
        int lv = GetLevel(sid);
        int maxLv = GetMaxLevel(sid);
        if (lv >= maxLv)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Armament_Tip4"), 0.5f, 0);
            return;
        }
        ArmamentConfig config = GetConfig(sid);
        int needLv = GetUpgradeNeedLv(config, lv);
        int armoryLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.Armoury);
        if (armoryLv < needLv)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Armament_NeedLvTip", needLv), 0.5f, 0);
            return;
        }
        // For the running sid the cost is based on remaining time only; for any other sid it
        // covers the full time plus resources (see GetUpgradeImmediatelyCost).
        int cost = GetUpgradeImmediatelyCost(sid, lv);
        bool enough = PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, cost, true, "");
        if (!enough)
        {
            return;
        }
        // The development request is sent only if the player confirms the dialog.
        PopViewManager.Instance.ShowConfirmView(Lang.get("Tip_CostRmbSpeedUp2", cost, Lang.get("Armament_Btn_Upgrade_2")),Lang.get("Common_Title"),"",
            (args) => {
                BuildingManager.Inst.StartDevelopment(32301L, sid, BuildingDevelopmentType.UseGold, (OnReceiveUpgradeImmediately));
            });
    }

    /// <summary>
    /// m_nCurUpgradeId is still its old value at this point, so the cost takes the same branch as
    /// in SendUpgradeImmediately. Currency is removed by item id, and then the shared finish
    /// routine runs.
    /// </summary>
    private void OnReceiveUpgradeImmediately(long sid, int startTime, int needTime)
    {
        ArmamentData tempDat = null;
        m_ArmamentList.TryGetValue(sid, out tempDat);
        if (tempDat == null)
        {
            tempDat = new ArmamentData(sid, 0);
            m_ArmamentList[sid] = tempDat;//开始强化时,若之前为未解锁, 则临时保存一下
        }
        int curStar = tempDat.Star;//不能写tempDat.UpLevel(),因为此时消息还未到达
        int cost = GetUpgradeImmediatelyCost(sid, curStar);
        BagManager.Inst.RemoveItemData(90101L, cost, true);
        if (curStar == 0)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Armament_UpgradeFinish_1"), 0.5f, 0);
        }
        else
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("Armament_UpgradeFinish_2"), 0.5f, 0);
        }
        // UpgradeFinish works on m_nCurUpgradeId, so the id must be set before the call.
        m_nCurUpgradeId = sid;
        UpgradeFinish();
    }

    /// <summary>
    /// 完成强化请求((计时结束后自动完成发送, MSGQuequeManager里面作了处理))
    /// </summary>
    public void SendNormalUpgradeFinish(CallBack _CallBack = null)
    {
        // m_nCurUpgradeId is read when the request is sent, and the completion lambda runs
        // UpgradeFinish before the optional callback. OnQueueTimerOver triggers this method with
        // no callback.
        BuildingManager.Inst.FinishDevelopment(32301L, m_nCurUpgradeId, BuildingDevelopmentType.Normal, (_ReturnBuldingSID, _SID, _CostRmb) =>
        {
            UpgradeFinish();
            if(_CallBack != null)
            {
                _CallBack();
            }
        });
    }
    /// <summary>
    /// 通过金币完成强化请求
    /// </summary>
    /// <param name="_CallBack">Callback back.</param>
    public void SendGoldUpgradeFinish(CallBack<bool> _CallBack = null)
    {
        // With no upgrade running there is nothing to finish, and the callback reports false.
        if (m_nCurUpgradeId == 0)
		{
            if(_CallBack != null)
            {
                _CallBack(false);
            }
			return;
		}
        // When the VIP free window covers the remaining time, the queue entry's NeedTime is set to
        // 0 and true is reported. No server request is sent from this method in that case.
        if (BuildingManager.Inst.IsVipCanFreeBuildingFunction (BuildingSID.Armoury) && GetUpgradeRemainTime () <= MSGQuequeManager.Inst.VipCanFreeSpeedTime) {
            GetQueueData.NeedTime = 0;
            if(_CallBack != null)
            {
                _CallBack(true);
            }
            return;
        }
        // The current star of the running upgrade. Because the sid is the current one, the cost is
        // converted from remaining time only.
        int lv = GetLevel(m_nCurUpgradeId);
        int needCost = GetUpgradeImmediatelyCost(m_nCurUpgradeId, lv);
        bool enough = PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, needCost, true, "");
        if (!enough)
        {
            if(_CallBack != null)
            {
                _CallBack(false);
            }
            return;
        }
        // Level 0 means the upgrade is an unlock, so a different confirm text is used.
        string strMsg = "QueueSpeed_FunctionRmbTip11";
        if (lv == 0) 
        {
            strMsg = "QueueSpeed_FunctionRmbTip13";
        }
        PopViewManager.Instance.ShowConfirmView(Lang.get(strMsg, needCost),"","",
            (args) => {
                BuildingManager.Inst.FinishDevelopment(32301L, m_nCurUpgradeId, BuildingDevelopmentType.UseGold, (_ReturnBuldingSID, _SID, _CostRmb) =>
                {
                    // lv was captured before the dialog, so the message reflects the level when
                    // the player confirmed.
                    if(lv == 0) 
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Armament_UpgradeFinish_1"), 0.5f, 0);
                    }
                    else
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Armament_UpgradeFinish_2"), 0.5f, 0);
                    }
                    // The amount removed is the server's _CostRmb, not the locally computed
                    // needCost.
                    BagManager.Inst.RemoveItemData(90101L, _CostRmb, true);
                    UpgradeFinish();
                    if(_CallBack != null)
                    {
                        _CallBack(true);
                    }
                });
            });
    }

    /// <summary>
    /// This is the completion path shared by the timer, gold and immediate flows. It creates a
    /// record if none exists, so UpLevel always has a target.
    /// </summary>
    private void UpgradeFinish()
    {
        ArmamentData temp = null;
        m_ArmamentList.TryGetValue(m_nCurUpgradeId, out temp);
        if (temp == null)
        {
            temp = new ArmamentData(m_nCurUpgradeId, 0);
            m_ArmamentList[m_nCurUpgradeId] = temp;
        }
        temp.UpLevel();
        // The queue entry is removed while m_nCurUpgradeId still holds the sid; the fields are
        // zeroed only afterwards.
        MSGQuequeManager.Inst.RemoveFromMSGQueue(m_nCurUpgradeId, MSGQueueType.Armoury);

        m_nUpgradeStartTime = 0;
        m_nCurUpgradeId = 0;
        m_nUpgradeNeedTime = 0;
        // Tasks are refreshed first, then the armament view redraws with the new star.
        YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.ArmamentView_Upgrade);
    }

    /// <summary>
    /// 取消升级请求
    /// </summary>
    public void SendCancelUpgrade()
    {
        // Nothing to cancel while no upgrade is running.
        if (m_nCurUpgradeId == 0)
        {
            return;
        }
        MSGQueueItemData queueData = GetQueueData;
        if (queueData != null)
        {
            // The end time (start plus need) is handed to the confirm view together with the
            // cancel handler.
            int endTime = queueData.StartTime + queueData.NeedTime;
            PopViewManager.Instance.ShowConfirmView(Lang.get("Armament_Tip3"), "","",ConfirmSendCancelUpgrade,null, endTime);
        }
    }

    private void ConfirmSendCancelUpgrade(object[] args)
    {
        // The queue manager sends the cancel and calls OnReceiveCancelUpgrade when it completes.
        MSGQuequeManager.Inst.CancleQueue(MSGQueueType.Armoury, m_nCurUpgradeId, -1, OnReceiveCancelUpgrade);
    }

    /// <summary>
    /// A star-0 placeholder is removed so the armament returns to locked. An armament with stars
    /// keeps its current star, because the star is only raised in UpgradeFinish.
    /// </summary>
    public void OnReceiveCancelUpgrade()
    {
        int lv = GetLevel(m_nCurUpgradeId);
        if (m_ArmamentList.ContainsKey(m_nCurUpgradeId))
        {
            ArmamentData temp = m_ArmamentList[m_nCurUpgradeId];
            if (temp.Star == 0)
            {
                m_ArmamentList.Remove(m_nCurUpgradeId);
            }
        }
        MSGQuequeManager.Inst.RemoveFromMSGQueue(m_nCurUpgradeId, MSGQueueType.Armoury);
        m_nCurUpgradeId = 0;
        m_nUpgradeStartTime = 0;
        m_nUpgradeNeedTime = 0;
        // The pre-selection is cleared as well, unlike in UpgradeFinish.
        m_nPreSelectId = 0;
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.ArmamentView_Upgrade);
    }

    /// <summary>
    /// 判断是否有未穿戴装备
    /// </summary>
    public bool CheckHasEmptyArmament()
    {
        // True if any unlocked record (star above 0) has FormationID -1. Placeholders never count.
        List<ArmamentData> list = new List<ArmamentData>(m_ArmamentList.Values);
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i].Star > 0 && list[i].FormationID == -1)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 获取指定ID装备的基础配置
    /// </summary>
    public ArmamentConfig GetConfig (long sid)
    {
        // Returns null for an unknown sid. SendUpgrade passes that null on to GetUpgradeNeedLv.
        if(!m_BaseDataDic.ContainsKey(sid))
        {
            return null;
        }
        return m_BaseDataDic[sid];
    }

    /// <summary>
    /// 获取指定ID装备的数据
    /// </summary>
    public ArmamentData GetData (long sid)
    {
        // Star-0 placeholders are reported as null, the same as an armament that is not owned.
        if(m_ArmamentList.ContainsKey(sid) && m_ArmamentList[sid].Star > 0)
        {
            return m_ArmamentList[sid];
        }
        return null;
    }

    /// <summary>
    /// 获取指定ID装备当前强化等级
    /// </summary>
    public int GetLevel(long sid)
    {
        ArmamentData temp = null;
        m_ArmamentList.TryGetValue(sid, out temp);
        // A missing record reads as level 0, the same as a placeholder.
        if(temp == null)
        {
            return 0;
        }
        return temp.Star;
    }

    /// <summary>
    /// 获取指定ID装备的最大等级
    /// </summary>
    public int GetMaxLevel(long sid)
    {
        ArmamentConfig cfg = null;

        cfg = GetConfig(sid);
        if (cfg == null)
        {
            return 0;
        }
        // The max level equals the number of lvLimit entries; for example, lvLimit {1,3,5} gives a
        // max of 3.
        return cfg.lvLimit.Length;
    }
    /// <summary>
    /// 是否已经达到最大强化等级
    /// </summary>
    public bool IsReachMaxLevel(long sid)
    {
        int lv = GetLevel(sid);
        int maxLv = GetMaxLevel(sid);
        return lv >= maxLv;
    }

    /// <summary>
    /// 获取指定ID装备升到lv(指lv级)需要时间
    /// </summary>
    public int GetUpgradeNeedTime(long sid, int lv)
    {
        // time[lv] is the duration for the step from lv to lv+1, adjusted by AddAttrModel's speed
        // bonus. An index out of range returns 0.
        ArmamentConfig config = GetConfig(sid);
        int time = 0;
        if (config == null)
        {
            return 0;
        }
        if (config.time.Length > lv)
        {
            time = AddAttrModel.Instance.GetTimeAfterSpeed(MSGQueueType.Armoury, config.time[lv]);//加速后的时间
        }
        return time;
    }

    /// <summary>
    /// 获取指定ID装备升到lv(指lv级)配置的需要时间
    /// </summary>
    public int GetUpgradeConfigNeedTimeConfig(long sid, int lv)
    {
        // Same lookup as GetUpgradeNeedTime but without the speed adjustment, so it gives the
        // configured value.
        ArmamentConfig config = GetConfig(sid);
        int time = 0;
        if (config == null)
        {
            return 0;
        }
        if (config.time.Length > lv)
        {
            time = config.time[lv];
        }
        return time;
    }

    /// <summary>
    /// 获取指定ID装备lv级下的模型
    /// </summary>
    public string GetModel(long sid, int lv)
    {
        ArmamentConfig config = GetConfig(sid);
        string model = "";
        if (config == null)
        {
            return model;
        }
        // Levels 0 and 1 both use model[0]; level n uses model[n-1]. Levels past the array use the
        // last entry, so with three models level 5 shows model[2].
        if (lv <= 0)//0级状态只有一个未解锁图标,取第一个
        {
            return config.model[0];
        }
        else if (config.model.Length <= lv)
        {
            model = config.model[config.model.Length - 1];//如果等级大于了配置的等级限制, 则取最后一级的图标
        }
        else
        {
            model = config.model[lv - 1];
        }
        return model;
    }

    /// <summary>
    /// 检查当前总兵是否满足指定ID装备强化到lv(lv级)所需资源
    /// </summary>
    public bool CheckUpgradeCost(long sid, int lv)
    {
        ArmamentConfig config = GetConfig(sid);
        if (config == null)
        {
            return false;
        }
        // Both time and lvLimit must have an entry at lv, which means lv is below the max.
        // Otherwise false. The cost id and lv are then checked by ResourceCostModel.
        if (config.time.Length > lv && config.lvLimit.Length > lv)
        {
            long res = config.cost;
            return ResourceCostModel.Instance.CheckResouceIsEnough(res, lv);
        }
        return false;
    }

    /// <summary>
    /// 获取指定ID装备强化到lv(lv级)所需资源
    /// </summary>
    public long[][] GetUpgradeCost(long sid, int lv)
    {
        ArmamentConfig config = GetConfig(sid);
        if (config == null)
        {
            return null;
        }
        if (config.time.Length > lv && config.lvLimit.Length > lv)
        {
            long res = config.cost;
            // A null table from ResourceCostModel is passed through as null, just as for a missing
            // config or an out-of-range lv.
            long[][] cost = ResourceCostModel.Instance.GetResourceCost(res, lv);
            if (cost == null)
            {
                return null;
            }
            return cost;
        }
        return null;
    }

    /// <summary>
    /// 获取指定ID装备强化到lv(lv级)需要的基地等级
    /// </summary>
    public int GetUpgradeNeedLv(ArmamentConfig config, int lv)
    {
        // config must be non-null. An lv past the array is clamped to the last entry: with lvLimit
        // {1,3,5}, lv 4 gives 5.
        int needLv = 0;
        if (config.lvLimit.Length > lv)
        {
            needLv = config.lvLimit[lv];
        }
        else
        {
            needLv = config.lvLimit[config.lvLimit.Length - 1];//如果等级大于了配置的等级限制, 则取最后一级的等级限制
        }
        return needLv;
    }

    /// <summary>
    /// 获取指定ID装备强化到lv(lv级)立即完成所需元宝
    /// </summary>
    public int GetUpgradeImmediatelyCost(long sid, int lv)
    {
        // For another sid, both the resources and the full time for lv are priced. For the running
        // sid, res stays null and only the remaining time is converted. The VIP free window is
        // subtracted first, with no lower bound applied here.
        int needCost = 0;
        int time = 0;
        long[][] res = null;
        if (m_nCurUpgradeId != sid)
        {
            res = GetUpgradeCost(sid, lv);
            time = GetUpgradeNeedTime(sid, lv);
        }
        else
        {
            time = (int)GetUpgradeRemainTime();
        }
        if (BuildingManager.Inst.IsVipCanFreeBuildingFunction (BuildingSID.Armoury)) {
            time -= MSGQuequeManager.Inst.VipCanFreeSpeedTime;
        }
        needCost = GameUtils.GetTimeAndResChangeRmb(time, res);//强化时间转为元宝+所需资源转元宝
        return needCost;
    }

    /// <summary>
    /// 获取升级剩余时间
    /// </summary>
    /// <returns></returns>
    public long GetUpgradeRemainTime()
    {
        // The queue entry's LeftTime is preferred. Without an entry it falls back to
        // m_nUpgradeNeedTime, which is 0 after a finish or cancel.
        if (GetQueueData != null)
        {
            return GetQueueData.LeftTime;
        }
        return m_nUpgradeNeedTime;
    }

    /// <summary>
    /// 获取指定ID装备展示的攻击加成
    /// </summary>
    public string GetAttack(ArmamentConfig config, int lv)
    {
        // Level n reads index n-1 and clamps to the last entry. With attack {10,20}, lv 3 gives
        // "20". Level 0, an empty array or a value of 0 gives "", and GetAttrDesc treats "" as
        // "attribute absent".
        int ret = 0;
        if (lv <= 0 || config.attack.Length == 0)
        {
            return "";
        }
        if (config.attack.Length >= lv)
            ret = config.attack[lv - 1];
        else
            ret = config.attack[config.attack.Length - 1];

        if (ret == 0) return "";
        return ret.ToString();
    }

    /// <summary>
    /// 获取指定ID装备展示的防御加成
    /// </summary>
    public string GetDefence(ArmamentConfig config, int lv)
    {
        // Same index, clamp and empty-string rules as GetAttack, applied to the defence array.
        int ret = 0;
        if (lv <= 0 || config.defence.Length == 0)
        {
            return "";
        }
        if (config.defence.Length >= lv)
            ret = config.defence[lv - 1];
        else
            ret = config.defence[config.defence.Length - 1];

        if (ret == 0) return "";
        return ret.ToString();
    }

    /// <summary>
    /// 获取指定ID装备展示的生命加成
    /// </summary>
    public string GetHp(ArmamentConfig config, int lv)
    {
        // Same rules as GetAttack, applied to the hp array.
        int ret = 0;
        if (lv <= 0 || config.hp.Length == 0)
        {
            return "";
        }
        if (config.hp.Length >= lv)
            ret = config.hp[lv - 1];
        else
            ret = config.hp[config.hp.Length - 1];

        if (ret == 0) return "";
        return ret.ToString();
    }

    /// <summary>
    /// 获取指定ID装备展示的减兵刃伤害加成
    /// </summary>
    public string GetReduceHurtPhy(ArmamentConfig config, int lv)
    {
        // Same rules as GetAttack, applied to the reduceHurtPhy array.
        int ret = 0;
        if (lv <= 0 || config.reduceHurtPhy.Length == 0)
        {
            return "";
        }
        if (config.reduceHurtPhy.Length >= lv)
            ret = config.reduceHurtPhy[lv - 1];
        else
            ret = config.reduceHurtPhy[config.reduceHurtPhy.Length - 1];

        if (ret == 0) return "";
        return ret.ToString();
    }

    /// <summary>
    /// 获取指定ID装备展示的减谋略伤害加成
    /// </summary>
    public string GetReduceHurtMag(ArmamentConfig config, int lv)
    {
        // Same rules as GetAttack, applied to the reduceHurtMag array.
        int ret = 0;
        if (lv <= 0 || config.reduceHurtMag.Length == 0)
        {
            return "";
        }
        if (config.reduceHurtMag.Length >= lv)
            ret = config.reduceHurtMag[lv - 1];
        else
            ret = config.reduceHurtMag[config.reduceHurtMag.Length - 1];

        if (ret == 0)
        {
            return "";
        }
        return ret.ToString();
    }

    /// <summary>
    /// 获取指定ID装备对应兵种的加成数值
    /// </summary>
    public string GetAddTroopAttack(ArmamentConfig config, int lv)
    {
        // The entries are already strings, so there is no zero check here; any non-empty
        // configured text counts as present in GetAttrDesc.
        string ret = "";
        if(lv <= 0 || config.addTroopAttack.Length == 0)
        {
            return ret;
        }       
        if (config.addTroopAttack.Length >= lv)
            ret = config.addTroopAttack[lv - 1];
        else
            ret = config.addTroopAttack[config.addTroopAttack.Length - 1];

        return ret;
    }

    /// <summary>
    /// 获取指定ID装备对应兵种理论上的负载加成数值
    /// </summary>
    public string GetAddTroopBearLoad(ArmamentConfig config, int lv)
    {
        // Same rules as GetAttack, applied to the addTroopBearLoad array.
        int ret = 0;
        if (lv <= 0 || config.addTroopBearLoad.Length == 0)
        {
            return "";
        }
        if (config.addTroopBearLoad.Length >= lv)
            ret = config.addTroopBearLoad[lv - 1];
        else
            ret = config.addTroopBearLoad[config.addTroopBearLoad.Length - 1];

        if (ret == 0)
        {
            return "";
        }
        return  ret.ToString();
    }

    public float GetAttackInternal(ArmamentConfig config)
    {
        // Scales the configured integer by 1/10000; for example, 15000 becomes 1.5.
        return config.attackInternal * 0.0001f;
    }

    /// <summary>
    /// Builds (label with current value, next value) pairs in m_strAttrName order. nameList holds
    /// the values at curStar and vList those at curStar+1. Only attributes with a non-empty value
    /// for the relevant level are listed.
    /// </summary>
    public List<KeyValuePair<string,string>> GetAttrDesc(ArmamentConfig config, int curStar)
    {
        List<KeyValuePair<string, string>> retList = new List<KeyValuePair<string, string>>();
        string[] nameList = new string[]{"","","","","","",""};
        string[] vList = new string[] { "", "", "", "", "", "", "" };
        nameList[0] = GetAttack(config, curStar);
        nameList[1] = GetDefence(config, curStar);
        nameList[2] = GetHp(config, curStar);
        nameList[3] = GetReduceHurtPhy(config, curStar);
        nameList[4] = GetReduceHurtMag(config, curStar);
        nameList[5] = GetAddTroopAttack(config, curStar);
        nameList[6] = GetAddTroopBearLoad(config, curStar);
       
        vList[0] = GetAttack(config, curStar + 1);
        vList[1] = GetDefence(config, curStar + 1);
        vList[2] = GetHp(config, curStar + 1);
        vList[3] = GetReduceHurtPhy(config, curStar + 1);
        vList[4] = GetReduceHurtMag(config, curStar + 1);
        vList[5] = GetAddTroopAttack(config, curStar + 1);
        vList[6] = GetAddTroopBearLoad(config, curStar+1);

        string content = "";
        string value = "";
        if (curStar == 0)
        {
            // At star 0 every current value would be "", so a literal 0 is shown as the current
            // value and the next value comes from level 1.
            for (int i = 0; i < nameList.Length; i++)
            {
                if (!string.IsNullOrEmpty(vList[i]))
                {
                    content = string.Format("{0}：<color=#E1D5C0>{1}</color>", Lang.get(m_strAttrName[i]), 0);
                    value = vList[i].ToString();
                    retList.Add(new KeyValuePair<string, string>(content, value));
                }
            }
        }
        else if (curStar == config.lvLimit.Length)
        {
            // At the max star, the next level would clamp to the same config entry, so the current
            // value is paired with the max-level label instead.
            for (int i = 0; i < nameList.Length; i++)
            {
                if (!string.IsNullOrEmpty(nameList[i]))
                {
                    content = string.Format("{0}：<color=#E1D5C0>{1}</color>", Lang.get(m_strAttrName[i]), nameList[i]);
                    value = string.Format("({0})", Lang.get("Common_ReachMaxLv"));
                    retList.Add(new KeyValuePair<string, string>(content, value));
                }
            }
        }
        else
        {
            // For a middle star, an attribute is listed only when it has a next-level value; its
            // current value may still be "" if it first appears at the next level.
            for (int i = 0; i < nameList.Length; i++)
            {
                if (!string.IsNullOrEmpty(vList[i]))
                {
                    content = string.Format("{0}：<color=#E1D5C0>{1}</color>", Lang.get(m_strAttrName[i]), nameList[i]);
                    value = vList[i].ToString();
                    retList.Add(new KeyValuePair<string, string>(content, value));
                }
            }
        }
        return retList;
    }

    /// <summary>
    /// 获取当前基地下一级解锁的装备数据
    /// </summary>
    public List<ArmamentConfig> GetUnlockDatByNextBuildingLv()
    {
        // Lists configs whose first upgrade needs exactly the next armoury level and that have no
        // record yet; queued placeholders are excluded as well. For example, at armoury 4 it finds
        // configs with lvLimit[0] == 5.
        int armoryLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.Armoury);
        armoryLv = armoryLv + 1;//下一级
        List<ArmamentConfig> ret = new List<ArmamentConfig>();
        List<ArmamentConfig> list = new List<ArmamentConfig>(m_BaseDataDic.Values);
        for(int i=0;i<list.Count;i++)
            if (GetUpgradeNeedLv(list[i], 0) == armoryLv && !m_ArmamentList.ContainsKey(list[i].id))
            {
                ret.Add(list[i]);
            }
        return ret;
    }

    /// <summary>
    /// 获取当前强化的名称
    /// </summary>
    public string GetUpgradingDatDesc()
    {
        // Empty when idle or when the running sid has no record. Otherwise it is the record's
        // config name followed by the upgrade word.
        string ret = "";
        if (m_nCurUpgradeId != 0 && m_ArmamentList.ContainsKey(m_nCurUpgradeId))
        {
            ArmamentData dat = m_ArmamentList[m_nCurUpgradeId];
            ret = string.Format("{0} {1}", dat.BaseData.name, Lang.get("Common_Upgrade"));
        }
        return ret;
    }

    /// <summary>
    /// 获取百分比加成
    /// </summary>
    public List<KeyValuePair<string, string>> GetPromotion(int curLv)
    {
        // Returns an empty list once the armoury is at max level. Otherwise the speeds at the
        // current and next levels are shown as percentages of the level-0 speed, truncated. With
        // speeds 100, 120 and 150 the value reads "120%+30%"; equal ratios show only "120%".
        List<KeyValuePair<string, string>> contentList = new List<KeyValuePair<string, string>>();
        int buildLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.Armoury);
        int buildLvMax = BuildingManager.Inst.GetBuildingMaxLevel(BuildingSID.Armoury);
        if (buildLv < buildLvMax)//装备打造
        {
            int startLvSpped = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.Armoury, 0);
            int curLvSpeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.Armoury, buildLv);
            int nextLvSpeed = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.Armoury, buildLv + 1);
            int minCurRat = (int)(((float)curLvSpeed / (float)startLvSpped) * 100);
            int minNextRat = (int)(((float)nextLvSpeed / (float)startLvSpped) * 100);

            if (minCurRat != minNextRat)
            {
                string nameTitle = Lang.get("Common_ArmamentUpgradeSpeed");
                string valueTitle = string.Format("{0}%+<color=#7fb05e>{1}%</color>", minCurRat, minNextRat - minCurRat);
                contentList.Add(new KeyValuePair<string, string>(nameTitle, valueTitle));
            }
            else
            {
                string nameTitle = Lang.get("Common_ArmamentUpgradeSpeed");
                string valueTitle = string.Format("{0}%", minCurRat);
                contentList.Add(new KeyValuePair<string, string>(nameTitle, valueTitle));
            }
        }
        return contentList;
    }

    /// <summary>
    /// Counts records with star at or above the argument; star-0 placeholders count only when the
    /// argument is 0 or below.
    /// </summary>
    public int GetReachLVArmamentCount(int _NeedReachStar)
    {
        int count = 0;
        List<ArmamentData> tempList = new List<ArmamentData>(m_ArmamentList.Values);
        for (int i = 0;i < tempList.Count;++i)
        {
            if(tempList[i].Star >= _NeedReachStar)
                count ++;

        }
        return count;
    }

}
