/*
 * Client-side model for defensive walls. It holds each owned wall's star level, the static wall
 * configs keyed by id, and a single wall upgrade in progress. Server state comes in through Init
 * and InitQueue. Player actions go through SendUpgrade, SendUpgradeImmediately, the two finish
 * calls and SendCancelUpgrade: these check star, building-level and resource rules locally, ask
 * BuildingManager or MSGQuequeManager to contact the server, and update the wall list in their
 * callbacks. The upgrading wall is tracked twice, in m_nCurUpgradeId plus the timing fields and as
 * a DefensiveWall entry in MSGQuequeManager's queue, and UpgradeFinish and OnReceiveCancelUpgrade
 * clear both. The rest reads config arrays to produce stats, costs, times, models and text rows
 * for the view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;
using YoukiaUnity.App;
/// <summary>
/// Lazily created singleton model; the constructor loads configs and subscribes to the queue timer
/// event, and Dispose undoes both.
/// </summary>
public class CityDefenceModel: ModelBase
{
    /// <summary>
    /// Built on first access; after Dispose sets m_instance to null, the next access builds a new
    /// model that rereads the config and global ratio.
    /// </summary>
    public static CityDefenceModel Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new CityDefenceModel();
            }
            return m_instance;
        }
    }
    private static CityDefenceModel m_instance;

    /// <summary>
    /// 城墙数据
    /// key 城墙sid
    /// </summary>
    private Dictionary<long, CityDefenceData> m_CityDefenceList;
    public Dictionary<long, CityDefenceData> CityDefenceList
    {
        get { return m_CityDefenceList; }
    }
    private long m_nCurUpgradeId;                               // 当前升级的ID
    private long m_nUpgradeStartTime;                             // 开始升级的时间戳
    private int m_nUpgradeNeedTime;                               // 需要升级的时间

    public long CurUpgradeId
    {
        get { return m_nCurUpgradeId; }
    }

    public int UpgradeSumNeedTime
    {
        get { return m_nUpgradeNeedTime; }
    }
    /// <summary>
    /// Asks MSGQuequeManager on every read and returns the first DefensiveWall entry, or null when
    /// the list is null or empty, so repeated reads in one method query the manager repeatedly.
    /// </summary>
    public MSGQueueItemData GetQueueData
    {
        get
        {
            List<MSGQueueItemData> mQueue = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.DefensiveWall);
            return (mQueue == null || mQueue.Count <= 0) ? null : mQueue[0];
        }
    }
    /// <summary>
    /// Based on the queue rather than m_nCurUpgradeId, so it can be true right after construction
    /// while m_nCurUpgradeId is still 0 and InitQueue has not yet copied the queue entry.
    /// </summary>
    public bool IsInUpgrade
    {
        get
        {
            return GetQueueData != null;
        }
    }
    private Dictionary<long, CityDefenceConfig> m_BaseDataDic;
    public Dictionary<long, CityDefenceConfig> BaseDataDic
    {
        get { return m_BaseDataDic; }
    }

    /// <summary>
    /// Read once in the constructor from the global definition table with float.Parse.
    /// </summary>
    private float m_nCancelReturnRation;            // 取消升级返还比例
    private long m_nPreSelectId;               // 预选城墙Id
    /// <summary>
    /// The setter silently ignores ids that have no config, leaving the previous selection;
    /// OnReceiveCancelUpgrade resets it to 0 directly through the field.
    /// </summary>
    public long PreSelectID
    {
        get { return m_nPreSelectId; }
        set
        {
            if (!m_BaseDataDic.ContainsKey(value))
            {
                return;
            }
            m_nPreSelectId = value;
        }
    }
    private CityDefenceTag m_nCurShowTab;
    public CityDefenceTag CurShowTab
    {
        set
        {
            m_nCurShowTab = value;
        }
        get
        {
            return m_nCurShowTab;
        }
    }

    /// <summary>
    /// Order matches indices 0 to 4 of the value arrays in GetAttrDesc (attack, defence, hp,
    /// physical and magic reduction); each name is used as a Lang key.
    /// </summary>
    private List<string> m_strAttrName = new List<string>()
    {
        "attack", "defence", "hp", "reduceHurtPhy", "reduceHurtMag"
    };

    /// <summary>
    /// Starts on the upgrade tab with no upgrade tracked; the timing fields are only filled later
    /// by InitQueue or OnReceiveUpgrade.
    /// </summary>
    public CityDefenceModel()
    {
        m_nCurShowTab = CityDefenceTag.CityDefenceUpgrade;
        m_CityDefenceList = new Dictionary<long, CityDefenceData>();
        m_BaseDataDic = new Dictionary<long, CityDefenceConfig>();
        m_nCurUpgradeId = 0;
        // 配置数据读取
        m_nCancelReturnRation = float.Parse(GameUtils.GetGlobalDef(GlobalDef.CityDefence_ResetBack));
        // Configs are copied into a dictionary keyed by id; if two configs share an id, the later
        // one in the enumeration wins.
        List<CityDefenceConfig> mConfigs = new List<CityDefenceConfig>(ConfigManager.Instance.GetConfigDic<CityDefenceConfig>());
        for (int i = 0; i < mConfigs.Count; i++)
        {
            m_BaseDataDic[mConfigs[i].id] = mConfigs[i];
        }

        // Queue timer completion reaches OnQueueTimerOver through this global event; Dispose
        // removes the same handler.
        YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueTimerOver, OnQueueTimerOver);
    }

    /// <summary>
    /// 打开界面
    /// </summary>
    public void OpenPanel(CityDefenceTag showTag = CityDefenceTag.CityDefenceUpgrade)
    {
        // The requested tab is stored first, but inside a cross-server battle it is overridden to
        // Garrison whatever was passed.
        m_nCurShowTab = showTag;
        if (CrossBattleModel.Inst.IsInServer)
        {
            m_nCurShowTab = CityDefenceTag.Garrison;
        }
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.CityDefenceView);
    }

    /// <summary>
    /// 初始化队列（需要三方面） 
    /// 1.进度条购买加速的tip，从队列数据计算队列剩余时间（改变队列剩余时间的提示内容）
    /// 2.队列数据，补全如果没有对应初始的0级莫个城墙数据
    /// 3.真实数据的初始化（需要判断队列是否正确）
    /// 顺序不能改变
    /// </summary>
    public void InitQueue()
    {
        // Copies id, total time and start time from the live queue entry so the local fields match
        // the server's running upgrade.
        if (GetQueueData != null)
        {
            m_nCurUpgradeId = GetQueueData.SID;
            m_nUpgradeNeedTime = GetQueueData.NeedTime;
            m_nUpgradeStartTime = GetQueueData.StartTime;
        }
        // A wall still under its first build has no owned entry, so a star-0 placeholder is added;
        // the title is set after that because GetUpgradingDatDesc only returns text when the id is
        // in the list. Init clears the list, so calling Init after this would drop the
        // placeholder.
        if (GetQueueData != null && !m_CityDefenceList.ContainsKey(m_nCurUpgradeId))
        {
            CityDefenceData mData = new CityDefenceData(m_nCurUpgradeId, 0);
            m_CityDefenceList[m_nCurUpgradeId] = mData;
            GetQueueData.DisplayTitle = GetUpgradingDatDesc();
        }
    }

    /// <summary>
    /// 初始化数据
    /// </summary>
    /// <param name="data"></param>
    public void Init(ErlArray data)
    {
        // Replaces all wall data, so walls missing from the new array are gone afterwards.
        m_CityDefenceList.Clear();
        ErlArray mTempData = null;
        for (int i = 0; i < data.Value.Length; i++)
        {
            mTempData = data.Value[i] as ErlArray;
            // Each element is an array of at least [sid, star] whose values are parsed from their
            // string forms; entries whose sid has no config are skipped, and a repeated sid
            // overwrites the earlier one.
            long mSID = long.Parse(mTempData.Value[0].getValueString());     // 城墙类型SID
            int mStar = int.Parse(mTempData.Value[1].getValueString());      // 城墙星级
            if (m_BaseDataDic.ContainsKey(mSID))
            {
                CityDefenceData mData = new CityDefenceData(mSID, mStar);
                m_CityDefenceList[mSID] = mData;
            }
        }
    }

    /// <summary>
    /// Unsubscribes from the timer event and drops the singleton, so a later Instance access builds
    /// a new model with an empty list.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueTimerOver, OnQueueTimerOver);
        m_CityDefenceList.Clear();
        m_instance = null;
    }

    #region 升级相关

    /// <summary>
    /// 发送升级
    /// </summary>
    /// <param name="sid"></param>
    public void SendUpgrade(long sid)
    {
        // Checks run in this order and stop at the first failure, each with its own float tip:
        // another upgrade running, wall at max star, wall building level too low, resources short.
        if (m_nCurUpgradeId != 0)
        {
            // 正在升级中
            PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_Tip1"), 0.5f);
            return;
        }
        // A wall not yet owned has level 0, so this path also covers first construction.
        int mCurStar = GetLevel(sid);
        int mMaxLv = GetMaxLevel(sid);
        if (mCurStar >= mMaxLv)
        {
            // 已达最大星级
            PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_Tip4"), 0.5f);
            return;
        }
        CityDefenceConfig mData = GetConfig(sid);
        // The requirement is looked up by the current star, so star 0 reads lvLimit[0], the
        // building level needed to build the wall.
        int mNeedLv = GetUpgradeNeedLv(mData, mCurStar);
        int mLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.DefensiveWall);
        if (mLv < mNeedLv)
        {
            //未达到开启等级
            PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_NeedLvTip", mNeedLv), 0.5f);
            return;
        }
        // 检测升级所需道具
        if (!CheckUpgradeCost(sid, mCurStar))
        {
            return;
        }

        // On server acceptance, OnReceiveUpgrade is called with the sid and the server's start and
        // duration.
        BuildingManager.Inst.StartDevelopment(33001, sid, BuildingDevelopmentType.Normal, OnReceiveUpgrade);
    }

    /// <summary>
    /// 开始建造或者升级
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="startTime"></param>
    /// <param name="needTime"></param>
    public void OnReceiveUpgrade(long sid, int startTime, int needTime)
    {
        // Creates a star-0 entry for a wall being built so that later level lookups and the queue
        // title can find it.
        CityDefenceData mData = null;
        m_CityDefenceList.TryGetValue(sid, out mData);
        if (mData == null)
        {
            mData = new CityDefenceData(sid, 0);
            m_CityDefenceList[sid] = mData;
        }
        int mStar = mData.Star;
        // The current id must be set before GetUpgradingDatDesc below, which reads it to build the
        // title.
        m_nCurUpgradeId = sid;
        m_nUpgradeStartTime = startTime;
        m_nUpgradeNeedTime = needTime;
        // 扣除资源
        long[][] mCoinDatList = GetUpgradeCost(sid, GetLevel(sid));
        BagManager.Inst.RemoveItemDataForConfig(mCoinDatList, 1);
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.CityDefenceView_Upgrade);
        // 添加到队列里
        MSGQueueItemData queueItemData = new MSGQueueItemData();
        queueItemData.QueueType = MSGQueueType.DefensiveWall;
        queueItemData.SID = sid;
        queueItemData.StartTime = startTime;
        queueItemData.NeedTime = m_nUpgradeNeedTime;
        // The queue entry starts with its full duration remaining; GetUpgradeRemainTime reads
        // LeftTime from this entry afterwards.
        queueItemData.LeftTime = queueItemData.NeedTime;
        queueItemData.DisplayTitle = GetUpgradingDatDesc();
        MSGQuequeManager.Inst.AddToMSGQueue(queueItemData);
        // Star 0 here means the wall is being built for the first time, so the "build started"
        // text is shown instead of "upgrade started".
        if (mStar == 0)
        {
            // 提示建造开始
            PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_UpgradeStart_1"), 0.5f);
        }
        else
        {
            // 提示升级开始
            PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_UpgradeStart_2"), 0.5f);
        }
    }

    /// <summary>
    /// 发送立即升级
    /// </summary>
    /// <param name="sid"></param>
    public void SendUpgradeImmediately(long sid)
    {
        // Unlike SendUpgrade, this lets the wall that is already upgrading be finished instantly;
        // only a different wall is blocked.
        if (m_nCurUpgradeId != 0 && m_nCurUpgradeId != sid)
        {
            // 正在升级中
            PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_Tip1"), 0.5f);
            return;
        }
        int mCurStar = GetLevel(sid);
        int mMaxLv = GetMaxLevel(sid);
        if (mCurStar >= mMaxLv)
        {
            // 已达最大星级
            PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_Tip4"), 0.5f);
            return;
        }
        CityDefenceConfig mData = GetConfig(sid);
        int mNeedLv = GetUpgradeNeedLv(mData, mCurStar);
        int mLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.DefensiveWall);
        if (mLv < mNeedLv)
        {
            //未达到开启等级
            PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_NeedLvTip", mNeedLv), 0.5f);
            return;
        }

        // When sid is the wall already upgrading, the cost is based on the time left; otherwise it
        // covers the full resource cost and duration of the next star.
        int mRmb = GetUpgradeImmediatelyCost(sid, mCurStar);
        // 检查元宝是否足够
        if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, mRmb))
        {
            return;
        }

        // Nothing is sent until the player confirms; the confirm callback starts a gold-type
        // development that reports back to OnReceiveUpgradeImmediately.
        PopViewManager.Instance.ShowConfirmView(Lang.get("Tip_CostRmbSpeedUp2", mRmb, Lang.get("Armament_Btn_Upgrade_2")), Lang.get("Common_Title"), "", (args) =>
        {
            BuildingManager.Inst.StartDevelopment(33001, sid, BuildingDevelopmentType.UseGold, OnReceiveUpgradeImmediately);
        });
    }

    /// <summary>
    /// 消费元宝完成建造或者升级
    /// </summary>
    /// <param name="sid"></param>
    private void OnReceiveUpgradeImmediately(long sid, int startTime, int needTime)
    {
        // Creates the star-0 entry for a first build so UpgradeFinish has data to raise.
        CityDefenceData mData = null;
        m_CityDefenceList.TryGetValue(sid, out mData);
        if (mData == null)
        {
            mData = new CityDefenceData(sid, 0);
            m_CityDefenceList[sid] = mData;
        }
        int mStar = mData.Star;
        // The cost is recomputed here before m_nCurUpgradeId is set below, so it follows the same
        // current-or-other branch of GetUpgradeImmediatelyCost as the request did, and that amount
        // of item 90101 is removed from the bag.
        int mRmb = GetUpgradeImmediatelyCost(sid, mStar);
        // 扣除资源
        BagManager.Inst.RemoveItemData(90101, mRmb, true);
        if (mStar == 0)
        {
            //提示建造完成
            PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_UpgradeFinish_1"), 0.5f);
        }
        else
        {
            //提示升级完成
            PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_UpgradeFinish_2"), 0.5f);
        }
        // UpgradeFinish works on m_nCurUpgradeId, so it is pointed at this wall first;
        // UpgradeFinish then raises the star and resets the id to 0.
        m_nCurUpgradeId = sid;
        UpgradeFinish();
    }

    /// <summary>
    /// 发送普通加速结束
    /// </summary>
    public void SendNormalUpgradeFinish(CallBack _CallBack = null)
    {
        // Asks the server to complete the current upgrade at no gold cost; the local star only
        // rises once the response runs UpgradeFinish. OnQueueTimerOver calls this when the
        // countdown ends.
        BuildingManager.Inst.FinishDevelopment(33001, m_nCurUpgradeId, BuildingDevelopmentType.Normal, (_ReturnBuldingSID, _SID, _CostRmb) =>
        {
            UpgradeFinish();
            if (_CallBack != null)
            {
                _CallBack();
            }
        });
    }

    /// <summary>
    /// 发送元宝完成结束
    /// </summary>
    /// <param name="_CallBack"></param>
    public void SendGoldUpgradeFinish(CallBack<bool> _CallBack = null)
    {
        // With no upgrade running, the callback gets false and nothing is sent.
        if (m_nCurUpgradeId == 0)
        {
            if (_CallBack != null)
            {
                _CallBack(false);
            }
            return;
        }

        // vip免费倒计时大于时间，完成升级
        if (BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.DefensiveWall) && GetUpgradeRemainTime() <= MSGQuequeManager.Inst.VipCanFreeSpeedTime)
        {
            GetQueueData.NeedTime = 0;
            if (_CallBack != null)
            {
                _CallBack(true);
            }
            return;
        }

        // The star is captured before the confirm dialog so the tip and the finish text both
        // choose between build and upgrade wording.
        int mRealLv = GetLevel(m_nCurUpgradeId);
        int mRmb = GetUpgradeImmediatelyCost(m_nCurUpgradeId, mRealLv);         // 计算剩余需要的元宝

        // 检查元宝是否足够
        if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, mRmb))
        {
            if (_CallBack != null)
            {
                _CallBack(false);
            }
            return;
        }

        string mTip = "QueueSpeed_FunctionRmbTip11";
        if (mRealLv == 0)
        {
            mTip = "QueueSpeed_FunctionRmbTip13";
        }
        PopViewManager.Instance.ShowConfirmView(Lang.get(mTip, mRmb), "", "", (_Args) =>
        {
            BuildingManager.Inst.FinishDevelopment(33001, m_nCurUpgradeId, BuildingDevelopmentType.UseGold, (_ReturnBuldingSID, _SID, _CostRmb) =>
            {
                if (mRealLv == 0)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_UpgradeFinish_1"), 0.5f);
                }
                else
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("CityDefence_UpgradeFinish_2"), 0.5f);
                }
                // The gold removed is the amount the server returned in _CostRmb, not the locally
                // computed mRmb shown in the tip.
                BagManager.Inst.RemoveItemData(90101, _CostRmb, true);
                UpgradeFinish();
                if (_CallBack != null)
                {
                    _CallBack(true);
                }
            });
        });
    }

    /// <summary>
    /// 升级完成后刷新
    /// </summary>
    private void UpgradeFinish()
    {
        // Creates the entry if it is missing so a first build still ends at star 1 after UpLevel.
        CityDefenceData mData = null;
        m_CityDefenceList.TryGetValue(m_nCurUpgradeId, out mData);
        if (mData == null)
        {
            mData = new CityDefenceData(m_nCurUpgradeId, 0);
            m_CityDefenceList[m_nCurUpgradeId] = mData;
        }
        mData.UpLevel();
        // The queue entry is removed and all three tracking fields are reset, which makes
        // SendUpgrade accept a new request and GetUpgradeRemainTime return 0.
        MSGQuequeManager.Inst.RemoveFromMSGQueue(m_nCurUpgradeId, MSGQueueType.DefensiveWall);
        m_nUpgradeStartTime = 0;
        m_nCurUpgradeId = 0;
        m_nUpgradeNeedTime = 0;
        YKApplication.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);      // 升级结束后，主线任务状态可能会改变
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.CityDefenceView_Upgrade);
    }
    /// <summary>
    /// 发送取消升级
    /// </summary>
    /// <returns></returns>
    public void SendCancelUpgrade()
    {
        // With nothing upgrading there is nothing to cancel, and no dialog is shown.
        if (m_nCurUpgradeId == 0)
        {
            return;
        }
        MSGQueueItemData mQueueData = GetQueueData;
        if (mQueueData != null)
        {
            // The queue's end time is passed to the confirm view, for example start 1000 plus need
            // 300 gives 1300.
            int mTimeStamp = mQueueData.StartTime + mQueueData.NeedTime;
            PopViewManager.Instance.ShowConfirmView(Lang.get("CityDefence_Tip3"), "", "", ConfirmSendCancelUpgrade, null, mTimeStamp);
        }
    }
    void ConfirmSendCancelUpgrade(params object[] args)
    {     
        // The -1 argument and the callback go to MSGQuequeManager; local state changes only once
        // OnReceiveCancelUpgrade runs.
        MSGQuequeManager.Inst.CancleQueue(MSGQueueType.DefensiveWall, m_nCurUpgradeId, -1, OnReceiveCancelUpgrade);
    }

    /// <summary>
    /// 返还资源
    /// </summary>
    public void OnReceiveCancelUpgrade()
    {
        // Reads the cost of the star that was being upgraded; the star has not changed, since only
        // UpgradeFinish raises it.
        int mDefenceLv = GetLevel(m_nCurUpgradeId);
        long[][] mCostList = GetUpgradeCost(m_nCurUpgradeId, mDefenceLv);
        for (int i = 0; i < mCostList.Length; i++)
        {
            mCostList[i][1] = (long)(mCostList[i][1] * m_nCancelReturnRation);
        }
        if (m_CityDefenceList.ContainsKey(m_nCurUpgradeId))
        {
            CityDefenceData mData = m_CityDefenceList[m_nCurUpgradeId];
            // A cancelled first build leaves a star-0 placeholder, which is removed so the wall
            // shows as unowned again; walls with star 1 or more keep their entry.
            if (mData.Star == 0)
            {
                m_CityDefenceList.Remove(m_nCurUpgradeId);
            }
        }
        MSGQuequeManager.Inst.RemoveFromMSGQueue(m_nCurUpgradeId, MSGQueueType.DefensiveWall);
        m_nCurUpgradeId = 0;
        m_nUpgradeStartTime = 0;
        m_nUpgradeNeedTime = 0;
        m_nPreSelectId = 0;
        YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.CityDefenceView_Upgrade);
    }

    #endregion

    #region 数据计算处理

    /// <summary>
    /// 获得城墙基础数据配置表
    /// </summary>
    /// <returns></returns>
    public CityDefenceConfig GetConfig(long sid)
    {
        // Returns null for an unknown sid, which the callers below check before reading arrays.
        if (!m_BaseDataDic.ContainsKey(sid))
        {
            return null;
        }
        return m_BaseDataDic[sid];
    }
    /// <summary>
    /// 获得当前等级
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public int GetLevel(long sid)
    {
        // Walls not in the owned list count as level 0.
        CityDefenceData mData = null;
        m_CityDefenceList.TryGetValue(sid, out mData);
        if (mData == null)
        {
            return 0;
        }
        return mData.Star;
    }

    /// <summary>
    /// 最高星级
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public int GetMaxLevel(long sid)
    {
        // The star cap equals the number of building-level requirements, so stars run from 0 to
        // lvLimit.Length; an unknown sid gives 0.
        CityDefenceConfig mData = null;
        mData = GetConfig(sid);
        if (mData == null)
        {
            return 0;
        }
        return mData.lvLimit.Length;
    }

    /// <summary>
    /// 当前星级位置是否已经达到最高
    /// </summary>
    /// <param name="sid"></param>
    /// <returns></returns>
    public bool IsReachMaxLevel(long sid)
    {
        int mCurStar = GetLevel(sid);
        int mMaxLv = GetMaxLevel(sid);
        return mCurStar >= mMaxLv;
    }

    /// <summary>
    /// 获得升级所需世界
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    public int GetUpgradeNeedTime(long sid, int lv)
    {
        // time is indexed by the current star, so time[0] is the build time; the raw value goes
        // through AddAttrModel's speed adjustment, and a star past the array end gives 0.
        CityDefenceConfig mData = GetConfig(sid);
        int mTime = 0;
        if (mData == null)
        {
            return 0;
        }
        if (mData.time.Length > lv)
        {
            mTime = AddAttrModel.Instance.GetTimeAfterSpeed(MSGQueueType.DefensiveWall, mData.time[lv]);
        }
        return mTime;
    }

    /// <summary>
    /// 获得资源模型 
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    public string GetModel(long sid, int lv)
    {
        CityDefenceConfig mData = GetConfig(sid);
        string mModel = "";
        if (mData == null)
        {
            return mModel;
        }
        // Star 0 shows the first model; star n uses model[n-1] and clamps to the last entry. With
        // three models, star 0 gives model[0], star 2 gives model[1] and star 5 gives model[2].
        if (lv <= 0)
        {
            return mData.model[0] ;
        }
        if (mData.model.Length <= lv)
        {
            mModel = mData.model[mData.model.Length - 1];
        }
        else
        {
            mModel = mData.model[lv - 1];
        }
        return mModel;
    }

    /// <summary>
    /// 检查道具是否能达到升级条件
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    public bool CheckUpgradeCost(long sid, int lv)
    {
        CityDefenceConfig mData = GetConfig(sid);
        if (mData == null)
        {
            return false;
        }

        // The current star must index both time and lvLimit, so a wall at max star is reported as
        // not affordable; the check itself uses the config's cost id with the star.
        if (mData.time.Length > lv && mData.lvLimit.Length > lv)
        {
            long mId = mData.cost ;
            return ResourceCostModel.Instance.CheckResouceIsEnough(mId, lv);
        }
        return false;
    }
       #endregion

    /// <summary>
    /// 获得升级所需物品数据
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    public long[][] GetUpgradeCost(long sid, int lv)
    {
        CityDefenceConfig mData = GetConfig(sid);
        if (mData == null)
        {
            return null;
        }

        // Same bounds as CheckUpgradeCost; null means unknown sid, max star reached, or no cost
        // data from ResourceCostModel.
        if (mData.time.Length > lv && mData.lvLimit.Length > lv)
        {
            long m_id = mData.cost;
            long[][] mCostList = ResourceCostModel.Instance.GetResourceCost(m_id, lv);
            if (mCostList == null)
            {
                return null;
            }
            return mCostList;
        }
        return null;
    }

    /// <summary>
    /// 获得升级对应所需等级
    /// </summary>
    /// <param name="config"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    public int GetUpgradeNeedLv(CityDefenceConfig config, int lv)
    {
        int mNeedLv = 0;
        // Indexed by the current star and clamped to the last entry; with lvLimit {5,10,15}, star
        // 0 needs building level 5 and star 2 needs 15.
        if (config.lvLimit.Length > lv)
        {
            mNeedLv = config.lvLimit[lv];
        }
        else
        {
            mNeedLv = config.lvLimit[config.lvLimit.Length - 1];
        }
        return mNeedLv;
    }

    /// <summary>
    /// 获得立即升级所需金币
    /// </summary>
    /// <param name="sid"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    public int GetUpgradeImmediatelyCost(long sid, int lv)
    {
        int mRmb = 0;
        int mTime = 0;
        long[][] mCostList = null;
        // For a wall not being upgraded, the full resource list and full duration are converted to
        // gold; for the running one only the remaining time counts, because its resources were
        // already removed in OnReceiveUpgrade.
        if (m_nCurUpgradeId != sid)
        {
            mCostList = GetUpgradeCost(sid, lv);
            mTime = GetUpgradeNeedTime(sid, lv);
        }
        else
        {
            mTime = (int)GetUpgradeRemainTime();
        }
        // The VIP free window is subtracted from the time as is, so 600 seconds with a 300-second
        // window is priced as 300 seconds.
        if (BuildingManager.Inst.IsVipCanFreeBuildingFunction(BuildingSID.DefensiveWall))
        {
            mTime -= MSGQuequeManager.Inst.VipCanFreeSpeedTime;
        }
        mRmb = GameUtils.GetTimeAndResChangeRmb(mTime, mCostList);
        return mRmb;
    }

    /// <summary>
    /// 获得城墙升级剩余时间
    /// </summary>
    /// <returns></returns>
    public long GetUpgradeRemainTime()
    {
        // Uses the queue's LeftTime when an entry exists; otherwise it falls back to the stored
        // duration, which is 0 after a finish or cancel.
        if (GetQueueData != null)
        {
            return GetQueueData.LeftTime;
        }
        return m_nUpgradeNeedTime;
    }

    /// <summary>
    /// 计算攻击力
    /// </summary>
    /// <param name="config"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    public int GetAttack(CityDefenceConfig config, int lv)
    {
        // 原始值
        int mResultInt = GetOriginAttack(config, lv);
        // 加入升级属性加成属性
        int mAddInt = GetPromitionAttack(mResultInt);
        return mResultInt + mAddInt;
    }
    /// <summary>
    /// 获得防御
    /// </summary>
    /// <param name="config"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    public int GetDefence(CityDefenceConfig config, int lv)
    {
        // 原始值
        int mResultInt = GetOriginDefence(config, lv);
        // 加入升级属性加成属性
        int mAddInt = GetPromitionDef(mResultInt);
        return mResultInt + mAddInt;
    }
    /// <summary>
    /// 获得血量
    /// </summary>
    /// <param name="config"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    public int GetHp(CityDefenceConfig config, int lv)
    {
        // 原始值
        int mResultInt = GetOriginHp(config, lv);
        // 加入升级属性加成属性
        int mAddInt = GetPromitionHp(mResultInt);
        return mResultInt + mAddInt;
    }
    /// <summary>
    /// The damage reduction values get no bonus; the base value from config is returned unchanged.
    /// </summary>
    public int GetReduceHurtPhy(CityDefenceConfig config, int lv)
    {
        // 原始值
        return GetOriginReduceHurtPhy(config, lv);
    }
    public int GetReduceHurtMag(CityDefenceConfig config, int lv)
    {
        // 原始值
        return GetOriginReduceHurtMag(config, lv);
    }

    /// <summary>
    /// 获得属性描述
    /// </summary>
    /// <param name="config"></param>
    /// <param name="curStar"></param>
    /// <returns></returns>
    public List<KeyValuePair<string, string>> GetAttrDesc(CityDefenceConfig config, int curStar)
    {
        List<KeyValuePair<string, string>> mResultList = new List<KeyValuePair<string, string>>();
        // 副本索引顺序是攻击，防御，血量
        int[] mCurOriginValueArray = new int[5];
        int[] mCurAddValueArray = new int[3];

        int[] mNextOriginValueArray = new int[5];
        int[] mNextAddValueArray = new int[3];

        mCurOriginValueArray[0] = GetOriginAttack(config, curStar);
        mCurOriginValueArray[1] = GetOriginDefence(config, curStar);
        mCurOriginValueArray[2] = GetOriginHp(config, curStar);
        mCurOriginValueArray[3] = GetOriginReduceHurtPhy(config, curStar);
        mCurOriginValueArray[4] = GetOriginReduceHurtMag(config, curStar);
        // Next-star values past the end of the arrays clamp to the last entry, so at max star they
        // equal the current values.
        mNextOriginValueArray[0] = GetOriginAttack(config, curStar + 1);
        mNextOriginValueArray[1] = GetOriginDefence(config, curStar + 1);
        mNextOriginValueArray[2] = GetOriginHp(config, curStar + 1);
        mNextOriginValueArray[3] = GetOriginReduceHurtPhy(config, curStar + 1);
        mNextOriginValueArray[4] = GetOriginReduceHurtMag(config, curStar + 1);

        mCurAddValueArray[0] = GetPromitionAttack(mCurOriginValueArray[0]);
        mCurAddValueArray[1] = GetPromitionDef(mCurOriginValueArray[1]);
        mCurAddValueArray[2] = GetPromitionHp(mCurOriginValueArray[2]);

        mNextAddValueArray[0] = GetPromitionAttack(mNextOriginValueArray[0]);
        mNextAddValueArray[1] = GetPromitionDef(mNextOriginValueArray[1]);
        mNextAddValueArray[2] = GetPromitionHp(mNextOriginValueArray[2]);
        string mDesc = "";
        string mValue = "";
        // 如果是0级
        if (curStar == 0)
        {
            for (int i = 0; i < 5; i++)
            {
                if (mNextOriginValueArray[i] != 0)
                {
                    mDesc = string.Format("{0}：<color=#E1D5C0>{1}</color>", Lang.get(m_strAttrName[i]), 0);
                    if (mNextAddValueArray.Length > i && mNextAddValueArray[i] > 0)
                    {
                        mValue = string.Format("{0}+({1})", mNextOriginValueArray[i], mNextAddValueArray[i]);
                    }
                    else
                    {
                        mValue = mNextOriginValueArray[i].ToString();
                    }
                    mResultList.Add(new KeyValuePair<string, string>(mDesc, mValue));
                }
            }
        }
        else if (curStar == config.lvLimit.Length)
        {
            for (int i = 0; i < 5; i++)
            {
                if (mCurOriginValueArray[i] != 0)
                {
                    if (mCurAddValueArray.Length > i && mCurAddValueArray[i] > 0)
                    {
                        mDesc = string.Format("{0}：<color=#E1D5C0>{1}+({2})</color>", Lang.get(m_strAttrName[i]), mCurOriginValueArray[i], mCurAddValueArray[i]);
                    }
                    else
                    {
                        mDesc = string.Format("{0}：<color=#E1D5C0>{1}</color>", Lang.get(m_strAttrName[i]), mCurOriginValueArray[i]);
                    }
                    mValue = string.Format("({0})", Lang.get("Common_ReachMaxLv"));
                    mResultList.Add(new KeyValuePair<string, string>(mDesc, mValue));
                }
            }
        }
        else
        {
            // Otherwise each attribute with a non-zero next value shows current and next, for
            // example attack 100+(15) now and 200+(30) next.
            for (int i = 0; i < 5; i++)
            {
                if (mNextOriginValueArray[i] != 0)
                {
                    // 当前属性值
                    if (mCurAddValueArray.Length > i && mCurAddValueArray[i] > 0)
                    {
                        mDesc = string.Format("{0}：<color=#E1D5C0>{1}+({2})</color>", Lang.get(m_strAttrName[i]), mCurOriginValueArray[i], mCurAddValueArray[i]);
                    }
                    else
                    {
                        mDesc = string.Format("{0}：<color=#E1D5C0>{1}</color>", Lang.get(m_strAttrName[i]), mCurOriginValueArray[i]);
                    }

                    // 下一级属性值
                    if (mNextAddValueArray.Length > i && mNextAddValueArray[i] > 0)
                    {
                        mValue = string.Format("{0}+({1})", mNextOriginValueArray[i], mNextAddValueArray[i]);
                    }
                    else
                    {
                        mValue = mNextOriginValueArray[i].ToString();
                    }
                    mResultList.Add(new KeyValuePair<string, string>(mDesc, mValue));
                }
            }
        }
        return mResultList;
    }
    /// <summary>
    /// 计算增加攻击
    /// </summary>
    /// <param name="originValue"></param>
    /// <returns></returns>
    int GetPromitionAttack(int originValue)
    {
        // A zero base skips the AddAttrModel call; otherwise the result is the boosted value
        // truncated to int minus the base, so 1000 boosted to 1150.7 gives 150.
        if (originValue == 0)
        {
            return 0;
        }

        var mResultValue1 = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence((double)originValue, AddAttrType.CityDefence_Attack_WatchTower);
        return (int)mResultValue1 - originValue;
    }
    /// <summary>
    /// 计量增加防御
    /// </summary>
    /// <param name="originValue"></param>
    /// <returns></returns>
    int GetPromitionDef(int originValue)
    {
        if (originValue == 0)
        {
            return 0;
        }

        var mResultValue1 = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence((double)originValue, AddAttrType.CityDefence_Def_Wall);
        return (int)mResultValue1 - originValue;
    }
    /// <summary>
    /// 计算增加hp
    /// </summary>
    /// <param name="originValue"></param>
    /// <returns></returns>
    int GetPromitionHp(int originValue)
    {
        if (originValue == 0)
        {
            return 0;
        }

        var mResultValue1 = AddAttrModel.Instance.GetFinalValueAfterAttrInfluence((double)originValue, AddAttrType.CityDefence_Hp_Wall);
        return (int)mResultValue1 - originValue;
    }

    /// <summary>
    /// 获得原始的属性数据
    /// </summary>
    /// <param name="config"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    int GetOriginAttack(CityDefenceConfig config, int lv)
    {
        // Star 0 has no stats; star n reads attack[n-1] and clamps to the last entry, so with
        // {100,200,300} star 2 gives 200 and star 5 gives 300.
        int mResultInt = 0;
        if (lv <= 0)
        {
            return mResultInt;
        }
        // 如果星级少于队列数据的话，则直接取最后
        if (config.attack.Length >= lv)
        {
            mResultInt = config.attack[lv - 1];
        }
        else
        {
            mResultInt = config.attack[config.attack.Length - 1];
        }
        return mResultInt;
    }
    /// <summary>
    /// 获得原始的防御属性数据
    /// </summary>
    /// <param name="config"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    int GetOriginDefence(CityDefenceConfig config, int lv)
    {
        // Same star indexing and clamping as GetOriginAttack, applied to the defence array.
        int mResultInt = 0;
        if (lv <= 0)
        {
            return mResultInt;
        }
        // 如果星级少于队列数据的话，则直接取最后
        if (config.defence.Length >= lv)
        {
            mResultInt = config.defence[lv - 1];
        }
        else
        {
            mResultInt = config.defence[config.defence.Length - 1];
        }
        return mResultInt;
    }
    /// <summary>
    /// 获得原始的血量数据
    /// </summary>
    /// <param name="config"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    int GetOriginHp(CityDefenceConfig config, int lv)
    {
        // Same star indexing and clamping as GetOriginAttack, applied to the hp array.
        int mResultInt = 0;
        if (lv <= 0)
        {
            return mResultInt;
        }
        // 如果星级少于队列数据的话，则直接取最后
        if (config.hp.Length >= lv)
        {
            mResultInt = config.hp[lv - 1];
        }
        else
        {
            mResultInt = config.hp[config.hp.Length - 1];
        }
        return mResultInt;
    }
    /// <summary>
    /// Same star indexing and clamping as GetOriginAttack, applied to the physical reduction array.
    /// </summary>
    int GetOriginReduceHurtPhy(CityDefenceConfig config, int lv)
    {
        int mResultInt = 0;
        if (lv <= 0)
        {
            return mResultInt;
        }
        // 如果星级少于队列数据的话，则直接取最后
        if (config.reduceHurtPhy.Length >= lv)
        {
            mResultInt = config.reduceHurtPhy[lv - 1];
        }
        else
        {
            mResultInt = config.reduceHurtPhy[config.reduceHurtPhy.Length - 1];
        }
        return mResultInt;
    }
    /// <summary>
    /// Same star indexing and clamping as GetOriginAttack, applied to the magic reduction array.
    /// </summary>
    int GetOriginReduceHurtMag(CityDefenceConfig config, int lv)
    {
        int mResultInt = 0;
        if (lv <= 0)
        {
            return mResultInt;
        }
        // 如果星级少于队列数据的话，则直接取最后
        if (config.reduceHurtMag.Length >= lv)
        {
            mResultInt = config.reduceHurtMag[lv - 1];
        }
        else
        {
            mResultInt = config.reduceHurtMag[config.reduceHurtMag.Length - 1];
        }
        return mResultInt;
    }

    /// <summary>
    /// Lists walls not yet owned whose build requirement, lvLimit[0], equals the wall building's
    /// next level; at building level 4, walls needing 5 are returned.
    /// </summary>
    public List<CityDefenceConfig> GetUnlockDatByNextBuildingLv()
    {
        int mNextBuildingLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.DefensiveWall) + 1;
        List<CityDefenceConfig> mReturnList = new List<CityDefenceConfig>();
        List<CityDefenceConfig> mCityDefenceConfigs = new List<CityDefenceConfig>(m_BaseDataDic.Values);
        for (int i = 0; i < mCityDefenceConfigs.Count; i++)
        {
            if (GetUpgradeNeedLv(mCityDefenceConfigs[i], 0) == mNextBuildingLv && !m_CityDefenceList.ContainsKey(mCityDefenceConfigs[i].id))
            {
                mReturnList.Add(mCityDefenceConfigs[i]);
            }
        }
        return mReturnList;
    }

    /// <summary>
    /// Returns an empty string unless the upgrading wall is in the owned list; otherwise it gives
    /// the wall's config name followed by the localized upgrade word.
    /// </summary>
    public string GetUpgradingDatDesc()
    {
        string mStr = "";
        if (m_nCurUpgradeId != 0 && m_CityDefenceList.ContainsKey(m_nCurUpgradeId))
        {
            CityDefenceData mData = m_CityDefenceList[m_nCurUpgradeId];
            mStr = string.Format("{0} {1}", mData.BaseData.name, Lang.get("Common_Upgrade"));
        }
        return mStr;
    }

    /// <summary>
    /// Shows the wall building's speed at the current level as a percentage of its level-0 speed,
    /// plus the gain at the next level; for example 100, 120 and 150 give "120%+30%". Both
    /// percentages are truncated, and nothing is listed at the building's max level.
    /// </summary>
    public List<KeyValuePair<string, string>> GetPromotion(int curLv)
    {
        List<KeyValuePair<string, string>> mReturnList = new List<KeyValuePair<string, string>>();

        int mCurLv = BuildingManager.Inst.GetBuildingLv(BuildingSID.DefensiveWall);
        int mMaxLv = BuildingManager.Inst.GetBuildingMaxLevel(BuildingSID.DefensiveWall);
        if (mCurLv < mMaxLv)
        {
            int mOriginValue = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.DefensiveWall, 0);
            int mCurValue = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.DefensiveWall, mCurLv);
            int mNextValue = BuildingManager.Inst.GetBuildingSpeed(BuildingSID.DefensiveWall, mCurLv + 1);

            int mResult = (int)((float)mCurValue / mOriginValue * 100);
            int mResult2 = (int)((float)mNextValue / mOriginValue * 100);
            // If truncation makes both percentages equal, only the current percentage is shown.
            if (mResult != mResult2)
            {
                string mDesc = Lang.get("Common_CityDefenceUpgradeSpeed");
                string mDescValue = string.Format("{0}%+<color=#7fb05e>{1}%</color>", mResult, mResult2 - mResult);
                mReturnList.Add(new KeyValuePair<string, string>(mDesc, mDescValue));
            }
            else
            {
                string mDesc = Lang.get("Common_CityDefenceUpgradeSpeed");
                string mDescValue = string.Format("{0}%", mResult);
                mReturnList.Add(new KeyValuePair<string, string>(mDesc, mDescValue));
            }
        }

        return mReturnList;
    }

    /// <summary>
    /// 获得达到特定等级时的城墙数量
    /// </summary>
    /// <param name="_NeedReachStar"></param>
    /// <returns></returns>
    public int GetReachLVDefenceCount(int _NeedReachStar)
    {
        // Counts owned walls at or above the given star; a star-0 placeholder counts only when the
        // argument is 0 or less.
        int mReturnCount = 0;
        List<CityDefenceData> mCityDefenceDatas = new List<CityDefenceData>(m_CityDefenceList.Values);
        for (int i = 0; i < mCityDefenceDatas.Count; i++)
        {
            if (mCityDefenceDatas[i].Star >= _NeedReachStar)
            {
                mReturnCount++;
            }
        }
        return mReturnCount;
    }
    void OnQueueTimerOver(params object[] args)
    {
        // The first event argument is taken to be the queue type; only the wall queue triggers a
        // finish request, sent with no callback.
        MSGQueueType QueueType = (MSGQueueType)args[0];
        if (QueueType == MSGQueueType.DefensiveWall)
        {
            SendNormalUpgradeFinish();                // 城墙升级结束
        }
    }
}
