using static Def;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;

public class CityEarlyWarningModel : ModelBase
{

    /// <summary>
    /// Lazily created on first access to Inst; Dispose sets it back to null so the next access
    /// builds a fresh model that registers its event handler again.
    /// </summary>
    private static CityEarlyWarningModel instance;
    public static CityEarlyWarningModel Inst
    {
        get
        {
            if (instance == null)
            {
                instance = new CityEarlyWarningModel();
            }
            return instance;
        }
    }

    //军队数据 和 信息数据 对应 集合
    public Dictionary<MapArmyData, OtherPlayerInfoData> armyDic = null; 

    /// <summary>
    /// Unlike armyDic this starts empty rather than null, so the methods that read only this
    /// dictionary need no null check.
    /// </summary>
    public Dictionary<MapArmyData, OtherPlayerInfoData> OtherServerArmyDic = new Dictionary<MapArmyData, OtherPlayerInfoData>();


    //显示 状态
    /// <summary>
    ///  参考 CityEarlyWarningWindow.ShowState
    /// </summary>
    public CityEarlyWarningWindow.ShowState showState;



    
    /// <summary>
    /// Private so instances come only through Inst, which keeps to one registration of
    /// UpdateOtherNeedDic on the global queue-change event until Dispose removes it.
    /// </summary>
    private CityEarlyWarningModel()
    {
        YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, UpdateOtherNeedDic);

    }


    /// <summary>
    /// 更新 数据集合
    /// </summary>
    public void UpdateNeedDic()
    {
        // A new dictionary is built and swapped in, so armies no longer in the queue drop out.
        // Info already fetched for an army that is still present is carried over through
        // MapArmyData key equality. New armies get null info until HandlerServer fills them.
        Dictionary<MapArmyData, OtherPlayerInfoData> dc = new Dictionary<MapArmyData, OtherPlayerInfoData>();
        var arr = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.OtherArmyState);
        for (int i = 0; i < arr.Count; i++)
        {
            MapArmyData data = arr[i].Arg as MapArmyData;

            if (data.IsArmyGoForMe)
            {
                if (armyDic != null && armyDic.ContainsKey(data))
                {
                    dc[data] = armyDic[data];
                }
                else
                {
                    dc[data] = null;
                }
            }
        }
        armyDic = dc;
    }


    /// <summary>
    /// 更新 其他服务器数据集合
    /// </summary>
    public void UpdateOtherNeedDic(params object[] _Args)
    {
        // When called as an event handler, the first argument is the queue type that changed, and
        // any other type is ignored. When called with no arguments, as HandlerOtherServer does,
        // the rebuild always runs.
        if (_Args != null && _Args.Length > 0)
        {
            var type = (MSGQueueType)_Args[0];
            if (MSGQueueType.OtherArmyState != type)
            {
                return;
            }
        }

        Dictionary<MapArmyData, OtherPlayerInfoData> dc = new Dictionary<MapArmyData, OtherPlayerInfoData>();
        var arr = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.OtherServerOtherArmyState);
        for (int i = 0; i < arr.Count; i++) {
            MapArmyData data = arr[i].Arg as MapArmyData;
            // Only marching armies are kept; as in UpdateNeedDic, known info is carried over and
            // newcomers get null. Add throws if the queue holds two entries equal as MapArmyData
            // keys.
            if (data.State == FormationState.March)
            {
                if (OtherServerArmyDic.ContainsKey(data))
                {
                    dc.Add(data, OtherServerArmyDic[data]);
                }
                else {
                    dc.Add(data, null);
                }
            }
        }

        OtherServerArmyDic = dc;
    }


    /// <summary>
    /// 军队是否 对我军(城) 行动
    /// </summary>
    /// <returns></returns>
    public bool IsArmyEndForMe(params object[] args)
    {
        // args[0] is the queue type and args[2] the army data; args[1] is not read. Only entries
        // from the other-army and own-formation queues can count as heading for the player.
        MSGQueueType type = (MSGQueueType)args[0];

        if (MSGQueueType.OtherArmyState!= type&&
            MSGQueueType.Formation != type)
        {
            return false;
        }

        MapArmyData mawd = args[2] as MapArmyData;
        return mawd.IsArmyEndForMe;
    }

    /// <summary>
    /// 军队是否在其他服务器
    /// </summary>
    /// <returns></returns>
    public bool IsOtherServerArmyEndForMe(params object[] args)
    {
        // The answer depends only on the queue type: any entry from the other-server army queue
        // counts.
        MSGQueueType type = (MSGQueueType)args[0];
        if (MSGQueueType.OtherServerOtherArmyState != type)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// 是否有朋友的军队
    /// </summary>
    /// <returns></returns>
    public bool HasFriendArmyEndForMe(params object[] args)
    {
        // Null means UpdateNeedDic has not run yet, which is treated the same as having no
        // incoming armies.
        if (armyDic == null)
        {
            return false;
        }
        var keys = new List<MapArmyData>(armyDic.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            // The flag passed to IsFriendArmyWithCross follows CrossBattleModel.Inst.IsInServer
            // for this server's armies; the other-server predicates pass the opposite value.
            if (CrossBattleModel.Inst.IsInServer)
            {
                if (keys[i].IsFriendArmyWithCross(true))
                    return true;
            }
            else
            {
                if (keys[i].IsFriendArmyWithCross(false))
                    return true;
            }
            
        }
        return false;
    }
	
	/// <summary>
    /// 是否有其他服务器朋友的军队
    /// </summary>
    /// <returns></returns>
    public bool HasOtherServerFriendArmyEndForMe(params object[] args)
    {
        var keys = new List<MapArmyData>(OtherServerArmyDic.Keys);
        for (int i = 0; i < keys.Count; i++)
		{
			// The flag is the inverse of the one used for armyDic: true when IsInServer is false,
			// false when it is true.
			if (CrossBattleModel.Inst.IsInServer)
            {
                if (keys[i].IsFriendArmyWithCross(false))
                    return true;
            }
            else
            {
                if (keys[i].IsFriendArmyWithCross(true))
                    return true;
            }
		}
        return false;
    }

    /// <summary>
    /// 是否有敌人的军队
    /// </summary>
    /// <returns></returns>
    public bool HasEnemyEndForMe(params object[] args) {

        // Returns true as soon as one tracked army is not friendly under the same cross-server
        // flag that HasFriendArmyEndForMe uses.
        if (armyDic == null) {
            return false;
        }
        var keys = new List<MapArmyData>(armyDic.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            if (CrossBattleModel.Inst.IsInServer)
            {
                if (!keys[i].IsFriendArmyWithCross(true))
                    return true;
            }
            else
            {
                if (!keys[i].IsFriendArmyWithCross(false))
                    return true;
            }
        }
        return false;
    }
	
	/// <summary>
    /// 是否有其他服务器的敌人的军队
    /// </summary>
    /// <returns></returns>
    public bool HasOtherServerEnemyEndForMe(params object[] args)
    {
        var keys = new List<MapArmyData>(OtherServerArmyDic.Keys);
        for (int i = 0; i < keys.Count; i++)
		{
			// Uses the inverted flag, as HasOtherServerFriendArmyEndForMe does; an empty
			// dictionary gives false.
			if (CrossBattleModel.Inst.IsInServer)
            {
                if (!keys[i].IsFriendArmyWithCross(false))
                    return true;
            }
            else
            {
                if (!keys[i].IsFriendArmyWithCross(true))
                    return true;
            }
		}
        return false;
    }

    /// <summary>
    /// 打开 防守窗口
    /// </summary>
    public void OpenDefArmyView()
    {
        // The window opens unless both sources are empty. A non-null but empty armyDic still lets
        // it open.
        if (armyDic == null && OtherServerArmyDic.Count <= 0)
        {
            return;
        }
        // Set before OpenUI so the window can read the mode as it opens.
        showState = CityEarlyWarningWindow.ShowState.Def;
        ShowWindowManager.Instance.OpenUI(eWindowType.CityEarlyWarningWindow);
    }

    /// <summary>
    /// 打开 打击窗口
    /// </summary>
    public void OpenAtkArmyView()
    {

        if (armyDic == null && OtherServerArmyDic.Count <=0)
        {
            return;
        }

        showState = CityEarlyWarningWindow.ShowState.Atk;
        ShowWindowManager.Instance.OpenUI(eWindowType.CityEarlyWarningWindow);
    }



    /// <summary>
    /// 资源地1  是否有  军队 正在采集
    /// </summary>
    /// <returns>The mine res1.</returns>
    public bool IsArmyTagetForMineRes1(MapArmyData _comparisonData)
    {
        // Own and friendly armies never count. Otherwise, the check looks for one of the player's
        // collecting formations whose destination matches the given army's destination or its
        // starting point.
        if (_comparisonData.IsMineArmy || _comparisonData.IsFriendArmy)
        {
            return false;
        }
        var arr = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Formation);
        MapArmyData dataTemp = null;
        for (int i = 0; i < arr.Count; i++)
        {
            dataTemp = arr[i].Arg as MapArmyData;
            if (dataTemp.State == FormationState.Collect)
            {
                if (_comparisonData.endPos.Equals(dataTemp.endPos) || 
                    _comparisonData.startPos.Equals(dataTemp.endPos))
                {
                    return true;
                }
            }

            
        }
        return false;
    }

    /// <summary>
    /// 我军是否 在 去 采集 该位置
    /// </summary>
    /// <returns></returns>
    public bool IsArmyGoForMineRes1(MapArmyData _comparisonData)
    {
        // Narrower than IsArmyTagetForMineRes1: the army must be marching, and only its
        // destination is compared with the destination of a collecting formation.
        if (_comparisonData.State != FormationState.March)
        {
            return false;
        }
        if (_comparisonData.IsMineArmy || _comparisonData.IsFriendArmy)
        {
            return false;
        }
        
       
        var arr = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.Formation);
        MapArmyData dataTemp = null;

        for (int i = 0; i < arr.Count; i++) {

            dataTemp = arr[i].Arg as MapArmyData;
            if (dataTemp.State == FormationState.Collect &&
                _comparisonData.endPos.Equals(dataTemp.endPos))
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Reply layout: each element is [startPos, entries]. Each entry holds state, icon id,
    /// nickname, country, group name, fight power and army id at indices 0 to 6. An entry is
    /// attached to the first armyDic key whose start position and army sid both match. Entries with
    /// no match are dropped.
    /// </summary>
    public void HandlerServer(ErlArray arr)
    {
        if (arr == null)
        {
            return;
        }

        for (int i = 0; i < arr.Value.Length; i++) {
            ErlArray data = arr.Value[i] as ErlArray;
            int startPosInt = GameUtils.Str2Int(data.Value [0].getValueString ());
            ErlArray data1 = data.Value [1] as ErlArray;

            for (int index = 0; index < data1.Value.Length; index++) {
                ErlArray data2 = data1.Value [index] as ErlArray;
                OtherPlayerInfoData info = new OtherPlayerInfoData();
                FormationServerState state = (FormationServerState)GameUtils.Str2Int(data2.Value[0].getValueString());
                info.iconid = GameUtils.Str2Int(data2.Value[1].getValueString());
                info.Nickname = data2.Value [2].getValueString();
                info.Country = (PlayerCountry)GameUtils.Str2Int(data2.Value [3].getValueString());
                info.armyGroupName = data2.Value [4].getValueString ();
                // The raw power is parsed as a long and stored as its display string, not as a
                // number.
                info.fightPower = GameUtils.ResCountToString(GameUtils.Str2Long(data2.Value [5].getValueString ()), false);

                var armyId = GameUtils.Str2Int(data2.Value [6].getValueString ());
                var armyKeys1 = new List<MapArmyData>(armyDic.Keys);
                for (int index1 = 0; index1 < armyKeys1.Count; index1++)
                {
                    MapArmyData tempData = armyKeys1[index1];
                    if (tempData.startPosInt == startPosInt && armyId == tempData.armySid)
                    {
                        // Assigning through the indexer while looping over the copied key list
                        // keeps the key set unchanged.
                        armyDic[tempData] = info;
                        break;
                    }
                }
            }
        }
    }


    public void HandlerOtherServer(ErlArray arr)
    {
        // Rebuilds OtherServerArmyDic first so the reply is matched against the armies now
        // marching; the rebuild runs even when the reply is null.
        UpdateOtherNeedDic();

        if (arr == null) {
            return;
        }

        for (int i = 0; i < arr.Value.Length; i++) {
            ErlArray data = arr.Value[i] as ErlArray;
            int startPosInt = GameUtils.Str2Int(data.Value[0].getValueString());
            ErlArray data1 = data.Value[1] as ErlArray;

            for (int index = 0; index < data1.Value.Length; index++) {
                ErlArray data2 = data1.Value[index] as ErlArray;
                OtherPlayerInfoData info = new OtherPlayerInfoData();
                FormationServerState state = (FormationServerState)GameUtils.Str2Int(data2.Value[0].getValueString());
                info.iconid = GameUtils.Str2Int(data2.Value[1].getValueString());
                info.Nickname = data2.Value[2].getValueString();
                info.Country = (PlayerCountry)GameUtils.Str2Int(data2.Value[3].getValueString());
                info.armyGroupName = data2.Value[4].getValueString();
                info.fightPower = GameUtils.ResCountToString(GameUtils.Str2Long(data2.Value[5].getValueString()), false);
                
                var armyId = GameUtils.Str2Int(data2.Value[6].getValueString());
                var keys = new List<MapArmyData>(OtherServerArmyDic.Keys);
                for (int p = 0; p < keys.Count; p++)
                {
                    MapArmyData tempData = keys[p];
                    // Matching works as in HandlerServer: the start position and army sid must
                    // both match, and only the first hit receives the info.
                    if (tempData.startPosInt == startPosInt && armyId == tempData.armySid)
                    {
                        OtherServerArmyDic[tempData] = info;
                        break;
                    }
                }
            }
        }
    }

    public override void Dispose()
    {
        base.Dispose();

        // Unsubscribes with the same handler that the constructor added; otherwise the disposed
        // instance would keep reacting to queue changes.
        YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, UpdateOtherNeedDic);
        instance  = null;
    }


}
