/*
 * Holds one timed queue entry (a building upgrade, research, troop training, crafting and so on),
 * tracking when it started, how long it needs and how much time is left. The constructor derives
 * the remaining time from the start, the duration and the current clock. The speed-up methods
 * shorten the duration and then reschedule the local push notification for the new finish time.
 * OriginNeedTime lazily looks up the pre-slowdown duration from the model that matches QueueType,
 * caches it, and falls back to NeedTime when no lookup applies.
 */
using System;
using UnityEngine;
using YoukiaCore;


public class MSGQueueItemData
{
    public MSGQueueType QueueType;
    public long SID;
    public int StartTime;
    public int NeedTime;

    public int TimeRate = 1;//消耗时间的倍率

    private int leftTime;
    public int SpendTime;
    /// <summary>
    /// Writes are clamped into [0, NeedTime], so NeedTime must already be set before LeftTime is
    /// assigned; with NeedTime 0 every write stores 0.
    /// </summary>
    public int LeftTime
    {
        get
        {
            return leftTime;
        }
        set
        {
            leftTime = Mathf.Clamp(value, 0, NeedTime);
        }
    }

    /// <summary>
    /// 减速时有用到，减速tips上要显示减速前的时间;
    /// 长期需求会有修改配置表的可能性，会导致时间管理处的时间初始化值显示错误。
    /// </summary>
    private int mOriginNeedTime = -1;
    /// <summary>
    /// Computed on the first read and cached; later changes to NeedTime or to the source models do
    /// not change the cached value unless the setter is used.
    /// </summary>
    public int OriginNeedTime
    {
        get
        {
            // -1 is the "not yet computed" marker, so any negative value triggers a lookup.
            if (mOriginNeedTime < 0)
            {
                switch (QueueType)
                {
                    case MSGQueueType.BuildingUpgrade:
                        mOriginNeedTime = BuildingManager.Inst.GetMatchBuildingAreaModelByBuildingSID(SID).BuildingItemData.GetUpgradeTimeAfterBuff();
                        break;
                    case MSGQueueType.Technology:
                        int studyTechnologyLv = TechnologyModel.Instance.GetLevel(SID);
                        mOriginNeedTime = TechnologyModel.Instance.GetUpgradeNeedTime(SID, studyTechnologyLv);
                        break;
                    case MSGQueueType.Armoury:
                        int studyArmoryLv = ArmamentModel.Instance.GetLevel(SID);
                        mOriginNeedTime = ArmamentModel.Instance.GetUpgradeNeedTime(SID, studyArmoryLv);
                        break;
                    case MSGQueueType.Barrack:
                        mOriginNeedTime = (int)BarracksModel.Inst.Data.CalcCostTimeWithNum((int)SID);
                        break;
                    case MSGQueueType.Invalides:
                        mOriginNeedTime = (int)InvalidesModel.Inst.Data.CalcCostTimeWithNum((int)SID);
                        break;
                    case MSGQueueType.StrategyAcademy:
                        int studyStrategyLv = StrategyModel.Instance.GetLevel(SID);
                        mOriginNeedTime = StrategyModel.Instance.GetUpgradeNeedTime(SID, studyStrategyLv);
                        break;
                    case MSGQueueType.DefensiveWall:
                        int studyCityDefence = CityDefenceModel.Instance.GetLevel(SID);
                        mOriginNeedTime = CityDefenceModel.Instance.GetUpgradeNeedTime(SID, studyCityDefence);
                        break;
                    case MSGQueueType.MakeTreasure:
                        var treasureConfig = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(SID);
                        mOriginNeedTime = AddAttrModel.Instance.GetTimeAfterSpeed(MSGQueueType.MakeTreasure, treasureConfig.CostTime);
                        break;
                    case MSGQueueType.TreasureMaterial:
                        // Requires Arg to have been set to an ItemData before the first read; its
                        // sid picks the compound config and its count scales the cost.
                        var itemData = Arg as ItemData;
                        var materialConfig = ConfigManager.Instance.GetConfigFromDic<CompoundConfig>(itemData.sid);
                        mOriginNeedTime = TreasureMaterialModel.Inst.CalcCompoundCostResNum(materialConfig, itemData.count);
                        break;
                    case MSGQueueType.WeaponFactory:
                        // Requires Arg to be an object[] whose slot 0 is the upgrade count and
                        // slot 1 the base cost time, both boxed ints.
                        var argData = (object[])Arg;
                        SoldierType wSoldierType;
                        int wLev;
                        // SID is an encoded key that is split back into a soldier type and a
                        // level.
                        WeaponModel.Inst.KeyConvertBack((int)SID, out wSoldierType, out wLev);
                        int upgradeCount = (int)argData[0];
                        int costTime = (int)argData[1];
                        mOriginNeedTime = WeaponModel.Inst.GetUpgradeCostTimeAterBuff(wSoldierType, wLev, upgradeCount, costTime);
                        break;
                }

                // Types without a case, and lookups that return a negative time, fall back to the
                // current NeedTime, so this getter never returns a negative value unless NeedTime
                // itself is negative.
                if (mOriginNeedTime < 0)
                    mOriginNeedTime = NeedTime;
            }
            return mOriginNeedTime;
        }
        set
        {
            // Assigning a negative value makes the next read recompute the value from the models.
            mOriginNeedTime = value;
        }
    }

    public string DisplayTitle;
    public int FormationID;
    public string DisplayDescription;
    public bool FinishIsNeedMove = true;
    public MSGQueueSubState SubState;
    public object Arg;
    /// <summary>
    /// 时间到了之后做的事情。目前的用途是采集。
    /// </summary>
    public Action TimeOverDo;
    public int BuildingQueuePosIndex;

    /// <summary>
    /// 关联建造队列和升级中的建筑。
    /// </summary>
    public MSGQueueItemData mLinkedUpgradeItemdata;
    public bool HasDispatchVipGet;//是否派发过次数达成的升级
    public MSGQueueItemData()
    {

    }

    /// <summary>
    /// NeedTime is assigned before LeftTime because the clamp reads it. For example, start 1000 and
    /// need 300 at now 1100 gives 200; at now 1400 the raw -100 clamps to 0.
    /// </summary>
    public MSGQueueItemData(MSGQueueType _QueueType, long _SID, int _StartTime, int _NeedTime)
    {
        QueueType = _QueueType;
        SID = _SID;
        StartTime = _StartTime;
        NeedTime = _NeedTime;
        LeftTime = (_StartTime + _NeedTime) - TimeKit.GetSecondTime();
    }
    
    /// <summary>
    /// Replaces the whole duration, so the push fires at StartTime plus the new value; LeftTime is
    /// not touched here.
    /// </summary>
    public void SpeedTo(int _AfterSpeedTime)//加速到某个时间。
    {
        NeedTime = _AfterSpeedTime;
        SDKPushTips();
    }

    /// <summary>
    /// Subtracts from the duration; for example, NeedTime 600 sped up by 120 becomes 480, and the
    /// push is rescheduled to StartTime + 480.
    /// </summary>
    public void Speed(int _SpeedTime)//加速多少时间
    {
        NeedTime -= _SpeedTime;
        SDKPushTips();
    }
    //在此处模块化SDK的通知内容。
    private void SDKPushTips()
    {
        var _pushTipcontext = "";
        // These placeholders are only used inside the cases that send; any other queue type falls
        // to default and sends no push.
        var _pushtype = PushType.PUSH_ALL_MAX;

        switch (QueueType)
        {
            case MSGQueueType.BuildingUpgrade:
                {
                    var _currLevData = BuildingManager.Inst.GetMatchBuildingModel(SID);
                    _pushtype = PushType.PUSH_BUILD_COMPLETE;
                    // The message shows the level being reached, that is, the current level plus
                    // one, together with the player's nickname and the item name.
                    _pushTipcontext = Lang.get("MSGQueue_SDKPUSHTip1", PlayerModel.Inst.Nickname, _currLevData.LV + 1, _currLevData.GetName());
                    // The trigger time is absolute, StartTime + NeedTime in seconds, and SID cast
                    // to int identifies the push, so each speed-up reschedules the same entry.
                    LocalPushModel.Inst.SendLocalPush(_pushtype, _pushTipcontext, StartTime + NeedTime, (int)SID);
                    break;
                }
            case MSGQueueType.StrategyAcademy:
                {
                    _pushtype = PushType.PUSH_JICE_COMPLETE;
                    _pushTipcontext = Lang.get("MSGQueue_SDKPUSHTip1", PlayerModel.Inst.Nickname, StrategyModel.Instance.GetLevel(SID) + 1, StrategyModel.Instance.GetConfig(SID).name);
                    LocalPushModel.Inst.SendLocalPush(_pushtype, _pushTipcontext, StartTime + NeedTime, (int)SID);
                    break;
                }
            case MSGQueueType.Technology:
                {
                    _pushtype = PushType.PUSH_KEJI_COMPLETE;
                    _pushTipcontext = Lang.get("MSGQueue_SDKPUSHTip1", PlayerModel.Inst.Nickname, TechnologyModel.Instance.GetLevel(SID) + 1, TechnologyModel.Instance.GetConfig(SID).name);
                    LocalPushModel.Inst.SendLocalPush(_pushtype, _pushTipcontext, StartTime + NeedTime, (int)SID);
                    break;
                }
            case MSGQueueType.Armoury:
                {
                    _pushtype = PushType.PUSH_JUN_XIE_COMPLETE;
                    _pushTipcontext = Lang.get("MSGQueue_SDKPUSHTip1", PlayerModel.Inst.Nickname, ArmamentModel.Instance.GetLevel(SID) + 1, ArmamentModel.Instance.GetConfig(SID).name);
                    LocalPushModel.Inst.SendLocalPush(_pushtype, _pushTipcontext, StartTime + NeedTime, (int)SID);
                    break;
                }
            default:
                break;
        }
    }
}
