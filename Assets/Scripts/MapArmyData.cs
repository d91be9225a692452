/*
 * Holds the client-side state of one army on the world map and derives from it everything the map
 * UI needs. That covers its kind, its relation to the player, its speed and travel times, its
 * collection progress and the actions the player may take on it. Setting ServerState drives the
 * rest: armyType and State are derived from it, and Config and most checks follow from those.
 * Speed is kept as a base value plus a count of speed items, and RunSpeed is recomputed whenever
 * either changes. Collection figures come from collectAdditionList and collectCount, which
 * CalcNowCollectCount fetches from the server when they are missing. UseArmyFunction opens windows
 * and sends recall or speed-up requests, and their replies update the bag and this army.
 */
using UnityEngine;
using YoukiaCore;
using System.Collections.Generic;

public class MapArmyData
{
    /// <summary>
    /// Recomputed on every read from ServerState. Sociaty_Armament_March gives Sociaty_ChongChe,
    /// Spy_March and Spy_Goback give RoleSpy, Map_Event_Station_March gives YS_Army and
    /// Patrol_March gives Town_Patrol. Every other state counts as Role.
    /// </summary>
    public MapArmyData.ArmyType armyType
    {
        get
        {
            if (FormationServerState.Sociaty_Armament_March == ServerState)
            {
                return ArmyType.Sociaty_ChongChe;
            }
            if (FormationServerState.Spy_March == ServerState || FormationServerState.Spy_Goback == ServerState)
            {
                return ArmyType.RoleSpy;

            }
            if (FormationServerState.Map_Event_Station_March ==serverState)
            {
                return ArmyType.YS_Army;
            }
            if (FormationServerState.Patrol_March ==serverState)
            {
                return ArmyType.Town_Patrol;
            }
            return ArmyType.Role;
        }
    }

    /// <summary>
    /// The numeric values double as the MapArmyConfig ids that Config loads, so renumbering changes
    /// which config row is used.
    /// </summary>
    public enum ArmyType
    {
        Role=1,//人物
        /// <summary>
        /// 冲车
        /// </summary>
        Sociaty_ChongChe=2,
        RoleSpy=3,
        Town_Patrol=4,
        YS_Army = 5,
    }

    /// <summary>
    /// None means the attribute has not been worked out yet; ArmyAttribute computes a value on
    /// first read and caches it here.
    /// </summary>
    public enum ArmyAtrr
    {
        None,
        Fri,
        Mine,
        Ememy,
    }
    /// <summary>
    /// Cache behind ArmyAttribute. Setting it back to None makes the next read recompute the
    /// relation.
    /// </summary>
    public ArmyAtrr armyAttribute;
    public ArmyAtrr ArmyAttribute
    {
        get
        {
            if (armyAttribute != ArmyAtrr.None)
            {
                return armyAttribute;
            }

            // Ememy is the fallback when none of the checks below match.
            armyAttribute = ArmyAtrr.Ememy;
            // For Sociaty_ChongChe and Town_Patrol, userUid is compared with the player's own
            // sociaty uid, so the computed value is only Fri or Ememy for these kinds.
            if (armyType == ArmyType.Sociaty_ChongChe || armyType == ArmyType.Town_Patrol)
            {
                if (SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.GetMySociatyUid() == userUid)
                {
                    armyAttribute = ArmyAtrr.Fri;
                }
            }
            else
            {
                // Ownership is tested before IsFriendArmy, so the player's own army inside their
                // sociaty counts as Mine rather than Fri.
                if (IsMineArmy || IsMineSpyArmy)
                {
                    armyAttribute = ArmyAtrr.Mine;
                }
                else if (IsFriendArmy)
                {
                    armyAttribute = ArmyAtrr.Fri;
                }
            }
            return armyAttribute;
        }
        set
        {
            this.armyAttribute = value;
        }
    }

    private MapArmyConfig config;
    public MapArmyConfig Config
    {
        get
        {
            // The cached row is reloaded when armyType no longer matches its id. For example, a
            // change from Spy_March to Patrol_March moves the id from 3 to 4 and fetches the new
            // row.
            if (config == null || config.id != (int)armyType)
            {
                config = ConfigManager.Instance.GetConfigFromDic<MapArmyConfig>((int)armyType);
            }
            return config;
        }
    }
    public string userUid { get; set; }
    public string userName;
    public string fightValue;
    public int userIconid;
    public string GetIcon
    {
        get
        {
            return UserIconModel.Instance.GetIcon(userIconid);
        }
    }
    private FormationState state;
    public FormationState State
    {
        get
        {
            return state;
        }
    }
    private FormationServerState serverState;
    public FormationServerState ServerState
    {
        get
        {
            return serverState;
        }
        // This setter is the only place state is assigned, so State always mirrors the last
        // ServerState set.
        set
        {
            serverState = value;
            state = FormationManager.Instance.ServerStateToFormationState(ServerState);
        }
    }

    public MapInfoType startPosType;
    public MapInfoType endPosype;
    public long endPosInfo;
    public int bear;
    public int collectCount;
   

    private int fightingNum;
    public int FightingNum
    {
        get
        {
            // The stored count is kept but reads as 0 unless the army is in Collect,
            // Mapcity_Defense or HelpDefense.
            if (State != FormationState.Collect && State != FormationState.Mapcity_Defense && State != FormationState.HelpDefense)
            {
                return 0;
            }
            return fightingNum;
        }
        set
        {
            this.fightingNum = value;
        }
    }
    private int exploreAwardCount;
    public int ExploreAwardCount
    {
        get
        {
            // The stored count reads as 0 outside Map_Explore.
            if (State != FormationState.Map_Explore)
            {
                return 0;
            }
            return exploreAwardCount;
        }
        set
        {
            this.exploreAwardCount = value;
        }
    }
    /// <summary>
    /// Index 0 is the collection bonus used by CalcCollectCount. Null means the data has not been
    /// fetched, which makes CalcNowCollectCount request it.
    /// </summary>
    public List<float> collectAdditionList;

    public Vector2 startPos;
    public Vector2 endPos;

    private float baseSpeed;//实际速度要往上翻倍使用
    public int startTime;
    public int endTime;
    /// <summary>
    /// Overwritten by the BaseSpeed and UseSpeedItemCount setters as baseSpeed ×
    /// 2^UseSpeedItemCount.
    /// </summary>
    public float RunSpeed;

    private int useSpeedItemCount;
    /// <summary>
    /// Set while a GetMapResInfo request from CalcNowCollectCount is pending, which stops duplicate
    /// requests. It is cleared by the reply or by a 5-unit timer.
    /// </summary>
    private bool isSend = false;

    private int m_alreadyCollectedNum = 0;
    public int armySid { get; set; }

    public bool needPlaySound= true;


    /// <summary>
    /// Returns the first entry minus all later ones, for example [0.5, 0.1, 0.2] gives 0.2. A null
    /// list gives 0.
    /// </summary>
    public float collectBaseAddition()
    {
        if (collectAdditionList == null)
        {
            return 0;
        }
        float baseAdd = collectAdditionList[0];
        for (int i = 1; i < collectAdditionList.Count; i++)
        {
            baseAdd -= collectAdditionList[i];
        }
        return baseAdd;
    }

    /// <summary>
    /// Both setters recompute RunSpeed, so the order in which BaseSpeed and UseSpeedItemCount are
    /// assigned does not matter. For example, base 10 with 2 items gives 10 × 2² = 40.
    /// </summary>
    public float BaseSpeed
    {
        get
        {
            return baseSpeed;
        }
        set
        {
            baseSpeed = value;
            RunSpeed = baseSpeed * Mathf.Pow(2, UseSpeedItemCount);
        }
    }

    public int UseSpeedItemCount
    {
        get
        {
            return useSpeedItemCount;
        }
        set
        {
            useSpeedItemCount = value;
            RunSpeed = baseSpeed * Mathf.Pow(2, UseSpeedItemCount);
        }
    }

    /// <summary>
    /// Two armies are equal when runtime type, armyType, userUid and armySid all match.
    /// Sociaty_ChongChe armies also need the same startPos.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        // Exact runtime type comparison, so a subclass instance never equals a plain MapArmyData.
        if (!obj.GetType().Equals(this.GetType()))
        {
            return false;
        }

        MapArmyData item = null;
        item = (MapArmyData)obj;
        if (this.armyType != item.armyType)
        {
            return false;
        }

        if (this.armyType == ArmyType.Sociaty_ChongChe)
        {
            if(this.userUid==item.userUid )
            {
                if(this.armySid.Equals(item.armySid))
                {
                    return this.startPos.Equals(item.startPos);
                }
            }
            return false;
           
        }
        else
        {
            if (this.userUid == item.userUid)
            {
               return  this.armySid.Equals(item.armySid);
            }
            return false;
        }
    }

    /// <summary>
    /// Uses only userUid and armySid, both of which Equals requires, so equal objects share a hash.
    /// A null uid contributes 0.
    /// </summary>
    public override int GetHashCode()
    {
        return (userUid == null ? 0 : userUid.GetHashCode()) ^ armySid.GetHashCode();
    }

    public  int startPosInt
    {
        get
        {
            // Coordinates are truncated before packing, so (3.7, 5.2) packs the same as (3, 5).
            return MapUtils.UVToInt((int)startPos.x,(int)startPos.y);
        }
    }

    public  int endPosInt
    {
        get
        {
            return MapUtils.UVToInt((int)endPos.x, (int)endPos.y);
        }
    }

    public bool IsMineSpyArmy
    {
        get
        {
            // If both uids are null, the first test passes but the null check fails, so the army
            // is not treated as the player's.
            return this.userUid == PlayerModel.Inst.Uid
                && PlayerModel.Inst.Uid != null
                && armyType == ArmyType.RoleSpy;
        }
    }


    public bool IsMineArmy
    {
        get
        {
            return this.userUid == PlayerModel.Inst.Uid
                && PlayerModel.Inst.Uid != null
                && armyType == ArmyType.Role;
        }
    }

    public bool IsFriendArmy
    {
        get
        {
            // Without a sociaty nothing is friendly. Otherwise members of the allied sociaty and
            // of the player's own sociaty both count.
            if (!SociatySystemModel.Inst.HasSociaty())
            {
                return false;
            }

            if (SociatyAllyModel.Instance.IsMember(this.userUid))
            {
                return true;
            }
            SociatyMemberData data = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(this.userUid);
            return (data != null);
        }
    }

    /// <summary>
    /// When _isCross is true, alliance membership is ignored and only members of the player's own
    /// sociaty count.
    /// </summary>
    public bool IsFriendArmyWithCross(bool _isCross)
    {
        if (!SociatySystemModel.Inst.HasSociaty())
        {
            return false;
        }
        SociatyMemberData data = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(this.userUid);
        if (!_isCross && SociatyAllyModel.Instance.IsMember(this.userUid))
        {
            return true;
        }
        return (data != null);
    }

    public bool HasLine
    {
        get
        {
            // Only marching or returning armies have a route line, which the view and locate
            // actions depend on.
            return this.State == FormationState.March || this.State == FormationState.March_GoBack;
        }
    }

    public bool IsArmyGoForFriend
    {
        get
        {
            // For role_show targets, endPosInfo holds the target player's uid and is compared as a
            // string.
            if (endPosype == MapInfoType.role_show)
            {
                if (SociatySystemModel.Inst.HasSociaty())
                {
                    if (SociatySystemModel.Inst.MySociatyData.GetMemberByUid(this.endPosInfo.ToString()) != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
    public bool IsArmyGoForMineCity
    {
        get
        {
            if (endPosype != MapInfoType.role_show)
                return false;

            if (PlayerModel.Inst.Uid != this.endPosInfo.ToString())
                return false;

            if (this.State != FormationState.March)
                return false;

            // A city covers four tiles: its anchor, the tile below (y − 1), the tile to the right
            // and the diagonal. For example, a city at (10, 20) matches (10, 20), (10, 19), (11,
            // 20) and (11, 19).
            if (endPos == MapModel.Inst.myCityMapPos )//left up
                return true;

            if (endPos == MapModel.Inst.myCityMapPos + new Vector2(0,-1))//left down
                return true;

            if (endPos == MapModel.Inst.myCityMapPos + new Vector2(1,0))//right up
                return true;

            if (endPos == MapModel.Inst.myCityMapPos + new Vector2(1,-1))//right down
                return true;

            return false;
        }
    }

    public bool IsArmyGoForMineMapRes
    {
        get
        {
            if (endPosype != MapInfoType.resource2)
                return false;

            // Like the other GoFor checks, this counts only armies still in March toward the
            // target.
            if (this.State != FormationState.March)
                return false;

            return MapResCheckModel.Inst.IsMineMapRes(endPosInt);
        }
    }
    public bool IsArmyGoForMineMapRoleStation
    {
        get
        {
            if (this.endPosype != MapInfoType.RoleStation)
                return false;

            if (this.State != FormationState.March)
                return false;

            return MapRoleStationModel.Instance.HasArmyInRoleStation(this.endPosInt);
        }
    }
    public bool IsArmyGoForMineResBuilding
    {
        get
        {
            if (this.endPosype != MapInfoType.RoleResBuilding)
                return false;

            if (this.State != FormationState.March)
                return false;

            return MapRoleBuildingModel.Inst.CheckRoleBuildingByPos(this.endPosInt);
        }
    }

    public bool IsArmyGoForMe
    {
        get
        {
            // True if any of the five target checks holds. The CityEarlyWarningModel check
            // receives this army itself.
            return IsArmyGoForMineCity || IsArmyGoForMineMapRes || IsArmyGoForMineMapRoleStation ||
                CityEarlyWarningModel.Inst.IsArmyGoForMineRes1(this) || IsArmyGoForMineResBuilding;
        }
    }



    /// <summary>
    /// The End variants skip the State test, so returning or stationed armies whose route touches
    /// the player's targets also count.
    /// </summary>
    public bool IsArmyEndForrMineCity
    {
        get
        {
            return endPosype == MapInfoType.role_show && PlayerModel.Inst.Uid == this.endPosInfo.ToString();
        }
    }
    public bool IsArmyEndForMineMapRes
    {
        get
        {
            if (endPosype != MapInfoType.resource2)
                return false;

            // The start tile is checked too, so armies leaving the player's resource tile count as
            // well.
            return MapResCheckModel.Inst.IsMineMapRes(this.endPosInt) ||
                MapResCheckModel.Inst.IsMineMapRes(this.startPosInt);
        }
    }


    public bool IsArmyEndForMineMapRoleStation
    {
        get
        {
            if (this.endPosype != MapInfoType.RoleStation)
                return false;

            return PlayerModel.Inst.Uid == this.endPosInfo.ToString();
        }
    }

    public bool IsArmyEndForMineResBuilding
    {
        get
        {
            // No endPosype test here: either end lying on one of the player's buildings is enough.
            return MapRoleBuildingModel.Inst.CheckRoleBuildingByPos(this.startPosInt) ||
                MapRoleBuildingModel.Inst.CheckRoleBuildingByPos(this.endPosInt);
        }
    }

    public bool IsArmyEndForMe
    {
        get
        {
            return IsArmyEndForrMineCity || IsArmyEndForMineMapRes || IsArmyEndForMineMapRoleStation ||
                CityEarlyWarningModel.Inst.IsArmyTagetForMineRes1(this) || IsArmyEndForMineResBuilding;
        }
    }

      

    /// <summary>
    /// 实际距离
    /// </summary>
    public float MoveDistance
    {
        get
        {
            // MapNorSize is read on every access. The uv distance is scaled by it, so (0,0) to
            // (3,4) with size 10 gives 50.
            int size = GameUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.MapNorSize));
            float dis = Vector2.Distance(this.startPos, this.endPos) * size;//uv 点距离*像素距离

            return dis;
        }
    }
    public int NeedTime
    {
        get
        {
            // An endTime of -1 is passed through as -1; otherwise NeedTime is the span in the same
            // units as startTime and endTime.
            if (endTime == -1)
            {
                return -1;
            }
            return endTime - startTime;
        }
    }
    /// <summary>
    /// 没有加速道具的时间
    /// </summary>
    public int BaseNeedTime
    {
        get
        {
            // Truncated toward zero, so a distance of 50 at base speed 4 gives 12.
            return (int)(this.MoveDistance / this.baseSpeed);
        }
    }
    public MSGQueueType QueueType
    {
        get
        {
            // The player's own role army goes to the Formation queue and the player's own spy to
            // MapSpyQueue. Everything else goes to the shared other-army queue.
            if (IsMineArmy)
            {
                return MSGQueueType.Formation;
            }
            if (IsMineSpyArmy)
            {
                return MSGQueueType.MapSpyQueue;
            }
            return MSGQueueType.OtherArmyState;
        }
    }

    public MSGQueueType OtherQueueType
    {
        get
        {
            return MSGQueueType.OtherServerOtherArmyState;
        }
    }

    /// <summary>
    /// Arg carries this army, so code reading the queue later gets back this live object; the
    /// recall handler below depends on that.
    /// </summary>
    public MSGQueueItemData GetMSGQueueItemData()
    {
        MSGQueueItemData itemdata = new MSGQueueItemData();
        itemdata.SID = this.armySid;
        itemdata.DisplayTitle = GetFormantionStateName(this.State);
        itemdata.QueueType = QueueType;
        itemdata.StartTime = this.startTime;
        itemdata.NeedTime = this.NeedTime;
        itemdata.Arg = this;
        return itemdata;
    }

    /// <summary>
    /// Same as GetMSGQueueItemData except that the queue type is OtherServerOtherArmyState.
    /// </summary>
    public MSGQueueItemData GetOtherMSGQueueItemData()
    {
        MSGQueueItemData itemdata = new MSGQueueItemData();
        itemdata.SID = this.armySid;
        itemdata.DisplayTitle = GetFormantionStateName(this.State);
        itemdata.QueueType = OtherQueueType;
        itemdata.StartTime = this.startTime;
        itemdata.NeedTime = this.NeedTime;
        itemdata.Arg = this;
        return itemdata;
    }

    public string GetFormantionStateName(FormationState _state)
    {
        // The key is built from the numeric state, so a state value of 3 looks up
        // "Formation_State_3".
        return Lang.get("Formation_State_" + (int)_state);
    }

    public string ModelPath
    {
        get
        {
            return this.Config.modelPath;
        }
    }

    /// <summary>
    /// Answers through the callback and does nothing when it is null. It gives 0 for non-resource
    /// targets or armies not collecting. When the bonus list is missing, it sends one GetMapResInfo
    /// request, stores the list, bear and collectCount from the reply, then answers; calls made
    /// while that request is pending get 0.
    /// </summary>
    public void CalcNowCollectCount(int speedtime, CallBack<int> callback)
    {
        if (callback == null)
        {
            return;
        }
        if (MapInfoType.resource != endPosype)
        {
            callback(0);
            return;
        }

        if (State != FormationState.Collect)
        {
            callback(0);
            return;
        }

        if (collectAdditionList == null)
        {
            if (isSend)
            {
                callback(0);
                return;
            }

            isSend = true;
            // Clears isSend after 5 even if no reply arrives, so a later call can send the request
            // again.
            YoukiaCore.TimerManager.AddTimer(5, () =>
            {
                if (this == null)
                {
                    return;
                }
                isSend = false;
            });
            GameNetBase.getNet<MapNet>().GetMapResInfo(endPosInt.ToString(), (msg) =>
            {
                MapTileData data = msg as MapTileData;
                collectAdditionList = data.armyData.collectAdditionList;
                this.bear = data.armyData.bear;
                this.collectCount = data.armyData.collectCount;

                // The second output entry is the base rate, which CalcCollectCount divides by 3600
                // per unit of usetime.
                int baseOutPut = (int)(TileMapData.GetResConfig((int)endPosInfo).output[1]);
                callback(CalcCollectCount(speedtime, baseOutPut));
                isSend = false;
            });
             
        }
        else
        {
            int baseOutPut = (int)(TileMapData.GetResConfig((int)endPosInfo).output[1]);
            callback(CalcCollectCount(speedtime, baseOutPut));
        }
    }


    public int AlreadyCollectedNum
    {
        get
        {
            return m_alreadyCollectedNum;
        }
        set
        {
            m_alreadyCollectedNum = value;
        }
    }

    /// <summary>
    /// Synchronous counterpart of CalcNowCollectCount. It never sends a request and returns 0 while
    /// one is pending.
    /// </summary>
    public int GetNowCollectCount(int spendtime)
    {

        if (MapInfoType.resource != endPosype)
        {
            return 0;
        }

        if (State != FormationState.Collect)
        {
            return 0;
        }

        if (collectAdditionList == null)
        {
            if (isSend)
            {
                return 0;
            }
            int baseOutPut = (int)(TileMapData.GetResConfig((int)endPosInfo).output[1]);
            return CalcCollectCount(spendtime, baseOutPut);
        }
        else
        {
            int baseOutPut = (int)(TileMapData.GetResConfig((int)endPosInfo).output[1]);
            return CalcCollectCount(spendtime, baseOutPut);
        }
    }

 
    private int m_currentCount = 0;
    private float m_collectSpeed = 0;
    private int m_startCollectingTime = 0;
    private int m_duration = 0;
    /// <summary>
    /// The parameter baseSpeed is the resource output, not the movement field. For example, output
    /// 3600, bonus 0.5, usetime 100 and collectCount 20 give 3600 × 1.5 / 3600 = 1.5 per unit, then
    /// 150 + 20 = 170, truncated to int.
    /// </summary>
    private int CalcCollectCount(int usetime, int baseSpeed)
    {
        if (State != FormationState.Collect)
        {
            return 0;
        }

        if (collectAdditionList == null)
        {
            Log.Warning("获取采集速率失败，请先通讯获取");
            return 0;
        }
        float factSpeed = (float)(baseSpeed * (1 + collectAdditionList[0])) / 3600.0f;
        float currentNum = factSpeed * usetime + this.collectCount;
        return (int)currentNum;
    }

    public MapArmyData() { }

    public bool IsExploreMarchLine()
    {
        return this.serverState == FormationServerState.Map_Explore_March;
    }

    public bool IsExploreMarchBackLine()
    {
        // Any of the eight explore go-back states counts as a return leg.
        return this.serverState == FormationServerState.Map_Explore_GoBack1
            || this.serverState == FormationServerState.Map_Explore_GoBack2
            || this.serverState == FormationServerState.Map_Explore_GoBack3
            || this.serverState == FormationServerState.Map_Explore_GoBack4
            || this.serverState == FormationServerState.Map_Explore_GoBack5
            || this.serverState == FormationServerState.Map_Explore_GoBack6
            || this.serverState == FormationServerState.Map_Explore_GoBack7
            || this.serverState == FormationServerState.Map_Explore_GoBack8;
    }

    public int GetPointToArmyLineDist(Vector2 v2)
    {
        // Floors the distance, in uv units, from the point to the segment between startPos and
        // endPos.
        return Mathf.FloorToInt((float)(GameUtils.PointToSegDist((v2), this.startPos, this.endPos)));
    }

	public int GetPointArmyLineToDist(int u,int v)
	{
		return GetPointToArmyLineDist(new Vector2(u,v));
	}

    public List<PlayerMapFunc> GetTileFuncList()
    {
        List<PlayerMapFunc> funcs = new List<PlayerMapFunc>();//选项信息

        // The player's role army gets view, recall (only while marching) and speed-up; the
        // player's spy gets only recall and speed-up. All other armies get an empty list.
        if (this.IsMineArmy)
        {
            funcs.Add(PlayerMapFunc.BuDuiChaKan);
            if (this.State == FormationState.March)
            {
                funcs.Add(PlayerMapFunc.XingJunZhaoHui);
            }
            funcs.Add(PlayerMapFunc.JiaSu);
        }
        else if (this.IsMineSpyArmy)
        {
            if (this.State == FormationState.March)
            {
                funcs.Add(PlayerMapFunc.XingJunZhaoHui);
            }
            funcs.Add(PlayerMapFunc.JiaSu);
        }
        return funcs;
    }

    /// <summary>
    /// Returns false only when speed-up cannot proceed. Every other path returns true, even when
    /// nothing happened.
    /// </summary>
    public bool UseArmyFunction(PlayerMapFunc type, params object[] args)
    {
        string _btnName = MapFuncMenuManage.Inst.GetFuncNameWithType(type);
        switch (type)
        {
            case PlayerMapFunc.BuDuiChaKan:
            {
                if (this.HasLine)
                {
                    GameAudioManager.Inst.PlaySoundWithConfigID(94);
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.CheckFormationWindow, this.armySid);
                }
            }
            break;
            case PlayerMapFunc.XingJunZhaoHui:
            {
                if (this.IsMineArmy || this.IsMineSpyArmy) 
                {
                    if (this.state == FormationState.March )
                    {
                        MapFuncMenuManage.Inst.GetArmyDestinationInfo(this, (string targetName) =>
                        {
                            ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapArmyFuncWindow, MapArmyFuncWindow.State.GoBack, this, _btnName, new CallBack<ItemData>((ItemData costData) =>
                            {
                                // Fetches the army again from the player's queue, falling back to
                                // the spy queue when it is not a formation.
                                MSGQueueItemData queueItemData = MSGQuequeManager.Inst.GetMSGQueue(this.armySid, MSGQueueType.Formation);
                                if (queueItemData == null)//spy
                                {
                                    queueItemData = MSGQuequeManager.Inst.GetMSGQueue(this.armySid, MSGQueueType.MapSpyQueue);
                                }
                                MapArmyData armySata = queueItemData.Arg as MapArmyData;

                                //扣除速度加成的路程
                                float curruntDis = armySata.MoveDistance - (armySata.endTime - TimeKit.GetSecondTime()) * armySata.RunSpeed;
                                //未加速路程的时间
                                float baseTs = curruntDis / armySata.BaseSpeed;
                                // Distance still ahead is remaining time × RunSpeed; subtracting
                                // it from MoveDistance gives distance covered, and that is
                                // re-timed at base speed. For example, MoveDistance 1000, 20
                                // remaining at RunSpeed 20 and BaseSpeed 10 give (1000 − 400) / 10
                                // = 60 as the price.
                                int priceTimes = Mathf.CeilToInt(baseTs);

                                // On success the spent item is removed from the bag and the sound
                                // plays.
                                GameNetBase.getNet<MapNet>().ArmyRecall(this.armySid, endPosInt.ToString(), priceTimes, costData.IsRes, (msg) =>
                                {
                                    BagManager.Inst.RemoveItemData(costData, costData.count, true);
                                    GameAudioManager.Inst.PlaySoundWithConfigID(94);
                                });

                            }), targetName);
                        }
                        );
                        

                       
                    }
                }
            }
            break;
            case PlayerMapFunc.JiaSu:
            {
                if (this.IsMineArmy || this.IsMineSpyArmy)
                {
                    int targetPos = 0;
                    // Speed-up targets the destination while marching and the start point while
                    // returning. Any other state aborts with false.
                    if (this.State == FormationState.March)
                    {
                        targetPos = this.endPosInt;
                    }
                    else if (this.State == FormationState.March_GoBack)
                    {
                        targetPos = this.startPosInt;
                    }
                    else
                    {
                        return false;
                    }

                    VipConfig vipcfg = ConfigManager.Instance.GetConfigFromDic<VipConfig>(PlayerModel.Inst.VipLv);
                    // The VIP cap applies only when ArmySpeedTime is positive; 0 or below means no
                    // cap.
                    if (vipcfg.ArmySpeedTime > 0)
                    {
                        if (this.UseSpeedItemCount >= vipcfg.ArmySpeedTime)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Vip_Speed_Item_Limit", vipcfg.ArmySpeedTime), 0.5f, 0, false);
                            return false;
                        }
                    }

                    MapFuncMenuManage.Inst.GetArmyDestinationInfo(this, (string targetName) =>
                    {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapArmyFuncWindow, MapArmyFuncWindow.State.SpeedUp, this, _btnName, new CallBack<ItemData>((ItemData costData) =>
                        {
                            // Checked again because UseSpeedItemCount can change while the window
                            // is open, for example if another speed-up reply arrives.
                            if (vipcfg.ArmySpeedTime > 0 && UseSpeedItemCount >= vipcfg.ArmySpeedTime)
                            {
                                PopViewManager.Instance.ShowFloatView(Lang.get("Vip_Speed_Item_Limit", vipcfg.ArmySpeedTime), 0.5f, 0, false);
                                return;
                            }

                            GameNetBase.getNet<MapNet>().ArmySpeedUp(this.armySid, targetPos.ToString(), (int)(costData.sid), costData.IsRes, (msg) =>
                            {
                                GameAudioManager.Inst.PlaySoundWithConfigID(94);
                                BagManager.Inst.RemoveItemData(costData, costData.count, true);
                                // Going through the setter doubles RunSpeed for each item used.
                                this.UseSpeedItemCount++;
                            });
                        }), targetName);
                    }
                    
                    );

                  
                }
            }
            break;
            case PlayerMapFunc.DingWeiQianWang:
            {
                     FunctionGuide.Instance.GuideMapView(()=>
                     {
                            // Jumps to the moving army when it has a route; otherwise it jumps to
                            // the destination tile and opens its menu.
                            if (this.HasLine)
                            {
                                MapViewController.JumpMapArmy(this);
                            }
                            else
                            {
                                MapViewController.JumpMapPoint((int)(endPos.x), (int)(endPos.y), MapJumpType.OpenMenu);
                            }

                     });
            }
                break;
            default:
            break;
        }

        return true;
    }


    public virtual string GetArmyFuncIcon(PlayerMapFunc type)
    {
        // DingWeiQianWang and any unlisted function keep this default icon.
        string icon = "MapView_Collect";
        switch (type)
        {
            case PlayerMapFunc.BuDuiChaKan:
                {
                    icon = "MapView_Army";
                }
                break;
            case PlayerMapFunc.XingJunZhaoHui:
                {
                    icon = "MapView_Retreat";
                }
                break;
            case PlayerMapFunc.JiaSu:
                {
                    icon = "MapView_SpeedUp";
                }
                break;
            case PlayerMapFunc.DingWeiQianWang:
                {

                }
                break;
            default:
                break;
        }

        return icon;
    }
}
