/*
 * Keeps a lazily created singleton holding one BuildingAreaItemData per configured building area,
 * keyed by area SID; each wraps a BuildingItemData whose SID, level and linked role are filled in
 * from server arrays. Queries find buildings by scanning that dictionary for a building SID,
 * classify SIDs through five fixed resource lists, and sum output rates. Upgrade, finish, harvest
 * and development requests go through BuildingNet, and only in the server callbacks do they change
 * the shared models, play sounds, update the message queue, schedule local push notices and raise
 * global events. The constructor registers three global event handlers, which Dispose removes
 * before clearing the singleton, so the next Inst access rebuilds everything from config.
 */
using System;
using System.Collections.Generic;
using System.Text;
using YoukiaCore;

public class BuildingManager
{
    /// <summary>
    /// Backing field for Inst. Dispose sets it back to null, so the next access constructs a new
    /// manager and registers its event handlers again.
    /// </summary>
    private static BuildingManager mInst;
    /// <summary>
    /// Filled once in the constructor from every BuildingAreaConfig entry; only SetNotOpenTreasure
    /// and Dispose remove entries. Building SIDs are stored inside the values rather than used as
    /// keys, so every lookup by building SID is a linear scan over all areas.
    /// </summary>
    private Dictionary<long, BuildingAreaItemData> mBuildingAreaModel;      //以建筑区域SID为键值的数据模型  

    /// <summary>
    /// GetAnyResBuildingCanUnlock(ResBuildingType) indexes this list by the integer value of the
    /// ResBuildingType, so the order of these entries decides the mapping; an index of 5 or more
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public List<BuildingType> relativeBuildingType = new List<BuildingType>()//不见识的时候知道的资源类型
    {
        BuildingType.House,
        BuildingType.Cropland,
        BuildingType.Sawmill,
        BuildingType.IronMine,
        BuildingType.StonePit,
    };

    public List<BuildingSID> VipCanTFreeBuildingFunctionSIDs = new List<BuildingSID>()//vip免费制造功能建筑
    {
        BuildingSID.Barrack,BuildingSID.Invalides,BuildingSID.Mintage,BuildingSID.BlackMarket
    };
    /// <summary>
    /// These five lists define which building SIDs count as each resource type. Several methods
    /// return these same list instances rather than copies, so a caller that modifies a returned
    /// list changes the classification for every later call. GetResBuildingPushSID relies on
    /// element 0 of each list.
    /// </summary>
    List<BuildingSID> mHouseS = new List<BuildingSID>() { BuildingSID.House1_1, BuildingSID.House1_2, BuildingSID.House1_3, BuildingSID.House1_4 };
    List<BuildingSID> mCropLandS = new List<BuildingSID>() { BuildingSID.Cropland_1, BuildingSID.Cropland_2, BuildingSID.Cropland_3, BuildingSID.Cropland_4, BuildingSID.Cropland_5, BuildingSID.Cropland_6 };
    List<BuildingSID> mStonePitS = new List<BuildingSID>() { BuildingSID.StonePit_1, BuildingSID.StonePit_2, BuildingSID.StonePit_3, BuildingSID.StonePit_4, BuildingSID.StonePit_5, BuildingSID.StonePit_6 };
    List<BuildingSID> mSawmillS = new List<BuildingSID>() { BuildingSID.Sawmill_1, BuildingSID.Sawmill_2, BuildingSID.Sawmill_3, BuildingSID.Sawmill_4, BuildingSID.Sawmill_5, BuildingSID.Sawmill_6 };
    List<BuildingSID> mIronMineS = new List<BuildingSID>() { BuildingSID.IronMine_1, BuildingSID.IronMine_2, BuildingSID.IronMine_3, BuildingSID.IronMine_4, BuildingSID.IronMine_5, BuildingSID.IronMine_6 };

    /// <summary>
    /// Backing field for MainHasCheckTempQueue; Dispose resets it through the property setter.
    /// </summary>
    bool mMainHasCheckTempQueue = false;//主界面关于免费队列的红点逻辑

    /// <summary>
    /// Backing field for NeedShowCityQueueTempQueueRedPoint; it also gates
    /// NeedShowMainTempQueueRedPoint.
    /// </summary>
    bool mNeedShowCityQueueTempQueueRedPoint = false;//全部建筑升级界面当用户有免费队列时切没有添加免费队列时要显示红点，标示外部数据改变，红点要根据数据决定



    /// <summary>
    /// 建筑模块数据
    /// </summary>
    public static BuildingManager Inst
    {
        // Created on first access. After Dispose clears mInst, the next access builds a fresh
        // manager from config with no server data loaded.
        get
        {
            if (mInst == null)
            {
                mInst = new BuildingManager();
            }
            return mInst;
        }
    }

    /// <summary>
    /// The switch picks a subclass for LordMansion, WareHouse, Barrack and Invalides so that
    /// GetMatchBuildingModel&lt;T&gt; can cast to it; Altar, MarketPlace, WineShop and every other
    /// SID get a plain BuildingItemData. The subclass is chosen from the config SID and is kept
    /// even if server data later reassigns the SID.
    /// </summary>
    private BuildingManager()
    {
        mBuildingAreaModel = new Dictionary<long, BuildingAreaItemData>();       
        ConfigManager config = YoukiaCore.ConfigManager.Instance;
        // Dictionary.Add throws ArgumentException when two configs produce the same
        // BuildingAreaSID, so area ids in the config have to be unique.
        foreach (BuildingAreaConfig cfg in config.GetConfigDic<BuildingAreaConfig>())
        {
            long buildingSID = cfg.BuildingSID;
            BuildingItemData buildingItemData;
            switch ((BuildingSID)buildingSID)
            {
                case BuildingSID.LordMansion:
                    buildingItemData = new LordMansionItemData(buildingSID);
                    break;
                case BuildingSID.WareHouse:
                    buildingItemData = new WarehouseData(buildingSID);
                    break;
                case BuildingSID.Barrack:
                    buildingItemData = new BarracksData(buildingSID);
                    break;
                case BuildingSID.Invalides:
                    buildingItemData = new InvalidesData(buildingSID);
                    break;
                case BuildingSID.Altar:
                    buildingItemData = new BuildingItemData(buildingSID);
                    break;
                case BuildingSID.MarketPlace:
                    buildingItemData = new BuildingItemData(buildingSID);
                    break;
                case BuildingSID.WineShop:
                    buildingItemData = new BuildingItemData(buildingSID);
                    break;

                default:
                    buildingItemData = new BuildingItemData(buildingSID);
                    break;
            }
            // The dictionary key is read back from the new area's BuildingAreaSID rather than
            // taken straight from the config.
            BuildingAreaItemData buildingArea = new BuildingAreaItemData(cfg.id, buildingItemData,cfg);
            mBuildingAreaModel.Add(buildingArea.BuildingAreaSID, buildingArea);
        }
        // HandleBuildingUpgrade receives a queue type and a building SID whenever a queued timer
        // ends. Dispose removes all three registrations.
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueTimerOver, HandleBuildingUpgrade);
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.StartBuild, StartBuild);
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.AddEvent(eNameUI.CancelBuild, CancelBuild);
        
       
    }

    ~BuildingManager()
    {
        
    }

    /// <summary>
    /// Drops areas 10014 and 10016 from the model, so later scans, UI lists and building lookups no
    /// longer see them. Keys that are already missing are ignored. ReadBuldingInfo indexes the
    /// dictionary directly, so server entries for these areas would then fail.
    /// </summary>
    public void SetNotOpenTreasure()
    {
        if (mBuildingAreaModel.ContainsKey(10014))
        {
            mBuildingAreaModel.Remove(10014);
        }
        if (mBuildingAreaModel.ContainsKey(10016))
        {
            mBuildingAreaModel.Remove(10016);
        }            
    }

    private void StartBuild(params object[] args)
    {
        // The event argument must be a boxed long; a boxed int fails to unbox here with
        // InvalidCastException.
        long buildingAreaSID = (long) args[0];
        BuildingItemData buildingItemData = new BuildingItemData(buildingAreaSID);
        
    }

    ///处理新手引导建造时被玩家取消
    private void CancelBuild(params object[] args)
    {
        // Same unboxing rule as StartBuild: args[0] must be a boxed long.
        long buildingAreaSID = (long) args[0];
       
    }

    ///初始化
    public void Init()
    {
       
    }
    /// <summary>
    /// 获取所有的建筑数据 只用于UI显示
    /// </summary>
    /// <returns></returns>
    public List<BuildingAreaItemData> GetAllBuldingAreaItemData()
    {
        // Returns a new list, so callers may sort or edit it without touching the dictionary. The
        // area objects themselves are shared, and the order follows dictionary enumeration.
        return new List<BuildingAreaItemData>(mBuildingAreaModel.Values);
    }

    #region MSGQueue

    /// 消息队列的升级计时处理
    /// 除了建筑升级这一条分支……  其他的建筑队列在建筑系统内部处理  和这个需要区分
    private void HandleBuildingUpgrade(params object[] args)
    {
        // Requires args[0] to be a boxed MSGQueueType and args[1] a boxed long, in that order.
        MSGQueueType type = (MSGQueueType) args[0];
        long buildingSID = (long) args[1];
        // Queue timers of every other type also arrive on this event and are ignored here.
        if (type == MSGQueueType.BuildingUpgrade)
        {
            // 建筑升级时时间到了 发送符合建筑升级的请求
            BuildingAreaItemData areaItemData = GetMatchBuildingAreaModelByBuildingSID(buildingSID);
            // NormalUpgradeTimeOver is dispatched only from FinishUpgrade's callback. It therefore
            // fires after the server has confirmed the upgrade and the local level, push notice
            // and award window have been updated.
            Inst.FinishUpgrade(areaItemData.BuildingAreaSID, buildingSID, BuildingUpgradeType.NormalUpgrade,
                delegate
                {
                    YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(BuildingStateChange.NormalUpgradeTimeOver, MSGQueueType.BuildingUpgrade, buildingSID);
                });
        }
    }
    #endregion

    #region 网络数据初始化模块

    /// <summary>
    /// 读取建筑队列信息
    /// </summary>
    /// <param name="_BuildingData"></param>
    public void ReadBuldingInfo(ErlArray _BuildingData)
    {
        // Each element is an array of area SID, building SID, level and role uid. Interactive
        // buildings are unlocked only after every entry is read, with bInit true so UpdateFlourish
        // is not called during the initial load.
        foreach (ErlArray building in _BuildingData.Value)
        {
            InitBuildingItemData(building);
        }
        UnlockInteractiveBuildingS(true);
    }
    
    private void InitBuildingItemData(ErlArray _Data)
    {
        long buildingAreaSID = long.Parse(_Data.Value[0].getValueString());
        long buildingSID = long.Parse(_Data.Value[1].getValueString());

        // When the WineShop_Treasure GM switch is off, entries for building SIDs 33401 and 33201
        // are skipped, so those areas keep the state they got from config.
        if (!PlayerModel.Inst.IsOpenGM(Def.GMType.WineShop_Treasure))
        {
            if ((int) buildingSID == 33401 || (int) buildingSID == 33201)
            {
                return;
            }
        }
        // The indexer throws KeyNotFoundException if the server sends an area SID that is not in
        // the config or was removed by SetNotOpenTreasure.
        BuildingAreaItemData matchData = mBuildingAreaModel[buildingAreaSID];
		matchData.BuildingItemData.SID = buildingSID;
		matchData.BuildingItemData.LV = int.Parse(_Data.Value[2].getValueString());
        string roleUid = _Data.Value[3].getValueString();
        // A uid of "0" means no role is assigned. Otherwise the link is set in both directions,
        // building to role and role to building, and GetAllLinkRoleBuilding later reads the
        // building side.
        if (!roleUid.Equals("0"))//该建筑有给它分配人员
        {
            RoleData roleData = BagManager.Inst.GetRoleDataByUid(roleUid);
            matchData.BuildingItemData.LinkRole = roleData;
            roleData.LinkBuildingItemData = matchData.BuildingItemData;
        }
    }
    // 判断VIP面免费的造的
    public bool IsVipCanFreeBuildingFunction(BuildingSID _BuildingSID)
    {
        return false;
    }

    // 判断是否是可以向帮会请求支援的建筑功能
    public bool IsCanAskSociatyHelpBuildingFunction(BuildingSID _BuildingSID)
    {
        return false;
    }

    /// <summary>
    /// 判断该功能系的建筑是否含有该功能系统的队列数据 
    /// </summary>
    /// <param name="_BuildingSID"></param>
    /// <returns></returns>
    public bool IsHasFunctionQueueData(BuildingSID _BuildingSID)
    {        
        // Returns true for nine function buildings identified by enum member; all other SIDs
        // return false.
        if (_BuildingSID == BuildingSID.TechnologyAcademy 
            || _BuildingSID == BuildingSID.Armoury
            || _BuildingSID == BuildingSID.Barrack 
            || _BuildingSID == BuildingSID.Invalides || _BuildingSID == BuildingSID.StrategyAcademy 
            || _BuildingSID == BuildingSID.DefensiveWall 
            ||  _BuildingSID == BuildingSID.BlackMarket || _BuildingSID == BuildingSID.Treasury    
            || _BuildingSID == BuildingSID.WeaponFactory)
        {
            return true;
        }        
        return false;
    }

    /// <summary>
    /// 判断该功能系的建筑是否含有该功能系统的队列数据 
    /// </summary>
    /// <param name="_BuildingSID"></param>
    /// <returns></returns>
    public bool IsHasFunctionQueueData(long _BuildingSID)
    {
        // This overload compares ten raw numeric SIDs directly instead of enum members, so its set
        // is kept separately from the enum overload above.
        if (_BuildingSID == 32201
            || _BuildingSID == 32301
            || _BuildingSID == 32401
            || _BuildingSID == 32501 || _BuildingSID == 32801
            || _BuildingSID == 33001
            || _BuildingSID == 33201 || _BuildingSID == 33401
            || _BuildingSID == 33301 || _BuildingSID == 33501)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 读取资源建筑队列数据
    /// </summary>
    /// <param name="_ResourceData"></param>
    public void ReadResouceBuildingInfo(ErlArray _ResourceData)
    {
        // Each element holds a building SID and the time its output started. If no area holds the
        // SID, a detached BuildingItemData is created only to schedule the push notice and is
        // never stored in the model.
        foreach (ErlArray data in _ResourceData.Value)
        {
            long buildingSID = long.Parse(data.Value[0].getValueString());
            BuildingItemData buildingItemData = GetMatchBuildingModel(buildingSID);
            if (buildingItemData == null)
            {
                buildingItemData = new BuildingItemData(buildingSID);
            }
            buildingItemData.OutputStartTime = int.Parse(data.Value[1].getValueString());

            // 计算推荐提示时间
            int hasHarvestTime = buildingItemData.OutputStartTime + buildingItemData.GetNullToFullOutputTime();
            if (hasHarvestTime > 0)
            {
                string alvTip = Lang.get("MSGQueue_SDKPUSHTip2", PlayerModel.Inst.Nickname, buildingItemData.LV, buildingItemData.GetName());
                LocalPushModel.Inst.SendLocalPush(
                    PushType.PUSH_RES_BUILD_FULL,
                    alvTip,
                    hasHarvestTime,
                    500000 + GetResBuildingPushSID(buildingItemData.SID));
            }
        }
    }
#endregion

    /// <summary>
    /// 获取资源建造的推送SID
    /// </summary>
    /// <param name="_ResBuildingSID"></param>
    /// <returns></returns>
    public int GetResBuildingPushSID(long _ResBuildingSID)
    {
        //资源建筑推送的sid是同类型中星数最高的那一个的sid(MSGQueueConfig.xml)
        return (int)GetSameTypeResBuildding((BuildingSID)_ResBuildingSID)[0];
    }
    
    /// <summary>
    /// 获取匹配建筑的模型
    /// </summary>
    /// <returns></returns>
    public BuildingItemData GetMatchBuildingModel(long _BuildingSID)
    {
        // The first area whose building SID equals the argument wins. The -1 check means that
        // asking for SID -1 returns null instead of an area holding that value.
        var areas = new List<BuildingAreaItemData>(mBuildingAreaModel.Values);
        for (int i = 0; i < areas.Count; ++i)
        {
            if (areas[i].BuildingItemData.SID != -1 
                && areas[i].BuildingItemData.SID == _BuildingSID)
            {
                return areas[i].BuildingItemData;
            }
        }
        return null;
    }

    /// <summary>
    /// 获取匹配建筑的模型
    /// </summary>
    /// <returns></returns>
    public BuildingAreaItemData GetMatchBuildingAreaModelByBuildingSID(BuildingSID _BuildingSID)
    {
        // Casts the enum to long and uses the long overload, which has no -1 guard.
        return GetMatchBuildingAreaModelByBuildingSID((long)_BuildingSID);
    }
    /// <summary>
    /// 获取所有已分配角色的建筑
    /// </summary>
    /// <returns></returns>
    public Dictionary<RoleData, BuildingAreaItemData> GetAllLinkRoleBuilding()
    {
        // Dictionary.Add throws if the same RoleData object is linked to two buildings, so each
        // role may be linked to at most one building at a time.
        var mHasLinkRoleBuildings = new Dictionary<RoleData, BuildingAreaItemData>();
        List<BuildingAreaItemData> areas = new List<BuildingAreaItemData>(mBuildingAreaModel.Values);
        for (int i = 0; i < areas.Count; i++)
        {
            if (areas[i].BuildingItemData.SID != -1 
                && areas[i].BuildingItemData.LinkRole != null)
            {
                mHasLinkRoleBuildings.Add(areas[i].BuildingItemData.LinkRole, areas[i]);
            }
        }
        return mHasLinkRoleBuildings;
    }

    /// <summary>
    /// 判断已分配角色建筑中是否含有该角色的SID 相同
    /// </summary>
    /// <param name="_ComparaRole"></param>
    /// <returns></returns>
    public bool IsHasSameSIDRoleInlink(RoleData _ComparaRole)
    {
        // Compares role sid values rather than object identity, so this also returns true when
        // _ComparaRole itself is the linked role.
        var mHasLinkRoleBuildings = GetAllLinkRoleBuilding();
        var mRoles = new List<RoleData>(mHasLinkRoleBuildings.Keys);
        for (int i = 0; i < mRoles.Count; i++)
        {
            if (mRoles[i].sid == _ComparaRole.sid)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 判断已分配角色的建筑中是否含有该角色的SID相同
    /// </summary>
    /// <param name="_ComparaRole"></param>
    /// <returns></returns>
    public bool IsHasSameSIDRoleInlinkAndExcept(RoleData _ComparaRole,long _ExceptRoleSID)
    {
        var mHasLinkRoleBuildings = GetAllLinkRoleBuilding();
        var mRoles = new List<RoleData>(mHasLinkRoleBuildings.Keys);
        for (int i = 0; i < mRoles.Count; i++)
        {
            // Because both conditions test the same sid, passing _ExceptRoleSID equal to
            // _ComparaRole.sid always returns false; otherwise the except value has no effect on
            // the result.
            if (mRoles[i].sid == _ComparaRole.sid && mRoles[i].sid != _ExceptRoleSID)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 入侵预警根据sid判断
    /// </summary>
    public bool IsHasSameSIDRoleInlink(long sid)
    {
        // Same check as above, but takes a raw sid instead of a RoleData.
        var mHasLinkRoleBuildings = GetAllLinkRoleBuilding();
        var mRoles = new List<RoleData>(mHasLinkRoleBuildings.Keys);
        for (int i = 0; i < mRoles.Count; i++)
        {
            if (mRoles[i].sid == sid)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 获取匹配建筑的模型
    /// </summary>
    /// <returns></returns>
    public BuildingAreaItemData GetMatchBuildingAreaModelByBuildingSID(long _BuildingSID)
    {
        // Each key comes from the dictionary, so GetMatchBuildingAreaModel never returns null
        // inside this loop. There is no -1 guard, so asking for -1 can match an area holding that
        // value. Returns null when no area matches.
        List<long> areaKeys = new List<long>(mBuildingAreaModel.Keys);
        for (int i = 0; i < areaKeys.Count; ++i)
        {
            BuildingAreaItemData areaItemData = GetMatchBuildingAreaModel(areaKeys[i]);
            if (areaItemData.BuildingItemData.SID == _BuildingSID)
            {
                return areaItemData;
            }
        }
        return null;
    }

    /// <summary>
    /// Both outputs are new lists. Each built, unlocked area lands in exactly one of them, chosen
    /// by IsResourceBuilding.
    /// </summary>
    public void GetBuildingLinkBuildingS(out List<BuildingAreaItemData> _FunctionBuildings, out List<BuildingAreaItemData> _ResoureceBuildings)
    {
        _FunctionBuildings = new List<BuildingAreaItemData>();
        _ResoureceBuildings = new List<BuildingAreaItemData>();
        List<long> buildingAreaSids =new List<long>(mBuildingAreaModel.Keys);
        for (int i = 0; i < buildingAreaSids.Count; i++)
        {
            BuildingAreaItemData areaItemData = mBuildingAreaModel[buildingAreaSids[i]];
            // Excludes empty areas, locked buildings, building SID 30001 and the five interactive
            // buildings.
            if (!areaItemData.IsEmptyArea() && areaItemData.BuildingItemData.IsUnLock() && (int)areaItemData.BuildingItemData.SID != 30001 && !IsInteractiveBuilding((BuildingSID)areaItemData.BuildingItemData.SID))
            {
                if (IsResourceBuilding((BuildingSID)areaItemData.BuildingItemData.SID))
                {
                    _ResoureceBuildings.Add(areaItemData);
                }
                else
                {
                    _FunctionBuildings.Add(areaItemData);
                }
            }
        }
    }

    /// <summary>
    /// 获取匹配建筑区域的模型
    /// </summary>
    /// <returns></returns>
    public BuildingAreaItemData GetMatchBuildingAreaModel(long _BuildingAreaSID)
    {
        // Returns null instead of throwing for unknown area SIDs, so callers must check the
        // result.
        if (mBuildingAreaModel.ContainsKey(_BuildingAreaSID))
        {
            return mBuildingAreaModel[_BuildingAreaSID];
        }
        return null;
    }
   
    /// <summary>
    /// 根据资源类型获取资源产出率的总和
    /// </summary>
    /// <param name="_ResType"></param>
    /// <param name="_AddPromotion"></param>
    /// <returns></returns>
    public int GetTotalOutputRate(ResType _ResType, bool _AddPromotion)
    {
        // The CropLand default is overwritten by every matched branch; any other resource type,
        // money included, returns 0 before the building-type overload runs.
        ResBuildingType resBuildingType = ResBuildingType.CropLand;
        if (_ResType == ResType.Res_Wood)
        {
            resBuildingType = ResBuildingType.Sawmill;
        }
        else if (_ResType == ResType.Res_Forage)
        {
            resBuildingType = ResBuildingType.CropLand;
        }
        else if (_ResType == ResType.Res_Mineral)
        {
            resBuildingType = ResBuildingType.StonePit;
        }
        else if (_ResType == ResType.Res_Iron)
        {
            resBuildingType = ResBuildingType.IronMine;
        }
        else
        {
            return 0;
        }

        return GetTotalOutputRate(resBuildingType, _AddPromotion);
    }
    /// <summary>
    /// 根据建筑类型和是否配置资源增加值 
    /// </summary>
    /// <param name="_ResType"></param>
    /// <param name="_AddPromotion"></param>
    /// <returns></returns>
    public int GetTotalOutputRate(ResBuildingType _ResType, bool _AddPromotion)
    {
        // Buildings of the type that no area holds are skipped. Whether locked buildings add
        // anything is left to GetOutputRate.
        int totalOutputRate = 0;
        List<BuildingSID> sameTypeBuilding = GetTypeResBuildding(_ResType);
        for (int i = 0; i < sameTypeBuilding.Count; ++i)
        {
            BuildingItemData buildingItemData = GetMatchBuildingModel(sameTypeBuilding[i]);
            if (buildingItemData != null)
            {
                totalOutputRate += buildingItemData.GetOutputRate(_AddPromotion);               
            }
        }
        return totalOutputRate;
    }
    public BuildingItemData GetMatchBuildingModel(BuildingSID _Building)
    {
        return GetMatchBuildingModel((long)_Building);
    }

    /// <summary>
    /// The `as` cast yields null when the stored object is not a T, for example when asking for
    /// BarracksData on LordMansion; the constructor's switch decides which subclass each SID gets.
    /// </summary>
    public T GetMatchBuildingModel<T>(BuildingSID _Building) where T : BuildingItemData
    {
        return GetMatchBuildingModel((long)_Building) as T;
    }
    

    /// <summary>
    /// Returns -1 when no area holds the building. The lookup scan runs twice.
    /// </summary>
    public int GetBuildingLv(BuildingSID _Building)
    {
        if (GetMatchBuildingModel(_Building) == null)
        {
            return -1;
        }
        return GetMatchBuildingModel(_Building).LV;
    }

    /// <summary>
    /// Returns an empty string when no area holds the building.
    /// </summary>
    public string GetBuildingName(BuildingSID _Building)
    {
        if (GetMatchBuildingModel(_Building) == null)
        {
            return "";
        }
        return GetMatchBuildingModel(_Building).GetName();
    }

    /// <summary>
    /// 通过建筑实体建筑该建筑的速度
    /// </summary>
    /// <param name="_buildingSid"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    public int GetBuildingSpeed(BuildingSID _buildingSid , int lv)
    {
        // Returns 0 when no area holds the building; otherwise the speed for the given level comes
        // from the item data.
        BuildingItemData buildingItemData = GetMatchBuildingModel(_buildingSid);
        if (buildingItemData != null)
        {
            return buildingItemData.GetBuildingSpeed(lv);
        }
        return 0;
    }

    /// <summary>
    /// 获取建筑该建筑的最大等级
    /// </summary>
    /// <param name="_buildingSid"></param>
    /// <returns></returns>
    public int GetBuildingMaxLevel(BuildingSID _buildingSid)
    {
        // Returns 0 when no area holds the building.
        BuildingItemData buildingItemData = GetMatchBuildingModel(_buildingSid);
        if (buildingItemData != null)
        {
            return buildingItemData.GetMaxLV();
        }
        return 0;
    }

    /// <summary>
    /// 开始升级/直接完成升级建筑
    /// </summary>
    /// <param name="_BuildingSID"></param>
    /// <param name="callBack"></param>
    public void StartUpgradeOrDirectlyFinish(long _BuildingAreaSID, long _BuildingSID, BuildingUpgradeType _UpgradeType, YoukiaCore.CallBack _CallBack = null)
    {
        // A direct finish always uses queue position 1. A timed upgrade takes the first free slot,
        // which is 0 when every slot is occupied; that value is still sent to the server and
        // stored on the queue entry.
        int posIndex = _UpgradeType == BuildingUpgradeType.DirectlyFinish ? 1 : GetIdleBuildingQueuePos();
        // Nothing changes locally until the server replies, and every model, queue and UI change
        // happens inside this callback.
        GameNetBase.getNet<BuildingNet>().UpgradeBuilding(_BuildingAreaSID, _BuildingSID, (int)_UpgradeType, posIndex, delegate(int _UpgradeStartTime, int _UpgradeNeedTime, object _ReturnAward)
        {
            BuildingItemData itemData = Inst.GetMatchBuildingModel(_BuildingSID);
            if (_UpgradeType == BuildingUpgradeType.DirectlyFinish)
            {
                BuildingAreaItemData areaItemData = GetMatchBuildingAreaModel(_BuildingAreaSID);
                // The placeholder flag is cleared and HasBuilded is dispatched only on the first
                // completion of a fake building.
                if (areaItemData.BuildingItemData.IsFake)
                {
                    areaItemData.BuildingItemData.IsFake = false;
                    YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.HasBuilded, _BuildingAreaSID, _BuildingSID);
                    
                }
                GameAudioManager.Inst.PlaySoundWithConfigID(8);
                BuildingAccountingCenter.DeductGoldIngot(_BuildingSID, false);
                // The level is raised before the interactive unlock check, so unlocks that depend
                // on the new level are seen. bInit false makes newly unlocked buildings call
                // UpdateFlourish.
                itemData.Upgrade();
                UnlockInteractiveBuildingS(false);
                YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(MSGQueueState.QueueChange, MSGQueueType.BuildingUpgrade, _BuildingSID,null);
                ErlArray awardArray = _ReturnAward as ErlArray;
                List<AwardData> _List = PlayerModel.Inst.ParseAward(awardArray,2);
                GetAwardManager.Instance.ShowGetAwardWindow(_List);
                // At level 1 the text is build-finished for resource buildings and unlock-finished
                // for others; above level 1 it is upgrade-finished.
                string action = itemData.LV == 1 ? (Inst.IsResourceBuilding((BuildingSID)itemData.SID) ? Lang.get("BuildingUpgrade_BuildFinish") : Lang.get("BuildingUpgrade_UnlockFinish")) : Lang.get("BuildingUpgrade_UpgradeFinish");
                string alertMsg = Lang.get("BuildingUpgrade_LV1") + itemData.LV + " " + itemData.GetName() + " " + action;
                PopViewManager.Instance.ShowFloatView(alertMsg);
                // Only a resource building reaching level 1 starts its production clock at the
                // local time and schedules the full-storage push notice.
                if (Inst.IsResourceBuilding((BuildingSID)_BuildingSID) && areaItemData.BuildingItemData.LV == 1)
                {
                    // 计算推荐提示时间
                    areaItemData.BuildingItemData.OutputStartTime = YoukiaCore.TimeKit.GetSecondTime();
                    int hasHarvestTime = areaItemData.BuildingItemData.OutputStartTime + areaItemData.BuildingItemData.GetNullToFullOutputTime();
                    if (hasHarvestTime > 0)
                    {
                        string buildTip = Lang.get("MSGQueue_SDKPUSHTip2", PlayerModel.Inst.Nickname, areaItemData.BuildingItemData.LV, areaItemData.BuildingItemData.GetName());
                        LocalPushModel.Inst.SendLocalPush(
                            PushType.PUSH_RES_BUILD_FULL, 
                            buildTip, 
                            hasHarvestTime, 
                            500000 + GetResBuildingPushSID(areaItemData.BuildingItemData.SID));
                    }
                }
            }
            else
            {
                GameAudioManager.Inst.PlaySoundWithConfigID(9);
                BuildingAccountingCenter.DeductUpgradeResourceCost(_BuildingSID);
                // The queue entry starts at the local clock with the duration returned by the
                // server. The title shows LV + 1 because the building is not upgraded until the
                // timer finishes.
                MSGQueueItemData msgQueueItemData = new MSGQueueItemData(MSGQueueType.BuildingUpgrade, _BuildingSID, YoukiaCore.TimeKit.GetSecondTime(), _UpgradeNeedTime);
                msgQueueItemData.DisplayTitle = itemData.GetName() + Lang.get("BuildingUpgrade_LV1") + (itemData.LV + 1) + "  ";
                // Storing the slot marks it as occupied for later GetIdleBuildingQueuePos calls.
                msgQueueItemData.BuildingQueuePosIndex = posIndex;
                MSGQuequeManager.Inst.AddToMSGQueue(msgQueueItemData);
                // Level 0 means a first construction, and the message then depends on resource
                // versus function building; higher levels get the plain upgrade notice.
                if (itemData.LV > 0)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_Tip10"));
                }
                else
                {                    
                    if (Inst.IsResourceBuilding((BuildingSID)_BuildingSID))
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_Tip13"));
                    }
                    else
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_Tip12"));
                    }
                }
            }
            // The caller's callback runs last in both branches, after all local updates.
            if (_CallBack != null)
            {
                _CallBack();	
            }
        });
    }

    /// <summary>
    /// 计算出当前队列中的空位
    /// </summary>
    /// <returns>1 ~ MaxCount</returns>
    private int GetIdleBuildingQueuePos()
    {
        // Checks slots 1 to the VIP queue limit and returns the first one with no entry. For
        // example, with a limit of 3 and entries in slots 1 and 3, the result is 2; when all slots
        // are occupied, the result stays 0.
        int posIndex = 0;
        int maxQueueCount = VIPModel.Inst.GetCurrentBaseConfig().BuildingQueue;
        List<MSGQueueItemData> buildingQueueDatas = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.BuildingUpgrade);
        for (int i = 0; i < maxQueueCount; ++i)
        {
            int referPosIndex = i + 1;
            var itemData = FilterQueueItemDataByPosIndex(referPosIndex, buildingQueueDatas);
            if (itemData == null)
            {
                posIndex = referPosIndex;
                break;
            }
        }
        return posIndex;
    }

    /// <summary>
    /// 通过指定位置坐标来过滤数据
    /// </summary>
    /// <param name="_ReferPosIndex"></param>
    /// <param name="_AllItemDatas"></param>
    /// <returns></returns>
    private MSGQueueItemData FilterQueueItemDataByPosIndex(int _ReferPosIndex, List<MSGQueueItemData> _AllItemDatas)
    {
        // Returns the first entry in the given slot, or null when the slot is free.
        for (int i = 0; i < _AllItemDatas.Count; ++i)
        {
            if (_AllItemDatas[i].BuildingQueuePosIndex == _ReferPosIndex)
            {
                return _AllItemDatas[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 完成升级: 直接完成或在队列中时间到
    /// </summary>
    /// <param name="_BuildingSID"></param>
    /// <param name="_CallBack"></param>
    public void FinishUpgrade(long _BuildingAreaSID, long _BuildingSID, BuildingUpgradeType _UpgradeType, YoukiaCore.CallBack _CallBack = null)
    {
        // Used both for paying to finish early and by HandleBuildingUpgrade when a timer ends; the
        // server returns the cost and awards.
        GameNetBase.getNet<BuildingNet>().FinishBuildingUpgrade(_BuildingAreaSID, _BuildingSID, (int)_UpgradeType, delegate(int _ReturnBuildingSID, int _CostRMB, object _ReturnAward)
        {
            GameAudioManager.Inst.PlaySoundWithConfigID(8);
            BuildingAreaItemData areaItemData = GetMatchBuildingAreaModel(_BuildingAreaSID);            
            if (areaItemData.BuildingItemData.IsFake) 
            {
                areaItemData.BuildingItemData.IsFake = false;
                YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(eNameUI.HasBuilded, _BuildingAreaSID, _BuildingSID);                
            }
            areaItemData.BuildingItemData.Upgrade();
            UnlockInteractiveBuildingS(false);
            ErlArray awardArray = _ReturnAward as ErlArray;
            List<AwardData> _List = PlayerModel.Inst.ParseAward(awardArray,2);
            // A resource building that has just reached level 1 starts production now and gets its
            // full-storage push notice, as in the direct-finish path of
            // StartUpgradeOrDirectlyFinish.
            if (IsResourceBuilding((BuildingSID)_BuildingSID) )
            {
                // 计算推荐提示时间
                if (areaItemData.BuildingItemData.LV == 1)
                {
                    areaItemData.BuildingItemData.OutputStartTime = YoukiaCore.TimeKit.GetSecondTime();
                    int hasHarvestTime = areaItemData.BuildingItemData.OutputStartTime + areaItemData.BuildingItemData.GetNullToFullOutputTime();
                    if (hasHarvestTime > 0)
                    {
                        string buildTip = Lang.get("MSGQueue_SDKPUSHTip2", PlayerModel.Inst.Nickname, areaItemData.BuildingItemData.LV, areaItemData.BuildingItemData.GetName());
                        LocalPushModel.Inst.SendLocalPush(
                            PushType.PUSH_RES_BUILD_FULL,
                            buildTip,
                            hasHarvestTime,
                            500000 + GetResBuildingPushSID(areaItemData.BuildingItemData.SID));
                    }
                }
            }
            // A paid finish deducts the returned RMB cost and removes the queue entry here; the
            // timer path only announces a QueueChange.
            if (_UpgradeType == BuildingUpgradeType.DirectlyFinish)
            {
                PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, _CostRMB);
                MSGQuequeManager.Inst.RemoveFromMSGQueue(_BuildingSID, MSGQueueType.BuildingUpgrade);
            }
            else
            {
                YoukiaUnity.App.YKApplication.Instance.GlobalEvent.DispatchEvent(MSGQueueState.QueueChange, MSGQueueType.BuildingUpgrade, _BuildingSID);
            }
            
            GetAwardManager.Instance.ShowGetAwardWindow(_List);
            // Always uses the upgrade-finished text, even at level 1, unlike the direct-finish
            // path of StartUpgradeOrDirectlyFinish.
            string alertMsg = Lang.get("BuildingUpgrade_LV1") + areaItemData.BuildingItemData.LV + " " +
                              areaItemData.BuildingItemData.GetName() + " " +
                              Lang.get("BuildingUpgrade_UpgradeFinish");
            PopViewManager.Instance.ShowFloatView(alertMsg);

            

            if (_CallBack != null)
            {
                _CallBack();	
            }
        });
    }

    /// <summary>
    /// 取消队列中的升级
    /// </summary>
    /// <param name="_BuildingSID"></param>
    public void CancleUpgradeQueue(long _BuildingSID, long _FunctionSID, long _BuildingAreaSID, YoukiaCore.CallBack _CallBack = null)
    {    //_BuildingSID 是 MSGQueueType
        // All cancel logic, including the network call and the callback, is left to
        // MSGQuequeManager.
        MSGQuequeManager.Inst.CancleQueue((MSGQueueType)_BuildingSID, _FunctionSID,_BuildingAreaSID,_CallBack);       
    }

    /// <summary>
    /// 获取建筑类型的同类型建筑 
    /// </summary>
    /// <returns></returns>
    public List<BuildingSID> GetTypeResBuildding(ResBuildingType _ResType)
    {
        // Returns the shared list for a known type and a new empty list for any other value, so
        // loops over the result simply do nothing.
        if (_ResType==ResBuildingType.House)
        {
            return mHouseS;
        }
        else if (_ResType == ResBuildingType.CropLand)
        {
            return mCropLandS;
        }
        else if (_ResType == ResBuildingType.StonePit)
        {
            return mStonePitS;
        }
        else if (_ResType == ResBuildingType.Sawmill)
        {
            return mSawmillS;
        }
        else if (_ResType == ResBuildingType.IronMine)
        {
            return mIronMineS;
        }
        return new List<BuildingSID>();
    }
    /// <summary>
    /// 获取相同的资源建筑
    /// </summary>
    /// <param name="_BuildingSID"></param>
    /// <returns></returns>
    public List<BuildingSID> GetSameTypeResBuildding(BuildingSID _BuildingSID)
    {
        // Returns the first group containing the SID. A non-resource SID gets a new one-element
        // list holding just that SID, which is what GetResBuildingPushSID and single harvests rely
        // on.
        if (mHouseS.Contains(_BuildingSID))
        {
            return mHouseS;
        }
        else if (mCropLandS.Contains(_BuildingSID))
        {
            return mCropLandS;
        }
        else if (mStonePitS.Contains(_BuildingSID))
        {
            return mStonePitS;
        }
        else if (mSawmillS.Contains(_BuildingSID))
        {
            return mSawmillS;
        }
        else if (mIronMineS.Contains(_BuildingSID))
        {
            return mIronMineS;
        }
        List<BuildingSID> res = new List<BuildingSID>();
        res.Add(_BuildingSID);
        return res;
    }
    

    /// <summary>
    /// 收获资源 (收获单个建筑就updata单个建筑的outputStartTime 
    /// </summary>
    /// <param name="_BuildingSID"></param>
    /// <param name="_IsHarvestSameType"></param>
    public void HarvestResource(long _BuildingSID, bool _IsHarvestSameType, YoukiaCore.CallBack _CallBack = null)
    {
        // When the output resource is not money and the warehouse reports overflow, a guide is
        // shown and the method returns before any request is sent.
        BuildingItemData itemData = GetMatchBuildingModel(_BuildingSID);
        ResType outputResType = (ResType)itemData.GetOutputType();
        
        if (outputResType != ResType.Res_Money && WarehouseModel.Inst.IsOverflow(outputResType))
        {
            FunctionGuide.Instance.GuideBuildingAndOpenCircleFunction((BuildingSID)_BuildingSID);
            PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_Tip11"));
            return;
        }
        List<BuildingSID> needHarvestSIDS;
        // With the same-type flag set, every building in the group is a candidate; only those
        // present in an area and unlocked are sent.
        if (_IsHarvestSameType)
        {
            needHarvestSIDS = GetSameTypeResBuildding((BuildingSID)_BuildingSID);
        }
        else
        {
            needHarvestSIDS =new List<BuildingSID>(){(BuildingSID)_BuildingSID};
        }
        List<BuildingItemData> needHarvestData = new List<BuildingItemData>();
        for (int i = 0; i < needHarvestSIDS.Count; i++)
        {
            BuildingItemData matchData = GetMatchBuildingModel(needHarvestSIDS[i]);
            if (matchData != null && matchData.IsUnLock())
            {
                needHarvestData.Add(matchData);
            }
        }
        // Builds a comma-separated SID list and trims the trailing comma; for example, SIDs 1 and
        // 2 become "1,2".
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < needHarvestData.Count; ++i)
        {
            sb.Append(needHarvestData[i].SID.ToString());
            sb.Append(",");
        }
        sb.Remove(sb.Length - 1, 1);
        GameNetBase.getNet<BuildingNet>().HarvestResource(sb.ToString(), delegate(int _StartTime, object _ReturnAward)
        {
            ErlArray awardArray = _ReturnAward as ErlArray;
            // Picks the sound config id by resource type; any type not listed keeps the default of
            // 12.
            long clip = 12;
            switch (outputResType)
            {
                case ResType.Res_Wood:
                    clip = 12;
                    break;
                case ResType.Res_Forage:
                    clip = 13;
                    break;
                case ResType.Res_Iron:
                    clip = 14;
                    break;
                case ResType.Res_Mineral:
                    clip = 15;
                    break;
                case ResType.Res_Money:
                    clip = 16;
                    break;
            }
            GameAudioManager.Inst.PlaySoundWithConfigID(clip);
            List<int> _passtime = new List<int>();
            // Elapsed time for each building is taken from its old start time before that time is
            // overwritten. The list stays index-aligned with needHarvestData for the fly animation
            // event.
            int current = YoukiaCore.TimeKit.GetSecondTime();
            for (int i = 0; i < needHarvestData.Count; ++i)
            {
                BuildingItemData _data = needHarvestData[i];

                _passtime.Add(current - _data.OutputStartTime);
                // Every harvested building gets the same start time returned by the server, and
                // its full-storage push is rescheduled from it.
                _data.OutputStartTime = _StartTime;
                // 计算推荐提示时间
                int hasHarvestTime = _data.OutputStartTime + _data.GetNullToFullOutputTime();
                if (hasHarvestTime > 0)
                {
                    string buildTip = Lang.get("MSGQueue_SDKPUSHTip2", PlayerModel.Inst.Nickname, _data.LV, _data.GetName());
                    LocalPushModel.Inst.SendLocalPush(
                        PushType.PUSH_RES_BUILD_FULL,
                        buildTip,
                        hasHarvestTime,
                        500000 + GetResBuildingPushSID(_data.SID));
                }
            }
            Main.Inst.GlobalEvent.DispatchEvent(MainGame.OneKeyShowHarvestFly, needHarvestData, _passtime);
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.BuildingBubble_Resource);
            List<AwardData> _List = PlayerModel.Inst.ParseAward(awardArray,2);
            // The float view shows only the first award's amount, labelled with this building's
            // output type.
            if (_List.Count > 0)
            {
                PopViewManager.Instance.ShowFloatView(new List<ItemData>(){ItemData.GetNewItemData((int) outputResType, null, _List[0].num)});
            }
            if (_CallBack != null)
            {
                _CallBack();	
            }
        });
    }
    /// <summary>
    /// 购买
    /// </summary>
    public void BuyTempQueue()
    {
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MonthCardView);
    }
    /// <summary>
    /// 队列检查
    /// </summary>
    public void CheckQueue()
    {
        // A null list counts as zero entries. The max-reached notice is shown only at a count of
        // exactly one; otherwise a confirm dialog offers the purchase window.
        List<MSGQueueItemData> mBuildingTempQueueMessages = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.BuildingTempQueue);
        int mBuildingTempQueueCount = mBuildingTempQueueMessages == null ? 0 : mBuildingTempQueueMessages.Count;
        if (mBuildingTempQueueCount == 1)
        {
            PopViewManager.Instance.ShowFloatView(Lang.get("BuildingUpgrade_HasReachMaxQueueNum"));
            return;
        }
        PopViewManager.Instance.ShowConfirmView(Lang.get("Vip_Tip14"), "", "", delegate(object[] _Data) 
        { 
            BuildingManager.Inst.BuyTempQueue(); 
        });
    }

    /// <summary>
    /// 解锁互动玩法
    /// </summary>
    /// <param name="bInit"></param>
    private void UnlockInteractiveBuildingS(bool bInit)
    {
        // Tries the same five buildings that IsInteractiveBuilding lists.
        UnlockjInteractiveBuilding(BuildingSID.Altar, bInit);
        UnlockjInteractiveBuilding(BuildingSID.MarketPlace, bInit);
        UnlockjInteractiveBuilding(BuildingSID.WineShop, bInit);
        UnlockjInteractiveBuilding(BuildingSID.Smithy, bInit);
        UnlockjInteractiveBuilding(BuildingSID.Mount, bInit);
    }

    /// <summary>
    /// 解锁互动玩法建筑
    /// </summary>
    /// <param name="_BuildingSID"></param>
    private void UnlockjInteractiveBuilding(BuildingSID _BuildingSID, bool bInit)
    {
        BuildingItemData itemData = GetMatchBuildingModel(_BuildingSID);
        // Sets level 1 only while the building is present, may unlock and is still at level 0 or
        // below, so repeated calls change nothing. UpdateFlourish is skipped during the initial
        // load.
        if (itemData != null && itemData.IsCanUnlock() && itemData.LV <= 0)
        {
            itemData.LV = 1;
            if (!bInit)
            {
                itemData.UpdateFlourish();
            }
        }
    }

    #region 验证提示条件
    /// <summary>
    /// 获取所有正在被升级的建筑数量
    /// </summary>
    /// <returns></returns>
    public int GetUpgradeBuildingNum()//改为MSG更新啦
    {
        // The count is owned by the message queue manager.
        return MSGQuequeManager.Inst.GetUpgradeBuildingNum();
    }

    /// <summary>
    /// 是否是内城的资源建筑
    /// </summary>
    /// <param name="_BuildingAreaID"></param>
    /// <returns></returns>
    public bool IsInnerResouceBuilding(long _BuildingAreaID)
    {
        // Compares area ids, not building SIDs; only these four areas count.
        if (_BuildingAreaID == 20024 || _BuildingAreaID == 20025 || _BuildingAreaID == 20026 || _BuildingAreaID == 20027)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 是否是资源建造
    /// </summary>
    /// <param name="_BuildingType"></param>
    /// <returns></returns>
    public bool IsResourceBuilding(BuildingSID _BuildingType)
    {
        // True only for SIDs contained in one of the five resource lists.
        if ( IsHouseBuilding(_BuildingType) ||
             IsSawmillBuilding(_BuildingType) ||
             IsStonePitBuilding(_BuildingType) ||
             IsIronMineBuilding(_BuildingType) ||
             IsCroplandBuilding(_BuildingType))
        {
            return true;
        }
        return false;
    }

    public bool IsHouseBuilding(BuildingSID _BuildingType)
    {
        return mHouseS.Contains(_BuildingType);
    }
    public bool IsSawmillBuilding(BuildingSID _BuildingType)
    {
        return mSawmillS.Contains(_BuildingType);
    }
    public bool IsIronMineBuilding(BuildingSID _BuildingType)
    {
        return mIronMineS.Contains(_BuildingType);
    }
    public bool IsStonePitBuilding(BuildingSID _BuildingType)
    {
        return mStonePitS.Contains(_BuildingType);
    }
    public bool IsCroplandBuilding(BuildingSID _BuildingType)
    {
        return mCropLandS.Contains(_BuildingType);
    }
    public bool IsCanLinkRoleBuilding(BuildingSID _BuildingSID)
    {
        // Any SID that is not interactive counts, including SIDs that no area holds.
        return !IsInteractiveBuilding(_BuildingSID);
    }
        

    /// <summary>
    /// 获取任意一个资源建筑,没有当前建筑区域icon
    /// </summary>
    /// <returns></returns>
    public long GetAnyResBuildingLessThan(ResBuildingType _ResBuildingType, int _LessThanLV)
    {
        // Among unlocked buildings of the type below the level limit, keeps the area with the
        // highest level; on equal levels the first one found wins. For example, levels 3, 5 and 7
        // with a limit of 6 pick the level-5 area. When none qualify, an area that can be built is
        // returned instead.
        List<BuildingSID> assignResourceBuildSIDs = GetAssignResBuildingSIDBy(_ResBuildingType);
        long matchBuildingAreaSID = 0;
        List<long> matchBuildingAreaSIDs = new List<long>();
        // Starting at int.MinValue lets the first candidate always replace the default.
        int perfectBuildingLV = int.MinValue;
        for (int i = 0; i < assignResourceBuildSIDs.Count; ++i)
        {
            BuildingAreaItemData matchBuildingAreaModel = GetMatchBuildingAreaModelByBuildingSID(assignResourceBuildSIDs[i]);
            if (matchBuildingAreaModel != null && matchBuildingAreaModel.BuildingItemData.IsUnLock() && matchBuildingAreaModel.BuildingItemData.LV < _LessThanLV)
            {
                if (matchBuildingAreaModel.BuildingItemData.LV > perfectBuildingLV)
                {
                    perfectBuildingLV = matchBuildingAreaModel.BuildingItemData.LV;
                    matchBuildingAreaSID = matchBuildingAreaModel.BuildingAreaSID;
                }
                matchBuildingAreaSIDs.Add(matchBuildingAreaModel.BuildingAreaSID);
            }
        }
        if (matchBuildingAreaSIDs.Count <= 0)
        {
            matchBuildingAreaSID = GetAnyResBuildingCanUnlock(_ResBuildingType);
        }
        return matchBuildingAreaSID;
    }

    /// <summary>
    /// 获取可以创建的资源建筑
    /// </summary>
    /// <param name="_ResBuildingType"></param>
    /// <returns></returns>
    public long GetAnyResBuildingCanUnlock(ResBuildingType _ResBuildingType)
    {
        // Converts through relativeBuildingType by integer position, so ResBuildingType values
        // must stay within that list's five entries.
        return GetAnyResBuildingCanUnlock(relativeBuildingType[(int)_ResBuildingType]);
    }
    public long GetAnyResBuildingCanUnlock(BuildingType _ResBuildingType)
    {
        List<BuildingAreaItemData> canBuildArea;
        long nextBuildingSID;
        // Returns the first buildable empty area of the type. If none can be built yet, it returns
        // the empty area with the lowest precondition, or the first area in the dictionary when no
        // empty area accepts the type.
        canBuildArea = GetTotalCanBuildBuildingArea(_ResBuildingType, out nextBuildingSID);
        if (canBuildArea.Count == 0)//找不到可创造的资源
        {
            return nextBuildingSID;
        }
        return canBuildArea[0].BuildingAreaSID;
    }

    /// <summary>
    /// 获取到达了指定建筑等级的建筑类型的数量
    /// </summary>
    /// <param name="_ResBuildingType"></param>
    /// <param name="_NeedReachLV"></param>
    /// <returns></returns>
    public int GetResBuildingReachLVCountBy(ResBuildingType _ResBuildingType, int _NeedReachLV)
    {
        // Counts unlocked buildings of the type at or above the level; buildings that no area
        // holds are skipped.
        int count = 0;
        List<BuildingSID> resBuildingType = GetAssignResBuildingSIDBy(_ResBuildingType);
        List<BuildingSID> matchResBuildingType = new List<BuildingSID>();
        for (int i = 0; i < resBuildingType.Count; i++)
        {
            BuildingItemData data = GetMatchBuildingModel(resBuildingType[i]);
            if (data != null && data.IsUnLock() && data.LV >= _NeedReachLV)
            {
                matchResBuildingType.Add(resBuildingType[i]);
            }
        }
        count = matchResBuildingType.Count;
        return count;
    }

    /// <summary>
    /// 历史原因指定的建筑类型位置可以构建什么建筑
    /// </summary>
    /// <param name="_ResBuildingType"></param>
    /// <returns></returns>
    private List<BuildingSID> GetAssignResBuildingSIDBy(ResBuildingType _ResBuildingType)
    {
        // Returns a shared list for the five known types and a new empty list for any other value.
        List<BuildingSID> assignTypeBuildingSIDs = new List<BuildingSID>();
        switch (_ResBuildingType)
        {
            case ResBuildingType.House:
                assignTypeBuildingSIDs = mHouseS;
                break;
            case ResBuildingType.CropLand:
                assignTypeBuildingSIDs = mCropLandS;
                break;
            case ResBuildingType.Sawmill:
                assignTypeBuildingSIDs = mSawmillS;
                break;
            case ResBuildingType.IronMine:
                assignTypeBuildingSIDs = mIronMineS;
                break;
            case ResBuildingType.StonePit:
                assignTypeBuildingSIDs = mStonePitS;
                break;
        }
        return assignTypeBuildingSIDs;
    }

    /// <summary>
    /// 是否互动玩穿的建筑
    /// </summary>
    /// <param name="_BuildingEnum"></param>
    /// <returns></returns>
    public bool IsInteractiveBuilding(BuildingSID _BuildingEnum)
    {
        // Exactly these five SIDs are treated as interactive; they are excluded from queues, role
        // links and upgrade picks elsewhere in the class.
        if (_BuildingEnum==BuildingSID.WineShop ||
            _BuildingEnum == BuildingSID.Altar ||
            _BuildingEnum == BuildingSID.MarketPlace ||
            _BuildingEnum == BuildingSID.Smithy ||
            _BuildingEnum == BuildingSID.Mount)
        {
            return true;
        }
        return false;
    }
       /// <summary>
       /// 获取所有建筑升级的系数(酒馆 猎手工会 奇迹祭坛 市场使用1级的)
       /// </summary>
       /// <returns></returns>
    public int GetAllBuildingSAwardcasfactor()
    {
        // Walks every enum value and skips missing or fake buildings. An interactive building
        // above level 0 adds only its level-1 factor; any other adds the factors for levels 1
        // through LV, so level 3 adds f(1)+f(2)+f(3), and level 0 adds nothing.
        int cout = 0;
        foreach (BuildingSID buildingSID in Enum.GetValues(typeof(BuildingSID)))
        {
            BuildingItemData data = GetMatchBuildingModel((int)buildingSID);
            if (data != null && !data.IsFake)
            {
                if (IsInteractiveBuilding(buildingSID) && data.LV > 0)
                {
                    cout += data.GetAwardcasfactor(1);
                }
                else
                {
                        for (int i = 0; i < data.LV; i++)
                        {
                            cout += data.GetAwardcasfactor(i+1);
                        }
                }
            }
        }
        return cout;
    }

    /// <summary>
    /// 获取建筑升级队列的总数
    /// </summary>
    /// <returns></returns>
    public int GetBuildingUpgradeQueueCount()
    {
        // The limit comes from the current VIP config, the same value GetIdleBuildingQueuePos
        // uses.
        return VIPModel.Inst.GetCurrentBaseConfig().BuildingQueue;
    }

    /// <summary>
    /// 根据解锁的建筑升级队列数量获取需要达成的VIP等级
    /// </summary>
    /// <param name="_UnlockQueueCount"></param>
    /// <returns></returns>
    public int GetNeedVIPLVOfUnlockBuildingUpgradeQueueCountOf(int _UnlockQueueCount)
    {
        // Returns the array index of the first config allowing at least the requested queue count
        // and treats that index as the VIP level, so the configs must be ordered by level starting
        // at 0. When none match, it logs a warning and returns int.MaxValue.
        VipConfig[] vipConfigs = YoukiaCore.ConfigManager.Instance.GetConfigDic<VipConfig>();
        for (int i = 0; i < vipConfigs.Length; ++i)
        {
            if (vipConfigs[i].BuildingQueue >= _UnlockQueueCount)
            {
                return i;
            }
        }
        YoukiaCore.Log.Warning("数据错误！");
        return int.MaxValue;
    }
    #endregion
    //随机一个能升级的建筑
    public BuildingSID RandomCanUpgradeBuilding()
    {
        // 找不到可升级建筑就升级都城吧
        List<long> canUpgradeSIDS = new List<long>();
        // Collects the building SID of every area that passes IsCanUpgrade; when none pass, the
        // result falls back to LordMansion.
        foreach (long vKey in mBuildingAreaModel.Keys)
        {
            if (IsCanUpgrade(mBuildingAreaModel[vKey].BuildingItemData.SID))
            {
                canUpgradeSIDS.Add(mBuildingAreaModel[vKey].BuildingItemData.SID);
            }
        }
        if (canUpgradeSIDS.Count == 0)
        {
            return BuildingSID.LordMansion;
        }
        else
        {
            int id = UnityEngine.Mathf.CeilToInt(UnityEngine.Random.Range(0f, canUpgradeSIDS.Count - 1));
            return (BuildingSID)canUpgradeSIDS[id];
        }      
    }
    
    private bool IsCanUpgrade(long _BuildingSID)
    {
        // A building qualifies when it is present, not interactive, not already in the upgrade
        // queue, and either unlockable or able to rise a level.
        BuildingItemData _itemData = GetMatchBuildingModel(_BuildingSID);
        if (_itemData != null && !IsInteractiveBuilding((BuildingSID)_BuildingSID) && !MSGQuequeManager.Inst.IsInMSGQueue(_BuildingSID,MSGQueueType.BuildingUpgrade))
        {
            if (_itemData.IsCanUnlock() || _itemData.IsCanPromoteLV())
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 获取所有快速队列建筑
    /// </summary>
    /// <returns>包含等级高建筑的list</returns>
    public List<BuildingAreaItemData> GetAllQuickQueueShowBuildings()
    {
        // Keeps areas that hold a building that is not interactive, can be unlocked, is below max
        // level and is not a placeholder.
        var itemDatas = new List<BuildingAreaItemData>();
        List<BuildingAreaItemData> areas = new List<BuildingAreaItemData>(mBuildingAreaModel.Values);
        for (int i = 0; i < areas.Count; i++)
        {
            if (areas[i].BuildingItemData.SID != -1 
                && !IsInteractiveBuilding((BuildingSID)areas[i].BuildingItemData.SID) 
                && areas[i].BuildingItemData.IsCanUnlock()
                && !areas[i].BuildingItemData.IsInMaxLV()
                && !areas[i].BuildingItemData.IsFake)
            {
                itemDatas.Add(areas[i]);
            }
        }
        return itemDatas;
    }

    /// <summary>
    /// 主界面左下角临时队列是否需要显示可点击的小红点
    /// </summary>
    public bool NeedShowMainTempQueueRedPoint
    {
        // True only when the city-queue flag is set and the main screen has not yet been checked.
        get { return mNeedShowCityQueueTempQueueRedPoint && !MainHasCheckTempQueue; }
    }
    /// <summary>
    /// 主界面滑动出现的全部建筑升级界面
    /// </summary>
    public bool MainHasCheckTempQueue
    {
        get { return mMainHasCheckTempQueue; }
        set
        {
            // The red-point event fires only on an actual change, so assigning the current value
            // does nothing.
            if (mMainHasCheckTempQueue != value)
            {
                mMainHasCheckTempQueue = value;
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.TempQueue_RedPointUpdate);
            }            
        }
    }
    /// <summary>
    /// 打开全部建筑升级界面获取互动玩法结束是否要显示免费队列红点
    /// </summary>
    public bool NeedShowCityQueueTempQueueRedPoint  
    {
        get { return mNeedShowCityQueueTempQueueRedPoint; }
        set 
        {
            // Same change-only dispatch as MainHasCheckTempQueue; both feed
            // NeedShowMainTempQueueRedPoint.
            if (mNeedShowCityQueueTempQueueRedPoint != value)
            {
                mNeedShowCityQueueTempQueueRedPoint = value;
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.TempQueue_RedPointUpdate);
            }    
        }
    }
    /// <summary>
    /// 判断当前是否可以添加免费队列
    /// </summary>
    /// <returns></returns>
    public bool CanAddTempQueues()
    {
        // True only when no temp-queue entry exists.
        List<MSGQueueItemData> mBuildingTempQueueMessages = MSGQuequeManager.Inst.GetMSGQueueListByType(MSGQueueType.BuildingTempQueue);
        if (mBuildingTempQueueMessages.Count <= 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// 判断所有建筑都达到了最大等级
    /// </summary>
    /// <returns></returns>
    public bool IsAllBuildingReachMaxLevel()
    {
        // Areas with SID -1 are ignored, so an empty dictionary or one with only such areas
        // returns true.
        List<BuildingAreaItemData> areas = new List<BuildingAreaItemData>(mBuildingAreaModel.Values);
        for (int i = 0; i < areas.Count; i++)
        {
            if (areas[i].BuildingItemData.SID != -1
                && areas[i].BuildingItemData.GetMaxLV() > areas[i].BuildingItemData.LV)
            {
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// 判断建筑是否解锁
    /// </summary>
    /// <param name="sid">Sid.</param>
    public bool IsLock(BuildingSID sid){
		// A building that no area holds counts as locked.
		BuildingItemData itemData = GetMatchBuildingModel(sid);
		if (null == itemData) {
			return true;
		}
		return !itemData.IsUnLock ();
    }
    /// <summary>
    /// 获得某些类型建筑空出能用来建造的这些类型个数
    /// </summary>
    /// <returns>The total can build count by.</returns>
    public int GetTotalCanBuildCountBy(BuildingType _BuildingType)
    {
        // Each SID is tested on a new BuildingItemData built from the SID alone, not on the stored
        // model. An unknown type leaves the list empty and returns 0.
        int _canbuild = 0;
        List<BuildingSID> targetBuildingSIDS = new List<BuildingSID>();
        switch (_BuildingType)
        {
            case BuildingType.House:
                targetBuildingSIDS = mHouseS;
                break;
            case BuildingType.Cropland:
                targetBuildingSIDS = mCropLandS;
                break;
            case BuildingType.Sawmill:
                targetBuildingSIDS = mSawmillS;
                break;
            case BuildingType.IronMine:
                targetBuildingSIDS = mIronMineS;
                break;
            case BuildingType.StonePit:
                targetBuildingSIDS = mStonePitS;
                break;
        }
        int lordVauleLv = GetMatchBuildingModel(BuildingSID.LordMansion).LV;
        for (int i = 0; i < targetBuildingSIDS.Count; i++)
        {
            BuildingItemData data = new BuildingItemData((int)targetBuildingSIDS[i]);
            if (data.IsCanUnlock())
            {
                ++_canbuild;
            }
        }
        return _canbuild;
    }
    /// <summary>
    /// 获得都城等级个数能用来建造的建筑区域
    /// beginwith1037 在建筑升级预览界面上的表格数据根据version 从cfg文件读取
    /// </summary>
    /// <returns>The total can build building area.</returns>
    /// <param name="_NextBuldingAreaSID">Next building icon.</param>
    [Obsolete]
    public List<BuildingAreaItemData> GetTotalCanBuildBuildingArea(out long _NextBuldingAreaSID)
    {
        // Throws on an empty dictionary because of buildingAreas[0]. Among empty areas, the one
        // with the lowest precondition becomes the next area; for example, preconditions 5, 3 and
        // 8 select the area with 3.
        List<BuildingAreaItemData> res = new List<BuildingAreaItemData>();
        List<BuildingAreaItemData> buildingAreas = new List<BuildingAreaItemData>(mBuildingAreaModel.Values);
        _NextBuldingAreaSID = buildingAreas[0].BuildingAreaSID;
        int _nextBuildingNeedLordMansionLv = int.MaxValue;
        for (int i = 0; i < buildingAreas.Count; i++)
        {
            if (buildingAreas[i].IsEmptyArea())
            {
                if (buildingAreas[i].IsCanBuild())
                {
                    res.Add(buildingAreas[i]);
                }
                if (_nextBuildingNeedLordMansionLv > buildingAreas[i].BaseConfig.Precondition)
                {
                    _nextBuildingNeedLordMansionLv = buildingAreas[i].BaseConfig.Precondition;
                    _NextBuldingAreaSID = buildingAreas[i].BuildingAreaSID;
                }
            }
        }
        return res;
    }
    /// <summary>
    /// 按某种资源类型获得能用来建造的建筑区域
    /// beginwith1037 在建筑升级预览界面上的表格数据根据version 从cfg文件读取
    /// </summary>
    /// <param name="_ResBuildingType">resource区分那个区域的资源type.</param>
    /// <param name="_NextBuldingAreaSID">不可提前建造资源的最小id</param>
    /// <returns></returns>
    public List<BuildingAreaItemData> GetTotalCanBuildBuildingArea(BuildingType _ResBuildingType, out long _NextBuldingAreaSID)
    {
        List<BuildingAreaItemData> res = new List<BuildingAreaItemData>();
        List<BuildingAreaItemData> buildingAreas = new List<BuildingAreaItemData>(mBuildingAreaModel.Values);
        _NextBuldingAreaSID = buildingAreas[0].BuildingAreaSID;
        int _nextBuildingNeedLordMansionLv = int.MaxValue;
        for (int i = 0; i < buildingAreas.Count; i++)
        {
            if (buildingAreas[i].IsEmptyArea())
            {
                // Only empty areas whose configured BuildType list includes the requested type are
                // considered; the rest follows the untyped overload.
                List<int> buildTypes = new List<int>(buildingAreas[i].BaseConfig.BuildType);
                if (buildTypes.Contains((int)_ResBuildingType))
                {
                    if (buildingAreas[i].IsCanBuild())
                {
                    res.Add(buildingAreas[i]);
                }
                if (_nextBuildingNeedLordMansionLv > buildingAreas[i].BaseConfig.Precondition)
                {
                    _nextBuildingNeedLordMansionLv = buildingAreas[i].BaseConfig.Precondition;
                    _NextBuldingAreaSID = buildingAreas[i].BuildingAreaSID;
                }
            }
        }
        }
        return res;
    }
    /// <summary>
    /// 根据类型获取了类型建筑中的SIDS
    /// </summary>
    /// <param name="_Type">建筑类型</param>
    /// <returns></returns>
    public List<BuildingSID> GetTypeBuildingSIDS(int _Type)
    {
        // Maps numeric type codes to SIDs. The resource codes return the shared lists, so adding
        // to the result would change classification; unknown codes return an empty list.
        List<BuildingSID> res = new List<BuildingSID>();
        switch (_Type)
        {
            //都城
            case 1:
                res.Add(BuildingSID.LordMansion);
                break;
            //木场                        
            case 2:
                res = mSawmillS;
                break;
            //矿石厂
            case 3:
                res = mIronMineS;
                break;
            //大理石厂                        
            case 4:
                res = mStonePitS;
                break;
            //农场                        
            case 5:
                res = mCropLandS;
                break;
            //仓库
            case 6:
                res.Add(BuildingSID.WareHouse);
                break;
            //房屋                        
            case 7:
                res = mHouseS;
                break;
            //守城棚                        
            case 8:
                res.Add(BuildingSID.DefensiveWall);
                break;
            //军帐
            case 9:
                res.Add(BuildingSID.Barrack);
                break;
            //征兵所
            case 10:
                res.Add(BuildingSID.Invalides);
                break;
            //科技所
            case 11:
                res.Add(BuildingSID.TechnologyAcademy);
                break;
            //兵法所                        
            case 12:
                res.Add(BuildingSID.StrategyAcademy);
                break;
            //武器所                        
            case 13:
                res.Add(BuildingSID.Armoury);
                break;
            //铸币厂
            case 14:
                res.Add(BuildingSID.Mintage);
                break;
            //酒馆
            case 21:
                res.Add(BuildingSID.WineShop);
                break;
            //平倭坛                        
            case 22:
                res.Add(BuildingSID.Altar);
                break;
            //市场                        
            case 23:
                res.Add(BuildingSID.MarketPlace);
                break;
            //铁匠铺
            case 24:
                res.Add(BuildingSID.Smithy);
                break;
            //钱庄
            case 25:
                res.Add(BuildingSID.Treasury);
                break;
            //黑市
            case 26:
                res.Add(BuildingSID.BlackMarket);
                break;
            //马厩                        
            case 27:
                res.Add(BuildingSID.Mount);
                break;
        }
        return res;
    }
    /// <summary>
    /// 获取区域现在可以用来的建造的SID和那些类型的建筑已经建造的SID
    /// </summary>
    /// <param name="_BuildingType"></param>
    /// <param name="_hasBuildCount"></param>
    /// <returns></returns>
    public List<BuildingSID> GetAreaNowCanBuildingSIDByBuildingType(BuildingType _BuildingType, out int _hasBuildCount)
    {
        // Copies the type's SIDs, then removes and counts each one found in any area. For example,
        // with six cropland SIDs of which two are placed, it returns the other four and sets the
        // count to 2. An unknown type returns an empty list and a count of 0.
        List<BuildingSID> res = new List<BuildingSID>();
        List<BuildingSID> buidlingTypeSIDs = new List<BuildingSID>();
        switch (_BuildingType)
        {
            case BuildingType.House:
                buidlingTypeSIDs = mHouseS;
                break;
            case BuildingType.Cropland:
                buidlingTypeSIDs = mCropLandS;
                break;
            case BuildingType.Sawmill:
                buidlingTypeSIDs = mSawmillS;
                break;
            case BuildingType.IronMine:
                buidlingTypeSIDs = mIronMineS;
                break;
            case BuildingType.StonePit:
                buidlingTypeSIDs = mStonePitS;
                break;
        }
        for (int i = 0; i < buidlingTypeSIDs.Count; i++)
        {
            BuildingSID _bSID = buidlingTypeSIDs[i];
            res.Add(_bSID);
        }
        _hasBuildCount = 0;
        List<BuildingAreaItemData> buidlingModels = new List<BuildingAreaItemData>(mBuildingAreaModel.Values);
        for (int i = 0; i < buidlingTypeSIDs.Count; i++)
        {
            for (int j = 0; j < buidlingModels.Count; j++)
            {
                if (buidlingModels[j].BuildingItemData.SID == (int)buidlingTypeSIDs[i])
                {
                    _hasBuildCount += 1;
                    res.Remove(buidlingTypeSIDs[i]);
                    break;
                }
            }
        }
        return res;
    }
    /// <summary>
    /// 开始研发
    /// </summary>
    /// <param name="_BuildingSID"></param>
    /// <param name="_TechnologySID"></param>
    /// <param name="_DevelopmentType"></param>
    /// <param name="_CallBack"></param>
    public void StartDevelopment(long _BuildingSID, long _TechnologySID, BuildingDevelopmentType _DevelopmentType, YoukiaCore.CallBack<long, int, int> _CallBack = null)
    {
        // No local state changes; the callback receives the technology SID together with the start
        // and end times from the server.
        GameNetBase.getNet<BuildingNet>().StartDevelopment(_BuildingSID, _TechnologySID, (int)_DevelopmentType, delegate(int _UpgradeStartTime, int _EndTime)
            {
                if (_CallBack != null)
                {
                    _CallBack(_TechnologySID, _UpgradeStartTime, _EndTime);	
                }
            });
    }

    /// <summary>
    /// 完成研发
    /// </summary>
    /// <param name="_BuildingSID"></param>
    /// <param name="_TechnologySID"></param>
    /// <param name="_DevelopmentType"></param>
    /// <param name="_CallBack"></param>
    public void FinishDevelopment(long _BuildingSID, long _TechnologySID, BuildingDevelopmentType _DevelopmentType, YoukiaCore.CallBack<int, int, int> _CallBack = null)
    {
        // Passes the server's building SID, SID and RMB cost to the callback unchanged.
        GameNetBase.getNet<BuildingNet>().FinishDevelopment(_BuildingSID, _TechnologySID, (int)_DevelopmentType, delegate(int _ReturnBuildingSID, int _SID, int _CostRmb)
        {
            if (_CallBack != null)
            {
                _CallBack(_ReturnBuildingSID, _SID, _CostRmb);	
            }
        });
    }
    /// <summary>
    /// 销毁
    /// </summary>
    public void Dispose()
    {
        // Disposes each item data before clearing the areas. Resetting MainHasCheckTempQueue goes
        // through its setter, so the red-point event fires if the flag was true.
        List<BuildingAreaItemData> areas = new List<BuildingAreaItemData>(mBuildingAreaModel.Values);
        for (int i = 0; i < areas.Count; i++)
        {
            areas[i].BuildingItemData.Dispose();
        }
        mBuildingAreaModel.Clear();
        MainHasCheckTempQueue = false;
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueTimerOver, HandleBuildingUpgrade);
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.StartBuild, StartBuild);
        YoukiaUnity.App.YKApplication.Instance.GlobalEvent.RemoveEvent(eNameUI.CancelBuild, CancelBuild);
        // Clearing the singleton must come last, after the handlers are removed, so a later Inst
        // access starts cleanly.
        mInst = null;
    }

    public int GetOutputRateByType (ResBuildingType _type) {
        int res = 0;
        List<BuildingSID> buildingSids = GetTypeResBuildding(_type);
        for (int i = 0; i < buildingSids.Count; ++i)
        {
            BuildingItemData buildingItemData = GetMatchBuildingModel(buildingSids[i]);
            if (buildingItemData != null)
            {
                // Sums next-level output rates with promotion for every present building of the
                // type.
                res += buildingItemData.GetNextOutputRate(true);
            }
        }
        return res;
    }
	
	public int GetOutcurrentRateByType(ResBuildingType _type) 
    {
        int res = 0;
        List<BuildingSID> buildingSids = GetTypeResBuildding(_type);
        for (int i = 0; i < buildingSids.Count; ++i)
        {
            BuildingItemData buildingItemData = GetMatchBuildingModel(buildingSids[i]);
            if (buildingItemData != null)
            {
                    // Sums current output rates with promotion, matching GetTotalOutputRate(type,
                    // true).
                    res += buildingItemData.GetOutputRate(true);
                }
        }
        return res;
	}
}
