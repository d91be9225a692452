/*
 * Keeps the client's timed queues (building, tech, minting, forging, army moves and others) as
 * lists of MSGQueueItemData grouped by MSGQueueType in one shared dictionary. Server arrays enter
 * through ReadMSGQueueInfo, ParseTempQueue and OnReceiveAddTempQueueNotice, which build entries
 * and hand them to AddToMSGQueue. After Init, OnTimer runs every second: it recomputes spent and
 * left time, raises a one-shot VIP event and a timer-over event, then removes or freezes the
 * finished entry and runs its TimeOverDo. Adding and removing also schedule or cancel local push
 * notifications and broadcast QueueChange/QueueDel events.
 */
using System;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;

public class MSGQuequeManager
{
    /// <summary>
    /// Backing field of the lazily created singleton; Dispose sets it back to null so the next Inst
    /// access builds a fresh, empty manager.
    /// </summary>
    private static MSGQuequeManager mInst;
    /// <summary>
    /// One list per queue type, in insertion order; several getters hand these live lists to
    /// callers, so changes made through them affect the manager directly.
    /// </summary>
    private Dictionary<MSGQueueType, List<MSGQueueItemData>> m_MSGDic = new Dictionary<MSGQueueType, List<MSGQueueItemData>>();
    public static MSGQuequeManager Inst
    {
        get
        {
            if (mInst == null)
                mInst = new MSGQuequeManager();
            return mInst;
        }
    }

    /// <summary>
    /// Threshold in seconds compared with each entry's LeftTime in OnTimer; at the default 0 the
    /// VIP event fires on the same tick the entry reaches zero, just before the timer-over event.
    /// </summary>
    private int mVipCanFreeSpeedTime = 0;
    public int VipCanFreeSpeedTime
    {
        get
        {
            return mVipCanFreeSpeedTime;
        }
        set
        {
            this.mVipCanFreeSpeedTime = value;
        }
    }

    /// <summary>
    /// Scratch fields reused by OnTimer on every tick; between ticks they still hold the last key
    /// list and entry processed.
    /// </summary>
    private int currentTime = 0;
    private int curDicCount = 0;
    private List<MSGQueueType> curTimeDicKeyList;
    private MSGQueueType curTimerMsgType;
    private List<MSGQueueItemData> curTimerMsgDataList;
    private MSGQueueItemData curTimerMsgData;


    public Dictionary<MSGQueueType, List<MSGQueueItemData>> MSGDic
    {
        get
        {
            return m_MSGDic;
        }
    }

    /// <summary>
    /// Starts the one-second tick; nothing counts down until this has been called, and it must be
    /// called again after Dispose.
    /// </summary>
    public void Init()
    {
        TimerManager.AddTimer(1f, OnTimer);
    }

    public void ClearMSGQueueInfo()
    {
        m_MSGDic.Clear();
    }

    /// <summary>
    /// Each element of the outer array is a pair [queue type code, array of entries] and is
    /// dispatched by ParseQueueData.
    /// </summary>
    public void ReadMSGQueueInfo(ErlArray _BuildingData)
    {
        for (int i = 0; i < _BuildingData.Value.Length; i++)
        {
            ErlArray data = _BuildingData.Value[i] as ErlArray;
            ParseQueueData(data);
        }
    }

    #region 初始化 InitData
    private void ParseQueueData(ErlArray _Data)
    {
        // Element 0 is the numeric queue type as a string, element 1 the entries for that type;
        // codes not matched by the switch are skipped silently.
        MSGQueueType queueType = (MSGQueueType)GameUtils.Str2Int(_Data.Value[0].getValueString());
        ErlArray erlData = _Data.Value[1] as ErlArray;
        switch (queueType)
        {
            case MSGQueueType.BuildingUpgrade:
                //建筑升级队列
                ParseUpgradeQueue(erlData);
                break;
            case MSGQueueType.Mintage:
                ParseMintageQueue(erlData);
                break;
            case MSGQueueType.TreasureMaterial:
                ParseTreasureMaterialQueue(erlData);
                break;
            case MSGQueueType.MakeTreasure:
                ParseTreasureQueue(erlData);
                break;
            case MSGQueueType.WeaponFactory:
                ParseWeaponQueue(erlData);
                break;
            case MSGQueueType.MountForge:
                ParseMountFoegeQueue(erlData);
                break;
            case MSGQueueType.Technology:
            case MSGQueueType.Armoury:
            case MSGQueueType.Barrack:
            case MSGQueueType.Invalides:
            case MSGQueueType.StrategyAcademy:
            case MSGQueueType.DefensiveWall:
                // The title comes from a localization key built from the enum name, e.g.
                // Technology gives "MSGQueue_Technology".
                string displayTitle = Lang.get("MSGQueue_" + queueType.ToString());
                HandleFunctionUpgradeQueue(queueType, erlData, displayTitle);
                break;
        }
    }
    /// <summary>
    /// Entry layout: [0] building SID, [1] start time, [2] duration, [3] building area SID, [4]
    /// slot position in the build queue.
    /// </summary>
    private void ParseUpgradeQueue(ErlArray _ErlData)
    {
        for (int i = 0; i < _ErlData.Value.Length; i++)
        {
            ErlArray data = _ErlData.Value[i] as ErlArray;

            MSGQueueItemData itemData = new MSGQueueItemData();
            itemData.QueueType = MSGQueueType.BuildingUpgrade;
            itemData.SID = GameUtils.Str2Long(data.Value[0].getValueString());
            itemData.StartTime = GameUtils.Str2Int(data.Value[1].getValueString());
            itemData.NeedTime = GameUtils.Str2Int(data.Value[2].getValueString());
            long areaSid = GameUtils.Str2Long(data.Value[3].getValueString());
            itemData.BuildingQueuePosIndex = GameUtils.Str2Int(data.Value[4].getValueString());


            // If the target area is still empty on the client, its building data is given this SID
            // and flagged IsFake before the building model is looked up.
            BuildingAreaItemData model = BuildingManager.Inst.GetMatchBuildingAreaModel(areaSid);
            if (model.IsEmptyArea() == true)
            {
                model.BuildingItemData.SID = itemData.SID;
                model.BuildingItemData.IsFake = true;
            }

            BuildingItemData buildingData = BuildingManager.Inst.GetMatchBuildingModel(itemData.SID);

            // Title such as "<name>LV3:" uses the building's current level as read here.
            itemData.DisplayTitle = buildingData.GetName() + "LV" + buildingData.LV + ":";

            AddToMSGQueue(itemData);
        }
    }
    /// <summary>
    /// Entry layout: [0] SID, [1] mint type, [2] index, [3] start time, [4] duration; Arg is stored
    /// as {index, type}.
    /// </summary>
    private void ParseMintageQueue(ErlArray _ErlData)
    {
        for (int i = 0; i < _ErlData.Value.Length; i++)
        {
            ErlArray data = _ErlData.Value[i] as ErlArray;
            MSGQueueItemData queueData = new MSGQueueItemData();
            queueData.QueueType = MSGQueueType.Mintage;
            queueData.SID = GameUtils.Str2Long(data.Value[0].getValueString());
            //设置铸币参数
            MintageType type = (MintageType)GameUtils.Str2Int(data.Value[1].getValueString());
            int index = GameUtils.Str2Int(data.Value[2].getValueString());
            // Arrays compare by reference, so GetMSGQueue(type, arg) and RemoveFromMSGQueue(type,
            // arg) only match this same array instance.
            queueData.Arg = new object[] { index, type };

            queueData.StartTime = GameUtils.Str2Int(data.Value[3].getValueString());
            queueData.NeedTime = GameUtils.Str2Int(data.Value[4].getValueString());
            // Finished mint entries are not removed by OnTimer; their NeedTime becomes -1 so they
            // stay listed but stop ticking.
            queueData.FinishIsNeedMove = false;
            AddToMSGQueue(queueData);
            // Checked after adding: an entry whose end time has already passed by the Unix clock
            // shows a float tip, one per such entry.
            if ((queueData.StartTime + queueData.NeedTime) <= TimeKit.GetNowUnixTime())
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Mintage_Tip_6"), 0.5f, 0f,true);
            }
        }
    }
    /// <summary>
    /// Entry layout: [0] SID, [1] item key, [2] duration, [3] item count, [4] start time; Arg holds
    /// the resulting item.
    /// </summary>
    private void ParseTreasureMaterialQueue(ErlArray _ErlData)
    {
        for (int i = 0; i < _ErlData.Value.Length; i++)
        {
            ErlArray data = _ErlData.Value[i] as ErlArray;

            MSGQueueItemData queueItemData = new MSGQueueItemData();
            queueItemData.QueueType = MSGQueueType.TreasureMaterial;
            queueItemData.SID = GameUtils.Str2Long(data.Value[0].getValueString());
            long itemKeyId = GameUtils.Str2Long(data.Value[1].getValueString());
            int itemCount = GameUtils.Str2Int(data.Value[3].getValueString());
            queueItemData.Arg = ItemData.GetNewItemData(itemKeyId, count: itemCount);
            queueItemData.StartTime = GameUtils.Str2Int(data.Value[4].getValueString());
            queueItemData.NeedTime = GameUtils.Str2Int(data.Value[2].getValueString());
            // Called by OnTimer once LeftTime reaches zero; the lambda captures this entry, so the
            // SID sent is this entry's SID.
            queueItemData.TimeOverDo = () =>
            {
                //发送结束请求
                int count = 0;
                GameNetBase.getNet<BuildingNet>().MakeTreasureMaterialOver((int)queueItemData.SID, count);
            };
            AddToMSGQueue(queueItemData);
        }
    }
    /// <summary>
    /// Entry layout: [0] army type, [1] SID, [2] count, [3] duration, [4] start time; Arg is
    /// {count, armyType}.
    /// </summary>
    private void ParseWeaponQueue(ErlArray _ErlData)
    {
        for (int i = 0; i < _ErlData.Value.Length; i++)
        {
            ErlArray data = _ErlData.Value[i] as ErlArray;

            MSGQueueItemData queueItemData = new MSGQueueItemData();
            queueItemData.QueueType = MSGQueueType.WeaponFactory;
            int armyType = GameUtils.Str2Int(data.Value[0].getValueString());
            queueItemData.SID = GameUtils.Str2Long(data.Value[1].getValueString());
            int count = GameUtils.Str2Int(data.Value[2].getValueString());
            queueItemData.NeedTime = GameUtils.Str2Int(data.Value[3].getValueString());
            queueItemData.StartTime = GameUtils.Str2Int(data.Value[4].getValueString());
            queueItemData.Arg = new object[] { count, armyType };
            AddToMSGQueue(queueItemData);
        }
    }
    /// <summary>
    /// Reads [0] config SID, [2] duration and [3] start time from each entry.
    /// </summary>
    private void ParseTreasureQueue(ErlArray _ErlData)
    {
        for (int i = 0; i < _ErlData.Value.Length; i++)
        {
            ErlArray data = _ErlData.Value[i] as ErlArray;

            MSGQueueItemData queueItemData = new MSGQueueItemData();
            queueItemData.QueueType = MSGQueueType.MakeTreasure;
            queueItemData.SID = GameUtils.Str2Long(data.Value[0].getValueString());
            queueItemData.NeedTime = GameUtils.Str2Int(data.Value[2].getValueString());
            queueItemData.StartTime = GameUtils.Str2Int(data.Value[3].getValueString());

            // On expiry sends the finish request and shows a tip naming the item from the
            // EquipConfig keyed by this entry's SID.
            queueItemData.TimeOverDo = () =>
            {
                GameNetBase.getNet<BuildingNet>().MakeTreasureOver(0);
                EquipConfig config = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(queueItemData.SID);
                PopViewManager.Instance.ShowFloatView(Lang.get("Treasury_MakeTreasure_Tip1", config.name));
            };
            AddToMSGQueue(queueItemData);
        }
    }
    /// <summary>
    /// Reads [0] SID, [1] start time and [2] duration from each entry.
    /// </summary>
    private void ParseChopQueue(ErlArray _ErlData)
    {
        for (int i = 0; i < _ErlData.Value.Length; i++)
        {
            ErlArray data = _ErlData.Value[i] as ErlArray;

            MSGQueueItemData queueItemData = new MSGQueueItemData();
            queueItemData.SID = GameUtils.Str2Long(data.Value[0].getValueString());
            int sid = (int)queueItemData.SID;


            queueItemData.StartTime = GameUtils.Str2Int(data.Value[1].getValueString());
            queueItemData.NeedTime = GameUtils.Str2Int(data.Value[2].getValueString());
            AddToMSGQueue(queueItemData);
        }
    }
    /// <summary>
    /// Entry layout: [0] SID, [1] start time, [2] duration, [3] an int stored as Arg; a boxed int
    /// compares by value, so lookups by arg work with any equal int.
    /// </summary>
    private void ParseMountFoegeQueue(ErlArray _ErlData)
    {
        for (int i = 0; i < _ErlData.Value.Length; i++)
        {
            ErlArray data = _ErlData.Value[i] as ErlArray;

            MSGQueueItemData queueItemData = new MSGQueueItemData();
            queueItemData.QueueType = MSGQueueType.MountForge;
            queueItemData.SID = GameUtils.Str2Long(data.Value[0].getValueString());
            queueItemData.NeedTime = GameUtils.Str2Int(data.Value[2].getValueString());
            queueItemData.StartTime = GameUtils.Str2Int(data.Value[1].getValueString());
            queueItemData.Arg = GameUtils.Str2Int(data.Value[3].getValueString());

            // On expiry sends the forge-end request with this entry's SID; the response callback
            // does nothing.
            queueItemData.TimeOverDo = () =>
            {
                int actionResult = 0;
                GameNetBase.getNet<MountForgeNet>().MountForgeEnd(33601.ToString(), queueItemData.SID.ToString(), actionResult.ToString(),
                    (erlArray) =>
                    {
                    });
            };

            AddToMSGQueue(queueItemData);
        }
    }
    /// <summary>
    /// Shared by the six function-upgrade types; entry layout is [0] SID, [1] start time, [2]
    /// duration, and every entry gets the same title.
    /// </summary>
    private void HandleFunctionUpgradeQueue(MSGQueueType _type, ErlArray _ErlData, string _displayTitle = "")
    {
        //科技/兵营/校场/祭师/兵法/铁匠铺 升级队列
        for (int i = 0; i < _ErlData.Value.Length; i++)
        {
            ErlArray data = _ErlData.Value[i] as ErlArray;
            MSGQueueItemData itemData = new MSGQueueItemData();
            itemData.QueueType = _type;
            itemData.SID = GameUtils.Str2Long(data.Value[0].getValueString());
            itemData.StartTime = GameUtils.Str2Int(data.Value[1].getValueString());
            itemData.NeedTime = GameUtils.Str2Int(data.Value[2].getValueString());
            itemData.DisplayTitle = _displayTitle;
            // AddToMSGQueue overwrites LeftTime with the clock-based value unless it drops the
            // entry as a duplicate.
            itemData.LeftTime = itemData.NeedTime;
            AddToMSGQueue(itemData);
        }
    }
    /// <summary>
    /// Each element is [0] slot position, [1] start time, [2] end time; duration is end minus
    /// start, e.g. start 1000 and end 4600 give 3600.
    /// </summary>
    public void ParseTempQueue(ErlArray _Data)
    {
        //解析临时升级队列
        List<MSGQueueItemData> buildUpgradeItemDataList = GetMSGQueueListByType(MSGQueueType.BuildingUpgrade);

        int num = 0;
        for (int i = 0; i < _Data.Value.Length; i++)
        {
            ErlArray data = _Data.Value[i] as ErlArray;

            int startTime = int.Parse(data.Value[1].getValueString());   //开始时间
            int queueMaxNum = int.Parse(data.Value[2].getValueString());   //容器结束时间
            int needTime = queueMaxNum - startTime;

            MSGQueueItemData itemData = new MSGQueueItemData(MSGQueueType.BuildingTempQueue, 1, startTime, needTime);
            itemData.BuildingQueuePosIndex = int.Parse(data.Value[0].getValueString()); //队列位置
            //找到对饮建筑
            for (int t = 0; t < buildUpgradeItemDataList.Count; t++)
            {
                if (buildUpgradeItemDataList[t].BuildingQueuePosIndex == itemData.BuildingQueuePosIndex)
                {
                    itemData.mLinkedUpgradeItemdata = buildUpgradeItemDataList[t];
                }
            }
            num++;
            AddToMSGQueue(itemData);
        }
        // The temp-queue red point is turned on only when the array held no entries.
        BuildingManager.Inst.NeedShowCityQueueTempQueueRedPoint = num > 0 ? false : true;
    }

    /// <summary>
    /// Handles a single temp-queue change; the array layout matches one element of ParseTempQueue's
    /// input.
    /// </summary>
    public void OnReceiveAddTempQueueNotice(ErlArray _Data)
    {
        //临时队列状态改变
        //kv2(0=队列位置,1=已经生产时间,2=队列结束时间).
        int queuePosIndex = int.Parse(_Data.Value[0].getValueString());   //队列位置
        int startTIme = int.Parse(_Data.Value[1].getValueString());   //开始时间
        int endTime = int.Parse(_Data.Value[2].getValueString());   //结束时间
        // Duration is end minus start, e.g. start 200 and end 500 give 300.
        int needTime = endTime - startTIme;

        MSGQueueItemData itemdata = new MSGQueueItemData(MSGQueueType.BuildingTempQueue, queuePosIndex, startTIme, needTime);
        itemdata.BuildingQueuePosIndex = queuePosIndex;

        Inst.AddToMSGQueue(itemdata);
        BuildingManager.Inst.NeedShowCityQueueTempQueueRedPoint = false;
    }
    #endregion
    /// <summary>
    /// Advances every entry by the clock; entries with NeedTime below zero are finished or frozen
    /// and are skipped.
    /// </summary>
    private void OnTimer()
    {
        // Uses one second less than the clock; e.g. StartTime 100, NeedTime 30 and clock 131 give
        // spent 30 and left 0, so the entry finishes on that tick.
        currentTime = TimeKit.GetSecondTime() - 1;
        //循环里面添加项目会引起异常,关键类问题！！！
        curTimeDicKeyList = new List<MSGQueueType>(m_MSGDic.Keys);

        curDicCount = curTimeDicKeyList.Count;
        for (int i = 0; i < curDicCount; i++)
        {
            curTimerMsgType = curTimeDicKeyList[i];
            curTimerMsgDataList = m_MSGDic[curTimerMsgType];
            //循环里面添加项目会引起异常,关键类问题！！！
            for (int j = curTimerMsgDataList.Count - 1; j >= 0; j--)
            {
                curTimerMsgData = curTimerMsgDataList[j];
                if (curTimerMsgData.NeedTime >= 0)
                {
                    if (curTimerMsgData.StartTime == -1)
                    {
                        Log.Warning("StartTime==-1:" + curTimerMsgData.QueueType + "-" + curTimerMsgData.SID);
                    }
                    curTimerMsgData.SpendTime = currentTime - curTimerMsgData.StartTime;
                    curTimerMsgData.LeftTime = curTimerMsgData.NeedTime - curTimerMsgData.SpendTime;

                    // HasDispatchVipGet makes this event fire at most once per entry.
                    if (!curTimerMsgData.HasDispatchVipGet && curTimerMsgData.LeftTime <= this.mVipCanFreeSpeedTime)
                    {
                        curTimerMsgData.HasDispatchVipGet = true;
                        Main.Inst.GlobalEvent.DispatchEvent(eName.ReachVipCanFreeSpeedTime, curTimerMsgData.QueueType, curTimerMsgData.SID, curTimerMsgData.Arg);
                    }

                    if (curTimerMsgData.LeftTime <= 0)
                    {
                        // Fires once per entry: afterwards the entry is either removed or its
                        // NeedTime is set to -1, which excludes it from later ticks.
                        Main.Inst.GlobalEvent.DispatchEvent(MSGQueueState.QueueTimerOver, curTimerMsgData.QueueType, curTimerMsgData.SID, curTimerMsgData.Arg);

                        if (curTimerMsgData.FinishIsNeedMove)
                        {
                            RemoveFromMSGQueue(curTimerMsgData, _IsTimerRemove: true);
                        }
                        else
                        {
                            curTimerMsgData.NeedTime = -1;
                        }

                        // Runs after removal or freezing, so code inside TimeOverDo no longer
                        // finds a removed entry in the queue.
                        if (curTimerMsgData.TimeOverDo != null)
                        {
                            curTimerMsgData.TimeOverDo();
                        }
                    }
                }
            }
        }
    }
    #region 获取队列信息
    /// <summary>
    /// Searches from the end, so the most recently added entry with that SID is returned; null if
    /// none.
    /// </summary>
    public MSGQueueItemData GetMSGQueue(long _SID, MSGQueueType _Type)
    {
        List<MSGQueueItemData> queueItemDataList = GetMSGQueueListByType(_Type);
        for (int j = queueItemDataList.Count - 1; j >= 0; j--)
        {
            if (queueItemDataList[j].SID == _SID)
            {
                return queueItemDataList[j];
            }
        }
        return null;
    }
    /// <summary>
    /// Looks up the local player's own army entry by army SID.
    /// </summary>
    public MSGQueueItemData GetMSGQueueForMineArmyData(int gid)
    {
        return GetMSGQueueForArmyData(gid, MSGQueueType.Formation, PlayerModel.Inst.Uid);
    }
    public MSGQueueItemData GetMSGQueueForOtherArmyData(int gid, string roleUid = null)
    {
        return GetMSGQueueForArmyData(gid, MSGQueueType.OtherArmyState, roleUid);
    }
    /// <summary>
    /// Matches only entries whose Arg is MapArmyData with the same user uid and army SID; a null
    /// roleUid only matches armies whose userUid is null.
    /// </summary>
    public MSGQueueItemData GetMSGQueueForArmyData(int gid, MSGQueueType _Type, string roleUid = null)
    {
        List<MSGQueueItemData> queueItemDataList = GetMSGQueueListByType(_Type);
        for (int j = 0; j < queueItemDataList.Count; j++)
        {
            MapArmyData armyData = queueItemDataList[j].Arg as MapArmyData;
            if (armyData == null || armyData.userUid != roleUid || armyData.armySid != gid)
            {
                continue;
            }
            return queueItemDataList[j];
        }
        return null;
    }

    /// <summary>
    /// Calls Equals on each entry's Arg, so every entry in that list needs a non-null Arg.
    /// </summary>
    public MSGQueueItemData GetMSGQueue(MSGQueueType _Type, object arg)
    {
        List<MSGQueueItemData> queueItemDataList = GetMSGQueueListByType(_Type);
        for (int j = queueItemDataList.Count - 1; j >= 0; j--)
        {
            if (queueItemDataList[j].Arg.Equals(arg))
            {
                return queueItemDataList[j];
            }
        }
        return null;
    }


    /// <summary>
    /// Returns the live list when the type exists; otherwise a new empty list that is not stored,
    /// so adding to it registers nothing.
    /// </summary>
    public List<MSGQueueItemData> GetMSGQueueListByType(MSGQueueType _queueType)
    {
        List<MSGQueueItemData> queueItemDataList = null;
        if (m_MSGDic.TryGetValue(_queueType, out queueItemDataList))
        {
            return queueItemDataList;
        }
        return new List<MSGQueueItemData>();
    }
    /// <summary>
    /// Returns 0 both when the entry is missing and when it has no time left.
    /// </summary>
    public int GetMsgQueueDataLeftTime(MSGQueueType _type, long sid)
    {
        MSGQueueItemData itemData = GetMSGQueue(sid, _type);
        if (itemData != null)
        {
            return itemData.LeftTime;
        }
        return 0;
    }
    #endregion

    #region 增删改数据集
    /// <summary>
    /// 将数据加到队列里
    /// </summary>
    /// <param name="_ItemData"></param>
    public void AddToMSGQueue(MSGQueueItemData _ItemData)
    {
        // Drops the item when an entry with the same SID and type exists whose Arg is null or
        // equals this Arg; an existing null-Arg entry therefore blocks any new entry with that
        // SID.
        if (IsInMSGQueue(_ItemData.SID, _ItemData.QueueType, _ItemData.Arg))
        {
            return;
        }

        // Time fields use the unshifted clock here, so they can read one second more spent than
        // OnTimer's next computation.
        int currentTime = TimeKit.GetSecondTime();

        _ItemData.SpendTime = currentTime - _ItemData.StartTime;
        _ItemData.LeftTime = _ItemData.NeedTime - _ItemData.SpendTime;
        if (!m_MSGDic.ContainsKey(_ItemData.QueueType))
        {
            m_MSGDic[_ItemData.QueueType] = new List<MSGQueueItemData>();
        }
        m_MSGDic[_ItemData.QueueType].Add(_ItemData);

        // Schedules the local push before broadcasting so listeners see a fully registered entry.
        SDKPushTips(_ItemData);

        YKApplication.Instance.GlobalEvent.DispatchEvent(MSGQueueState.QueueChange, _ItemData.QueueType, _ItemData.SID, _ItemData.Arg);
    }

    /// <summary>
    /// Only four types schedule a push; for any other type nothing is sent and the initial push
    /// type and empty text are unused.
    /// </summary>
    private void SDKPushTips(MSGQueueItemData _ItemData)
    {
        MSGQueueType _type = _ItemData.QueueType;
        PushType pushType = PushType.PUSH_ALL_MAX;
        string content = "";
        switch (_type)
        {
            case MSGQueueType.BuildingUpgrade:
                BuildingItemData model = BuildingManager.Inst.GetMatchBuildingModel(_ItemData.SID);
                pushType = PushType.PUSH_BUILD_COMPLETE;
                // Text uses the next level, e.g. a building at LV4 is announced as reaching 5;
                // fire time is start plus duration and the push id is the SID cast to int.
                content = Lang.get("MSGQueue_SDKPUSHTip1", new object[] { PlayerModel.Inst.Nickname, model.LV + 1, model.GetName() });
                LocalPushModel.Inst.SendLocalPush(pushType, content, _ItemData.StartTime + _ItemData.NeedTime, (int)_ItemData.SID);
                break;
            case MSGQueueType.StrategyAcademy:
                pushType = PushType.PUSH_JICE_COMPLETE;
                content = Lang.get("MSGQueue_SDKPUSHTip1",
                    PlayerModel.Inst.Nickname,
                    StrategyModel.Instance.GetLevel(_ItemData.SID) + 1,
                    StrategyModel.Instance.GetConfig(_ItemData.SID).name);
                LocalPushModel.Inst.SendLocalPush(pushType, content, _ItemData.StartTime + _ItemData.NeedTime, (int)_ItemData.SID);
                break;
            case MSGQueueType.Technology:
                pushType = PushType.PUSH_KEJI_COMPLETE;
                content = Lang.get("MSGQueue_SDKPUSHTip1",
                    PlayerModel.Inst.Nickname,
                    TechnologyModel.Instance.GetLevel(_ItemData.SID) + 1,
                    TechnologyModel.Instance.GetConfig(_ItemData.SID).name);
                LocalPushModel.Inst.SendLocalPush(pushType, content, _ItemData.StartTime + _ItemData.NeedTime, (int)_ItemData.SID);
                break;
            case MSGQueueType.Armoury:
                pushType = PushType.PUSH_JUN_XIE_COMPLETE;
                content = Lang.get("MSGQueue_SDKPUSHTip1",
                    PlayerModel.Inst.Nickname,
                    ArmamentModel.Instance.GetLevel(_ItemData.SID) + 1,
                    ArmamentModel.Instance.GetConfig(_ItemData.SID).name);
                LocalPushModel.Inst.SendLocalPush(pushType, content, _ItemData.StartTime + _ItemData.NeedTime, (int)_ItemData.SID);
                break;
        }
    }

    /// <summary>
    /// 更新数据集
    /// </summary>
    /// <param name="_Type"></param>
    /// <param name="arg"></param>
    /// <param name="_ItemData"></param>
    /// <returns></returns>
    [Obsolete("数据结构待优化合并", false)]
    public bool UpdateMSGQueueData(MSGQueueType _Type, object arg, MSGQueueItemData _ItemData)
    {
        List<MSGQueueItemData> queueItemDataList = GetMSGQueueListByType(_Type);
        int currentTime = TimeKit.GetSecondTime();
        for (int j = queueItemDataList.Count - 1; j >= 0; j--)  //从尾巴回去
        {
            MSGQueueItemData itemData = queueItemDataList[j];
            if (itemData.QueueType == _Type)
            {
                if (itemData.Arg == null || (itemData.Arg != null && itemData.Arg.Equals(arg)))
                {
                    // Time fields of the replacement are computed from the clock at the moment of
                    // replacement.
                    _ItemData.SpendTime = currentTime - _ItemData.StartTime;
                    _ItemData.LeftTime = _ItemData.NeedTime - _ItemData.SpendTime;
                    queueItemDataList[j] = _ItemData;
                    Main.Inst.GlobalEvent.DispatchEvent(MSGQueueState.QueueChange, _ItemData.QueueType, _ItemData.SID, _ItemData.Arg);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Passing an int or long third argument selects this overload over the object one, since the
    /// conversion to long is the better match in C#.
    /// </summary>
    [Obsolete("数据结构待优化合并", false)]
    public bool UpdateMSGQueueData(MSGQueueType _Type, long sid, MSGQueueItemData _ItemData)
    {
        List<MSGQueueItemData> queueItemDataList = GetMSGQueueListByType(_Type);
        int currentTime = TimeKit.GetSecondTime();
        for (int j = queueItemDataList.Count - 1; j >= 0; j--)
        {
            MSGQueueItemData itemData = queueItemDataList[j];
            // Matches by SID only; the replacement takes that list slot.
            if (itemData.QueueType == _Type && itemData.SID == sid)
            {
                _ItemData.SpendTime = currentTime - _ItemData.StartTime;
                _ItemData.LeftTime = _ItemData.NeedTime - _ItemData.SpendTime;
                queueItemDataList[j] = _ItemData;
                Main.Inst.GlobalEvent.DispatchEvent(MSGQueueState.QueueChange, _ItemData.QueueType, _ItemData.SID, _ItemData.Arg);
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 从队列删除数据
    /// </summary>
    /// <param name="_SID"></param>
    /// <param name="_Type"></param>
    public void RemoveFromMSGQueue(long _SID, MSGQueueType _Type)
    {
        List<MSGQueueItemData> queueItemDataList = GetMSGQueueListByType(_Type);

        for (int j = queueItemDataList.Count - 1; j >= 0; j--)
        {
            if (queueItemDataList[j].SID == _SID)
            {
                RemoveFromMSGQueue(queueItemDataList[j]);     //删除双份统一用这个
            }
        }
    }
    /// <summary>
    /// Chooses the own-army list when playerUid's string form equals the local uid, otherwise the
    /// other-army list, then removes every entry whose MapArmyData has this army SID.
    /// </summary>
    public void RemoveFromMSGQueue(int gid, long playerUid)
    {
        List<MSGQueueItemData> queueItemDataList = new List<MSGQueueItemData>();
        if (playerUid.ToString() == PlayerModel.Inst.Uid)
        {
            queueItemDataList = GetMSGQueueListByType(MSGQueueType.Formation);
        }
        else
        {
            queueItemDataList = GetMSGQueueListByType(MSGQueueType.OtherArmyState);
        }
        for (int j = queueItemDataList.Count - 1; j >= 0; j--)
        {
            MapArmyData armyData = queueItemDataList[j].Arg as MapArmyData;
            if (armyData != null && armyData.armySid == gid)
            {
                RemoveFromMSGQueue(queueItemDataList[j]);     //删除双份统一用这个
            }
        }
    }
    /// <summary>
    /// arg must not be null because Equals is called on it.
    /// </summary>
    public void RemoveFromMSGQueue(MSGQueueType _Type, object arg)
    {
        List<MSGQueueItemData> queueItemDataList = GetMSGQueueListByType(_Type);
        for (int j = queueItemDataList.Count - 1; j >= 0; j--)
        {
            if (arg.Equals(queueItemDataList[j].Arg))
            {
                RemoveFromMSGQueue(queueItemDataList[j]);     //删除双份统一用这个
            }
        }
    }
    /// <summary>
    /// Central removal; the overloads above all funnel into this one.
    /// </summary>
    public void RemoveFromMSGQueue(MSGQueueItemData _Data, bool _IsTimerRemove = false)
    {
        if (!m_MSGDic.ContainsKey(_Data.QueueType))
        {
            return;
        }
        // For army types, the first entry whose Arg equals the given Arg is removed together with
        // the given object; when none match, nothing is removed but the cleanup and events below
        // still run.
        if (_Data.QueueType == MSGQueueType.Formation || _Data.QueueType == MSGQueueType.OtherArmyState)
        {
            MSGQueueItemData itemData = m_MSGDic[_Data.QueueType].Find((MSGQueueItemData v) =>
            {
                return v.Arg.Equals(_Data.Arg);
            });
            if (itemData != null)
            {
                m_MSGDic[_Data.QueueType].Remove(itemData);
                m_MSGDic[_Data.QueueType].Remove(_Data);
            }
        }
        else
        {
            // List.Remove uses the item's Equals, so another instance equal to it can be removed
            // in its place.
            m_MSGDic[_Data.QueueType].Remove(_Data);
        }


        // These steps run whenever the type key exists, even if no entry was actually removed.
        RemoveMySelfHasAskedSociatyHelp(_Data.QueueType, _Data.SID);
        CancleSDKPushTips(_Data);
        // Both events carry whether the removal came from the timer, so listeners can tell expiry
        // from cancellation.
        YKApplication.Instance.GlobalEvent.DispatchEvent(MSGQueueState.QueueChange, _Data.QueueType, _Data.SID, _Data.Arg, _IsTimerRemove);
        YKApplication.Instance.GlobalEvent.DispatchEvent(MSGQueueState.QueueDel, _Data.QueueType, _Data.SID, _Data.Arg, _IsTimerRemove);  //魔改一下 带参数
    }

    private void RemoveMySelfHasAskedSociatyHelp(MSGQueueType _queueType, long _FunctionSID)
    {
        SociatySupportModel.Inst.RemoveMySelfHasAskedSupportData((int)_queueType, (int)_FunctionSID);
    }

    /// <summary>
    /// Cancels the push using the same int SID id used when it was scheduled in SDKPushTips.
    /// </summary>
    private void CancleSDKPushTips(MSGQueueItemData _ItemData)
    {
        switch (_ItemData.QueueType)
        {
            case MSGQueueType.BuildingUpgrade:
                LocalPushModel.Inst.CleanLocalPush((int)_ItemData.SID);
                break;
            case MSGQueueType.StrategyAcademy:
                LocalPushModel.Inst.CleanLocalPush((int)_ItemData.SID);
                break;
            case MSGQueueType.Technology:
                LocalPushModel.Inst.CleanLocalPush((int)_ItemData.SID);
                break;
            case MSGQueueType.Armoury:
                LocalPushModel.Inst.CleanLocalPush((int)_ItemData.SID);
                break;
        }
    }
    /// <summary>
    /// 在队列里移出某个队列中的所有数据
    /// </summary>
    /// <param name="_Type"></param>
    public void RemoveAllDataFromMSGQueueType(MSGQueueType _Type)
    {
        List<MSGQueueItemData> queueItemDataList = GetMSGQueueListByType(_Type);
        // Iterates backwards because each removal shrinks the same live list.
        for (int j = queueItemDataList.Count - 1; j >= 0; j--)  //从尾巴回去
        {
            RemoveFromMSGQueue(queueItemDataList[j]);                 //删除双份统一用这个
        }
    }
    #endregion

    #region 队列状态相关
    /// <summary>
    /// 是否在队列中
    /// </summary>
    /// <param name="_SID"></param>
    /// <param name="_Type"></param>
    /// <returns></returns>
    public bool IsInMSGQueue(long _SID, MSGQueueType _Type, object arg = null)
    {
        List<MSGQueueItemData> queueItemDataList = GetMSGQueueListByType(_Type);

        for (int j = queueItemDataList.Count - 1; j >= 0; j--)
        {
            MSGQueueItemData itemData = queueItemDataList[j];
            if (_SID == itemData.SID && itemData.QueueType == _Type)
            {
                if (itemData.Arg == null || (itemData.Arg != null && itemData.Arg.Equals(arg)))
                {
                    return true;
                }
            }
        }
        return false;
    }
    #endregion


    public void OnDestroy()
    {
    }


    /// <summary>
    /// 取消队列工作   通用方法！！！！！！！！！
    /// 所有取消队列请统一使用这个方法！！！！！！
    /// </summary>
    /// <param name="_queueType"></param>
    /// <param name="_FunctionSID"></param>
    /// <param name="_BuildingAreaSID"></param>
    /// <param name="_CallBack"></param>
    public void CancleQueue(MSGQueueType _queueType, long _FunctionSID, long _BuildingAreaSID = -1, CallBack _CallBack = null)
    {
        GameNetBase.getNet<BuildingNet>().CancleQueue((int)_queueType, _FunctionSID, delegate (object _ReturnAward)
        {
            ErlArray resultArr = _ReturnAward as ErlArray;
            // Awards are parsed from the response with ParseAward(resultArr, 2); the award window
            // opens only for a non-empty list.
            List<AwardData> awardList = PlayerModel.Inst.ParseAward(resultArr, 2);
            if (awardList != null && awardList.Count > 0)
            {
                GetAwardManager.Instance.ShowGetAwardWindow(awardList);
            }
            RemoveFromMSGQueue(_FunctionSID, _queueType);
            if (_CallBack != null)
            {
                _CallBack();
            }
        });
    }

    /// <summary>
    /// Stops the tick and drops the singleton; a later Inst access yields a new manager that needs
    /// Init again.
    /// </summary>
    public void Dispose()
    {
        m_MSGDic.Clear();
        TimerManager.RemoveTimer(OnTimer);
        mInst = null;
    }

    public int GetUpgradeBuildingNum()
    {
        return GetUpgradeBuildingList().Count;
    }

    /// <summary>
    /// Returns the live BuildingUpgrade list when present, otherwise a new empty one.
    /// </summary>
    public List<MSGQueueItemData> GetUpgradeBuildingList()
    {
        List<MSGQueueItemData> upgradeList = new List<MSGQueueItemData>();
        if (m_MSGDic.ContainsKey(MSGQueueType.BuildingUpgrade))
        {
            upgradeList = m_MSGDic[MSGQueueType.BuildingUpgrade];
        }
        return upgradeList;
    }

    /// <summary>
    /// 获取内政空闲队列数
    /// </summary>
    /// <param name="_Type"></param>
    /// <returns></returns>
    public int GetIdleQueueCountBy(MSGQueueShowType _Type)
    {
        int idleQueueCount = 0;
        switch (_Type)
        {
            case MSGQueueShowType.InternalAffairs:
                // Building slots count only while some building can still be upgraded.
                idleQueueCount = GetTechnologyIdleQueueCount() + GetInternalAffairIdleQueueCount();
                if (!BuildingManager.Inst.IsAllBuildingReachMaxLevel())
                {
                    idleQueueCount += GetBuildingUpgradeIdleQueueCount();
                }
                break;
            case MSGQueueShowType.Others:
                idleQueueCount = GetOtherIdleQueueCount();
                break;
            case MSGQueueShowType.Formation:
                idleQueueCount = GetFormationIdleQueueCount();
                break;
        }
        return idleQueueCount;
    }

    /// <summary>
    /// Counts one free slot when the building is unlocked and no Technology entry exists.
    /// </summary>
    private int GetTechnologyIdleQueueCount()
    {
        List<MSGQueueItemData> techQueue = GetMSGQueueListByType(MSGQueueType.Technology);
        BuildingItemData technoloyModel = BuildingManager.Inst.GetMatchBuildingModel(32201L);
        if (technoloyModel.IsUnLock() && techQueue.Count == 0)
        {
            return 1;
        }
        return 0;
    }

    private int GetInternalAffairIdleQueueCount()
    {
        List<MSGQueueItemData> internalAffairQueue = Inst.GetMSGQueueListByType(MSGQueueType.InternalAffair);
        LordMansionItemData model = BuildingManager.Inst.GetMatchBuildingModel<LordMansionItemData>(BuildingSID.LordMansion);
        // Counts one free slot when no InternalAffair entry exists and the mansion model reports
        // it can implement.
        if (internalAffairQueue.Count == 0 && model.IsCanImplement())
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Max slots minus queued entries, e.g. 2 slots with 1 running give 1; it turns negative if
    /// more entries than slots exist.
    /// </summary>
    public int GetBuildingUpgradeIdleQueueCount()
    {
        List<MSGQueueItemData> queue = Inst.GetMSGQueueListByType(MSGQueueType.BuildingUpgrade);
        int maxQueueCount = BuildingManager.Inst.GetBuildingUpgradeQueueCount();
        return maxQueueCount - queue.Count;
    }

    private int GetOtherIdleQueueCount()
    {
        int idleQueueCount = 0;
        List<MSGQueueType> queueTypeList = GetOthersShowType();
        for (int i = 0; i < queueTypeList.Count; i++)
        {
            List<MSGQueueItemData> upgradeQueue = GetMSGQueueListByType(queueTypeList[i]);
            // The queue type value is cast and used as the building SID for the unlock check.
            BuildingItemData model = BuildingManager.Inst.GetMatchBuildingModel((long)queueTypeList[i]);
            if (model.IsUnLock() && upgradeQueue.Count == 0)
            {
                idleQueueCount++;
            }
        }
        return idleQueueCount;
    }

    /// <summary>
    /// Technology is not in this list, so it is counted only under InternalAffairs.
    /// </summary>
    private List<MSGQueueType> GetOthersShowType()
    {
        List<MSGQueueType> queueList = new List<MSGQueueType>();
        queueList.Add(MSGQueueType.Barrack);
        queueList.Add(MSGQueueType.Invalides);
        queueList.Add(MSGQueueType.DefensiveWall);
        queueList.Add(MSGQueueType.StrategyAcademy);
        queueList.Add(MSGQueueType.Armoury);
        return queueList;
    }

    /// <summary>
    /// Locked formations and the Collect_Def, NotEdited or unlisted states add 0; Idle adds 1.
    /// </summary>
    private int GetFormationIdleQueueCount()
    {
        int idleQueueCount = 0;
        List<FormationData> formationList = new List<FormationData>(FormationManager.Instance.FormationDic.Values);
        for (int i = 0; i < formationList.Count; i++)
        {
            FormationData formationData = formationList[i];
            if (formationData.IsLocked())
            {
                idleQueueCount += 0;
                continue;
            }
            switch (formationData.CurrentState)
            {
                case FormationState.Collect_Def:
                    break;
                case FormationState.NotEdited:
                    break;
                case FormationState.Idle:
                    idleQueueCount += 1;
                    break;
                // The moving and stationed states below add 1 only when no Formation queue entry
                // with this formation's id exists.
                case FormationState.March:
                    MSGQueueItemData itemData = Inst.GetMSGQueue(formationData.id, MSGQueueType.Formation);
                    if (itemData == null)
                    {
                        idleQueueCount += 1;
                    }
                    else
                    {
                        idleQueueCount += 0;
                    }
                    break;
                case FormationState.HelpDefense:
                case FormationState.Mapcity_Defense:
                case FormationState.Map_Explore:
                    itemData = Inst.GetMSGQueue(formationData.id, MSGQueueType.Formation);
                    if (itemData == null)
                    {
                        idleQueueCount += 1;
                    }
                    else
                    {
                        idleQueueCount += 0;
                    }
                    break;
                case FormationState.March_GoBack:
                    itemData = Inst.GetMSGQueue(formationData.id, MSGQueueType.Formation);
                    if (itemData == null)
                    {
                        idleQueueCount += 1;
                    }
                    else
                    {
                        idleQueueCount += 0;
                    }
                    break;
                case FormationState.Collect:
                    itemData = Inst.GetMSGQueue(formationData.id, MSGQueueType.Formation);
                    if (itemData == null)
                    {
                        idleQueueCount += 1;
                    }
                    else
                    {
                        idleQueueCount += 0;
                    }
                    break;
                default:
                    continue;
            }
        }
        return idleQueueCount;
    }
}
