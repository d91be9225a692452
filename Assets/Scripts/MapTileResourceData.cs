/*
 * Holds the client-side state of one resource tile on the map and turns it into collect rates,
 * menu actions and network requests. HandleServceData fills spriteId, OwnerInfo and armyData from
 * a server ErlArray. spriteId then keys the lazily loaded MapResourseConfig, whose type field
 * decides both Type and which actions GetTileFuncList offers. The collect-rate methods read
 * output[0] as the resource type and output[1] as the base value, then scale it through
 * AddAttrModel or through armyData's additions. UseMapTileFunction and the garrison helpers open
 * confirm or formation-selection windows whose callbacks send MapNet requests and, on reply,
 * update formations and local models.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using YoukiaCore;

/// <summary>
/// Per-tile state and the UI and network actions live on the same object, so the instance itself is
/// handed to windows and captured by the request callbacks.
/// </summary>
public class MapTileResourceData :MapTileData
{
    /// <summary>
    /// Filled by Config on first read from spriteId and then kept for the life of the object.
    /// </summary>
    private MapResourseConfig config;
    /// <summary>
    /// Full icon path, built once by Icon from the season in effect at that first read.
    /// </summary>
    private string icon;

    public override MapInfoType Type
    {
        get
        {
            // Config.type 0 or 2 maps to resource; any other value, including 1, maps to
            // resource2. Because Config is lazy, the first read of Type also loads the config.
            if(Config.type ==0|| Config.type == 2)
            {
                return MapInfoType.resource;
            }
            return MapInfoType.resource2;
        }
    }
    public MapResourseConfig Config
    {
        get
        {
            // Looks up by spriteId only while the cached value is null, so a null lookup result is
            // retried on every read.
            if (this.config == null)
            {
                this.config = ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(this.spriteId, null);
            }
            return this.config;
        }
    }
    /// <summary>
    /// Set by HandleServceData, by the ChaKan server reply and by InitNpcFormationInfoData. It can
    /// stay null for a resource tile whose army is not mine outside cross-server maps, which is why
    /// IsMySociatyData checks it for null.
    /// </summary>
    public OtherPlayerInfoData OwnerInfo;

    public int defArmyPageNum;

    public override string Name
    {
        get
        {
            return this.Config.name;
        }
    }
    public override int Lv
    {
        get
        {
            return this.Config.Lv;
        }
    }
    public override string Icon
    {
        get
        {
            // Built once and cached; a later season change does not rebuild the path.
            if (this.icon == null)
            {
                SeasonConfig seasonConfig = SeasonModel.Instance.GetCurSeasonConfig();
                this.icon = seasonConfig.mapIconPath + Config.UIIcon;
            }
            return icon;
        }
    }

    /// <summary>
    /// Returns the tile's collect rate as an int. resource2 tiles return output[1] as is. Without
    /// an army, the rate comes from AddAttrModel using only the SocialCity and ActivityBuff sources
    /// for this tile's town. With an army, cross-server maps use AddAttrModel's two-argument
    /// overload, and other maps scale output[1] by the army's own base addition.
    /// </summary>
    public virtual int GetAmryCollectBaseSpeed()
    {
        if (MapInfoType.resource2 == this.Type)
        {
            // resource2 tiles get no additions. The int cast truncates the config value, so 12.9
            // becomes 12.
            return (int)this.Config.output[1];
        }
        if (this.armyData == null)
        {
            ResType resType = (ResType)(int)this.Config.output[0];
            int baseValue = (int)this.Config.output[1];
            List<AddAttrSource> addAttrSources = new List<AddAttrSource>();
            addAttrSources.Add(AddAttrSource.SocialCity);
            addAttrSources.Add(AddAttrSource.ActivityBuff);
            // Both sources pass through GetAllfluenceListForSource before use. The final false
            // argument differs from the true that GetAmryCollectSpeedAdditionFortype passes in its
            // own no-army case.
            List<AddAttrSource> influenceAllList = AddAttrModel.Instance.GetAllfluenceListForSource(addAttrSources);
            return (int)AddAttrModel.Instance.GetFinalCollectRateAfterInfluence(
                baseValue,
                resType
                ,(this.GetAreaTownSid)
                ,influenceAllList
                ,false
                );
        }
        else
        {
            if(MapModel.Inst.currMapType== MapType.CrossServer)
            {
                return (int)AddAttrModel.Instance.GetFinalCollectRateAfterInfluence(
                   (int)this.Config.output[1],
                   (ResType)((int)this.Config.output[0]))
                  ;
            }
            // output[1] is truncated to int before scaling. For example, output[1] = 100 and
            // collectBaseAddition() = 0.255 give 100 * 1.255 = 125.5, which returns 125.
            float addValue = (int)this.Config.output[1] *(1 + this.armyData.collectBaseAddition());
            return (int)addValue;
        }
    }


    /// <summary>
    /// 资源采集属性详情
    /// </summary>
    public List<MileTileAttr> GetArmyCollectAddAttr()
    {
        // Builds one detail row per bonus source, so the UI can show each source's share
        // separately for this tile's town.
        ResType resType = (ResType)(int)Config.output[0];
       
        List<MileTileAttr> addAttrs = new List<MileTileAttr>();
        // Enum.GetValues yields each defined AddAttrSource value. The one-element source list
        // below is reused on every pass.
        Array eunmRes = System.Enum.GetValues(typeof(AddAttrSource));

        List<AddAttrSource> addAttrSources = new List<AddAttrSource>();
        for (int i = 0; i < eunmRes.Length; i++)
        {
            // Cleared on each pass so only the current source is queried; without it, each query
            // would include all earlier sources too.
            addAttrSources.Clear();
            AddAttrSource tempSource = (AddAttrSource)eunmRes.GetValue(i);
            addAttrSources.Add(tempSource);
            KeyValuePair<double, double> valuePair = AddAttrModel.Instance.GetAddAttrInTown(resType, this.GetAreaTownSid, addAttrSources);
            // Key is stored as the constant part and Value as the percent part. Sources with both
            // at zero or below are skipped, so the returned list can be empty.
            if (valuePair.Key > 0 || valuePair.Value > 0)
            {
                MileTileAttr tileAttr = new MileTileAttr();
                tileAttr.source = tempSource;
                tileAttr.AddConstant = valuePair.Key;
                tileAttr.AddPercent = valuePair.Value;
                addAttrs.Add(tileAttr);
            }
        }
        return addAttrs;
    }

     /// <param name="additiontype">
     /// type 0:全部 1:0:资源buff 2:社交城池
     /// </param>
    public virtual int GetAmryCollectSpeedAdditionFortype(int additiontype)
    {
        if (this.armyData == null)
        {
            ResType resType = (ResType)(int)this.Config.output[0];
            int baseValue = (int)this.Config.output[1];
            List<AddAttrSource> addAttrSources = new List<AddAttrSource>();
            if (additiontype == 0)
            {
                // Replaces the empty list created above rather than adding to it.
                addAttrSources = AddAttrModel.Instance.GetAllfluenceListForSource(null);
            }
            else if (additiontype == 1)
            {
                addAttrSources.Add(AddAttrSource.ActivityBuff);
            }
            else if (additiontype == 2)
            {
                List<long> cityIdList = SociatySystemModel.Inst.CityIdList;
                if (cityIdList.Contains(this.GetAreaTownSid))
                {
                    addAttrSources.Add(AddAttrSource.SocialCity);
                }
            }

            return (int)AddAttrModel.Instance.GetFinalCollectRateAfterInfluence(
                baseValue,resType,
               this.GetAreaTownSid,
                addAttrSources, true);
        }
        // additiontype indexes collectAdditionList directly, so it must be within that list's
        // bounds. For example, output[1] = 200 and an entry of 0.1 give 20.
        float addValue = (int)this.Config.output[1] * (this.armyData.collectAdditionList[additiontype]);
        return (int)addValue;
    }

    /// <summary>
    /// 显示本地单机AddAddition
    /// </summary>
    /// <param name="additiontype">
    ///  type 0:全部 1:0:资源buff 2:社交城池 </param>
    public virtual int GetLocalAmryCollectSpeedAdditionFortype(int additiontype)
    {
        int baseValue = (int)this.Config.output[1];
        if (this.Type == MapInfoType.resource2)
        {
            return baseValue;
        }
        ResType resType = (ResType)(int)this.Config.output[0];
        List<AddAttrSource> addAttrSources = new List<AddAttrSource>();
        if (additiontype == 0)
        {
            addAttrSources = AddAttrModel.Instance.GetAllfluenceListForSource(null);
        }
        else if (additiontype == 1)
        {
            addAttrSources.Add(AddAttrSource.ActivityBuff);
        }
        else if (additiontype == 2)
        {
            List<long> cityIdList = SociatySystemModel.Inst.CityIdList;
            if (cityIdList.Contains(this.GetAreaTownSid))
            {
                addAttrSources.Add(AddAttrSource.SocialCity);
            }
        }
        return (int)AddAttrModel.Instance.GetFinalCollectRateAfterInfluence(
        baseValue, resType,
        this.GetAreaTownSid,
        addAttrSources, false);
       
    }
    /// <summary>
    /// The base class parses its part first. Then arr.Value[1] is read as an ErlArray whose first
    /// element is a type code; the elements after it depend on that code, and num walks through
    /// them in order.
    /// </summary>
    public override void HandleServceData(ErlArray arr)
    {
        base.HandleServceData(arr);
    //    [uniqueId, tuple{type, tupe{uid, army_id, start_time, end_time, bear}),
    //是否是宗门商会（0:不是，1:是）｝］
        ErlArray infoArr = arr.Value[1] as ErlArray;
		int num = 0;
        // This local Type hides the property and comes from the server payload, not from Config.
        // Codes other than resource and resource2 leave spriteId, armyData and OwnerInfo as they
        // were.
        MapInfoType Type = (MapInfoType)GameUtils.Str2Int(infoArr.Value[num++].getValueString());
		switch (Type) {
		case MapInfoType.resource:
			{
                // Sets spriteId, which Config uses the first time it loads.
                this.spriteId = GameUtils.Str2Int(infoArr.Value[num++].getValueString());
                // Army tuple layout: 0 owner uid, 1 army sid, 2 start time, 3 end time, 4 bear.
                // Cross-server maps also read 5 and 6.
                ErlArray valueErlArray = infoArr.Value[num++] as ErlArray;
                MapArmyData mapArmyData = new MapArmyData();
                        mapArmyData.userUid = valueErlArray.Value [0].getValueString ();
                        mapArmyData.armySid = GameUtils.Str2Int (valueErlArray.Value [1].getValueString ());
                        mapArmyData.startTime = GameUtils.Str2Int (valueErlArray.Value [2].getValueString ());
                        mapArmyData.endTime = GameUtils.Str2Int (valueErlArray.Value [3].getValueString ());
                        mapArmyData.bear = GameUtils.Str2Int (valueErlArray.Value [4].getValueString ());
                        // The army's destination is this tile, marked as a resource with this
                        // spriteId and in Collect server state.
                        mapArmyData.endPos =  new Vector2(this.u, this.v);
                        mapArmyData.ServerState = FormationServerState.Collect;
                        mapArmyData.endPosype = MapInfoType.resource;
                        mapArmyData.endPosInfo = this.spriteId;
                // OwnerInfo is filled here only for my own army. For others it keeps its previous
                // value, possibly null, unless the cross-server branch below creates one.
                if (mapArmyData.IsMineArmy)
                {
                    OwnerInfo =  PlayerModel.Inst.GetPlayerInfoData();
                }

                this.armyData = mapArmyData;
                       
                // Cross-server payloads carry two more fields: the army group uid, stored on
                // OwnerInfo (created if missing), and ArmyNum.
                if (MapType.CrossServer == MapModel.Inst.currMapType) {
						if (OwnerInfo == null) {
							OwnerInfo = new OtherPlayerInfoData ();
						}
                        OwnerInfo.armyGroupUid = valueErlArray.Value[5].getValueString();
                        ArmyNum = GameUtils.Str2Int(valueErlArray.Value[6].getValueString());
                    }
                // Pushed to MapModel only after the cross-server fields are set.
                MapModel.Inst.UpdataMapArmyData(mapArmyData);
            }
                    break;
		case MapInfoType.resource2:
			{
                // resource2 tuple layout: 0 owner uid, 1 garrison army sid, 2 nickname, 3 country
                // code, 4 army group uid, 5 army group name. OwnerInfo is rebuilt on every parse.
                spriteId = GameUtils.Str2Int(infoArr.Value[num++].getValueString());
                ErlArray tupe = infoArr.Value[num++] as ErlArray;
				OwnerInfo = new OtherPlayerInfoData ();
                OwnerInfo.uid = tupe.Value[0].getValueString();
				int mTempArmySid = GameUtils.Str2Int (tupe.Value [1].getValueString ());
				// A sid above zero creates a Collect_Def army whose start and end times are -1.
				// With sid 0 or less, armyData keeps whatever it held before.
				if (mTempArmySid > 0) { // 有驻防
					MapArmyData mapArmyData = new MapArmyData ();
                    mapArmyData.userUid = tupe.Value[0].getValueString();
					mapArmyData.armySid = mTempArmySid;
                    mapArmyData.startTime = -1;
					mapArmyData.endTime = -1;
					mapArmyData.endPos = new Vector2 (this.u, this.v);
					mapArmyData.ServerState = FormationServerState.Collect_Def;
					mapArmyData.endPosype = Type;
					mapArmyData.endPosInfo = spriteId;
					armyData = mapArmyData;
					MapModel.Inst.UpdataMapArmyData (mapArmyData);
				}
                OwnerInfo.Nickname = tupe.Value[2].getValueString();
                OwnerInfo.Country = (PlayerCountry)GameUtils.Str2Int(tupe.Value[3].getValueString());
                OwnerInfo.armyGroupUid = tupe.Value[4].getValueString();
                OwnerInfo.armyGroupName = tupe.Value[5].getValueString();
                // When the owner is me, the parsed object is replaced by PlayerModel's own info,
                // so the nickname and group fields just parsed are discarded.
                if (OwnerInfo.IsMe)
                {
                    OwnerInfo = PlayerModel.Inst.GetPlayerInfoData();
                }
            }
                    break;
		}
	}


    /// <summary>
    /// Chooses menu actions from Config.type: 0 branches on armyData, 1 on OwnerInfo, and 2 on
    /// OwnerInfo's army group. Any other value returns an empty list.
    /// </summary>
    public override List<PlayerMapFunc> GetTileFuncList(int _u, int _v)
    {
        List<PlayerMapFunc> funcList = new List<PlayerMapFunc>();
        int resType = this.Config.type;
        switch (resType)
        {
            case 0:
                funcList.Add(PlayerMapFunc.ChaKan);
                // ChaKan always comes first. My own army adds CaiJiZhaoHui; an army that is
                // neither mine nor a friend's adds ZhengCha and GongDaZiYuan; a friend's army gets
                // ChaKan only. armyData must be non-null here.
                if (this.armyData.IsMineArmy)
                {
                    funcList.Add(PlayerMapFunc.CaiJiZhaoHui);
                }
                else if(!this.armyData.IsFriendArmy)
                {

                    funcList.Add(PlayerMapFunc.ZhengCha);
                    funcList.Add(PlayerMapFunc.GongDaZiYuan);
                }
                break;
            case 1:
                // The owner gets FangQiZiYuanDian, plus ZhaoHuiZiYuanDian if a Collect_Def
                // garrison is already dispatched at this position, otherwise ZhuShouZiYuanDian. A
                // non-friend gets GongJiZiYuanDian, and a friend gets nothing.
                if (OwnerInfo.IsMe)
                {
                    funcList.Add(PlayerMapFunc.FangQiZiYuanDian);
                    if (MapFuncMenuManage.Inst.IsAarrisonDispatched(this.GetPosInt.ToString(), FormationState.Collect_Def))
                    {
                        funcList.Add(PlayerMapFunc.ZhaoHuiZiYuanDian);
                    }
                    else
                    {
                        funcList.Add(PlayerMapFunc.ZhuShouZiYuanDian);
                    }
                }
                else if (!OwnerInfo.IsFriend)
                {
                    funcList.Add(PlayerMapFunc.GongJiZiYuanDian);
                }
                break;
            case 2:
                funcList.Add(PlayerMapFunc.Check_KuaFuZiYuanC);
                // Tiles of my own group offer recall when a Collect army is dispatched here and
                // collect otherwise. Other groups get attack. OwnerInfo must be non-null here.
                if (OwnerInfo.armyGroupUid == SociatySystemModel.Inst.GetMySociatyUid())
                {
                    if (MapFuncMenuManage.Inst.IsAarrisonDispatched(this.GetPosInt.ToString(), FormationState.Collect))
                    {
                        funcList.Add(PlayerMapFunc.CaiJiZhaoHui);
                    }
                    else
                    {
                        funcList.Add(PlayerMapFunc.CaiJi_KuaFuZiYuanC);
                    }
                }
                else
                {
                    funcList.Add(PlayerMapFunc.GongZhan_KuaFuZiYuanC);
                }
                break;
            default:
                break;
        }
        return funcList;
    }

    public override string GetMapTileFuncIcon(PlayerMapFunc type)
    {
        // Fallback icon for unknown actions, which also log a warning in the default branch.
        string result = "MapView_Collect";
        switch (type)
        {

            case PlayerMapFunc.ChaKan:
                result = "MapView_Check";
                break;
            case PlayerMapFunc.CaiJiZhaoHui:
                result = "MapView_Retreat";//撤退
                break;
            case PlayerMapFunc.ZhengCha:
                result = "MapView_SpyOn";
                break;
            case PlayerMapFunc.GongDaZiYuan:
            case PlayerMapFunc.GongJiZiYuanDian:
            case PlayerMapFunc.GongZhan_KuaFuZiYuanC:
                result = "MapView_Attack";
                break;
            
            case PlayerMapFunc.FangQiZiYuanDian:
                result = "Retreat";
                break;
            case PlayerMapFunc.ZhaoHuiZiYuanDian:
                result = "MapView_Retreat";//撤离
                break;
            case PlayerMapFunc.ZhuShouZiYuanDian:
                result = "MapView_UnGarrison";
                break;
            case PlayerMapFunc.Check_KuaFuZiYuanC:
                result = "MapView_Check";//查看资源点
                break;
            case PlayerMapFunc.CaiJi_KuaFuZiYuanC:
                result = "MapView_Collect";
                break;
            default:
                Log.Warning("未定义操作Icon:" + type.ToString());
                break;
        }
        return result;
    }

    /// <summary>
    /// Runs the chosen action, mostly by opening a window whose callback sends the MapNet request.
    /// Returns false only when a check fails before any UI opens (level, army-out, resource count
    /// or ownership). Otherwise it returns true even when nothing happens, such as for an unlisted
    /// action or ZhengCha on my own army.
    /// </summary>
    public override bool UseMapTileFunction(MapTileView mapView, PlayerMapFunc type, int _u, int _v, params object[] args)
    {
        // Only u and v are set on _dataTile. Its GetPosInt is the target passed to the army-out
        // cost checks, while the requests use this tile's own GetPosInt.
        TileMapData45R _dataTile = new TileMapData45R();
        _dataTile.u = _u;
        _dataTile.v = _v;
        string funtionName = MapFuncMenuManage.Inst.GetFuncNameWithType(type);
        switch (type)
        {
            case PlayerMapFunc.ZhengCha:
                {
                    if (armyData.IsMineArmy)
                        break;
                    string strTips = Lang.get("Map_Func_Tip3", ColorTools.HandlerTextAddColor(ColorTools.Qulity_red, this.Name));
                    string playerUid = armyData.userUid;
                    string point = this.GetPosInt.ToString();
                    //计算消耗的钻石
                    string spyCost = GameUtils.GetGlobalDef(GlobalDef.SpyOnCost);
                    string[] aPs = spyCost.Split('+');
                    ResType costResType = (ResType)GameUtils.Str2Int(aPs[0]);
                    int costspyCost = GameUtils.Str2Int(aPs[1]);
                    PopViewManager.Instance.ShowPopView(strTips, funtionName, null, Lang.get("Common_Sure"), delegate (object[] obj)
                    {
                        //检查钻石是否足够
                        if (!PlayerModel.Inst.CheckCoinEnough(costResType, costspyCost, true))
                        {
                            return;
                        }
                        GameNetBase.getNet<MapNet>().SpyCity(playerUid, point, delegate (object msg)
                        {
                            PlayerModel.Inst.UseCoinResource(costResType, costspyCost);
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_Func_Tip4"));
                            MapEffectManage.Inst.ShowSpyEffect(u, v);
                            Main.Inst.GlobalEvent.DispatchEvent(eName.SpySuccess);
                        }
                    );
                    }, null, costResType, costspyCost);
                    break;
                }
            case PlayerMapFunc.ChaKan:
            case PlayerMapFunc.Check_KuaFuZiYuanC:
                {
                    System.Action ShowResInfo = delegate ()
                    {
                        ShowWindowManager.Instance.OpenUI(Def.eWindowType.MapResouresInfoWindow, this);
                    };
                    // If the tile has an army but lacks owner info or the addition list, both are
                    // fetched first and the window opens from the reply. Otherwise the window
                    // opens at once.
                    if (this.armyData != null)
                    {
                        if (this.OwnerInfo == null||this.armyData.collectAdditionList==null)
                        {
                            GameNetBase.getNet<MapNet>().GetMapResInfo(this.GetPosInt.ToString(), delegate (object msg)
                            {
                                // The reply is a parsed MapTileResourceData. Only the owner,
                                // additions, bear and collect count are copied over, and the
                                // owner's uid is set from the army's user uid before MapModel is
                                // updated.
                                MapTileResourceData data = msg as MapTileResourceData;
                                this.OwnerInfo = data.OwnerInfo;
                                this.OwnerInfo.uid = this.armyData.userUid;
                                this.armyData.collectAdditionList = data.armyData.collectAdditionList;
                                this.armyData.bear = data.armyData.bear;
                                this.armyData.collectCount = data.armyData.collectCount;
                                MapModel.Inst.UpdateTileDataMap(this);
                                ShowResInfo.Invoke();
                            }
                            );
                            break;
                        }
                    }
                    ShowResInfo.Invoke();
                    break;
                }
            case PlayerMapFunc.CaiJiZhaoHui:
                {
                    // In this mode the recall targets my first Collect army at this tile rather
                    // than armyData. resource2 tiles open the recall view without the time and
                    // award providers.
                    if (CrossBattleModel.Inst.IsInServer)
                    {
                        MapArmyData _army = MapFuncMenuManage.Inst.GetFirstMineArmyData(this.GetPosInt.ToString(), FormationState.Collect);
                        if (Type == MapInfoType.resource2)
                        {
                            FormationRecallModel.Instance.ShowRecallView(_army.armySid, new CallBack<int>(MapModel.Inst.RecallFormation_ResourceCollect));
                            break;
                        }
                        // CalcNowCollectCount runs first, and the recall view opens from its
                        // callback.
                        _army.CalcNowCollectCount(0, delegate (int num)
                        {
                            FormationRecallModel.Instance.ShowRecallView(_army.armySid, new CallBack<int>(MapModel.Inst.RecallFormation_ResourceCollect),
                                MapModel.Inst.GetResourceCollect_Time, MapModel.Inst.GetResourceCollect_Award);
                        });
                        break;
                    }
                    // Outside that mode, only my own army on this tile can be recalled.
                    if (!armyData.IsMineArmy)
                    {
                        break;
                    }
                    armyData.CalcNowCollectCount(0, delegate (int num)
                    {
                        FormationRecallModel.Instance.ShowRecallView(armyData.armySid, new CallBack<int>(MapModel.Inst.RecallFormation_ResourceCollect),
                            MapModel.Inst.GetResourceCollect_Time, MapModel.Inst.GetResourceCollect_Award);
                    });
                    break;
                }
            case PlayerMapFunc.GongDaZiYuan:
                {
                    // Blocks the attack when the resource's LvLimit is above the player's level.
                    // For example, LvLimit 20 at level 15 shows the tip and returns false.
                    int resLimitLV = TileMapData.GetResConfig(spriteId).LvLimit;
                    if (resLimitLV > PlayerModel.Inst.Lv)
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Map_ResCollect_Tip", resLimitLV));
                        return false;
                    }

                    if (!MapFuncMenuManage.Inst.CheckLocalArmyOutPvpEnough())
                    {
                        return false;
                    }
                    // Second stage, run once a formation is chosen. It checks the cross-server
                    // army-out cost, then the protection prompt, then sends ArmyToMonsterRes. On
                    // reply it closes the selector, spends the army-out cost, leaves protected
                    // state and sets the formation to March.
                    CallBack<int> CheckMineProtect = new CallBack<int>(delegate (int formationIndex)
                    {
                        FormationData data = FormationManager.Instance.FormationDic[formationIndex];
                        if (!MapFuncMenuManage.Inst.CheckCrossServerArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt,
                             data.GetSoldierInFormation(false)))
                        {
                            return;
                        }
                        // CheckMineProtect receives a check for protected state and the action to
                        // run; how the two are combined is up to MapFuncMenuManage.
                        MapFuncMenuManage.Inst.CheckMineProtect(() =>
                        {
                            return PlayerModel.Inst.CheckIsProtectedState();
                        }, () =>
                        {
                            GameNetBase.getNet<MapNet>().ArmyToMonsterRes(formationIndex, GetPosInt.ToString(), delegate (object msg)
                            {
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
                                MapFuncMenuManage.Inst.UseArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt,
         data.GetSoldierInFormation(false));
                                PlayerModel.Inst.QuiteProtectedState();
                                FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
                            });
                        });
                    });
                    // First stage. It does nothing on a DummyMap, refuses a tile that the freshest
                    // MapModel data shows as held by my own group, and then state-checks the
                    // formation before going on.
                    CallBack<int> tempInSureOccCallBack = new CallBack<int>((int formationIndex) =>
                    {
                        if (MapModel.Inst.DummyMap)
                            return;
                        MapTileResourceData mapTileResourceData = MapModel.Inst.GetMapTileData(this.GetPosInt, true) as MapTileResourceData;
                        if(mapTileResourceData!=null&&mapTileResourceData.IsMySociatyData)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Tips_CantAtkOurRes", mapTileResourceData.Name));
                            return;
                        }
                        FormationData data = FormationManager.Instance.FormationDic[formationIndex];
                        MapFuncMenuManage.Inst.ForamtionStateCheck(data, type, delegate ()
                        {
                            ResType addResType = (ResType)(int)TileMapData.GetResConfig(spriteId).output[0];
                            // When this resource's warehouse needs an overflow check and is
                            // already full, the player must confirm before the second stage runs;
                            // cancelling stops the flow.
                            if (WarehouseModel.Inst.IsNeedOverflowCheck(addResType) && WarehouseModel.Inst.IsOverflow(addResType))
                            {
                                PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Army_Tip22", Lang.get(addResType.ToString())), "",
                                "", Lang.get("Map_Army_Tip23"), Lang.get("Common_Cancel"), delegate (object[] infos)
                                {
                                    CheckMineProtect(formationIndex);
                                });
                                return;
                            }
                            CheckMineProtect(formationIndex);

                        });
                    });
                    // The selection window receives the first stage, and the second stage is
                    // called from inside it.
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectFormationWindow, true, tempInSureOccCallBack, this, mapView, funtionName, type);
                    break;
                }
            case PlayerMapFunc.GongJiZiYuanDian:
            case PlayerMapFunc.ZhuShouZiYuanDian:
                {
                    // Value sent to ArmyToRes2: 1 for attacking, 2 for garrisoning. GarrisonFunc
                    // also sends 2.
                    int _TempType = type == PlayerMapFunc.GongJiZiYuanDian ? 1 : 2;
                    if (type == PlayerMapFunc.GongJiZiYuanDian)//攻打资源点
                    {
                        var resLimit = MapResCheckModel.Inst.NowResLimit;
                        var haveresCount = MapResCheckModel.Inst.HaveRes2Count;
                        // Attack is refused once the number of resource2 tiles held reaches the
                        // limit. For example, a limit of 3 with 3 held shows the tip.
                        if (haveresCount >= resLimit)
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_ResGet_Tip", resLimit));
                            return false;
                        }
                    }
                    else if (!OwnerInfo.IsMe)
                    {
                        return false;
                    }
                    if (!MapFuncMenuManage.Inst.CheckLocalArmyOutPvpEnough())
                    {
                        return false;
                    }
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectFormationWindow, true, new CallBack<int>(delegate (int formationIndex)
                    {
                        FormationData data = FormationManager.Instance.FormationDic[formationIndex];
                        // Only idle formations may be sent; any other state shows the state tip
                        // instead.
                        if (data.CurrentState != FormationState.Idle)
                        {
                            FormationManager.Instance.ShowFormationStateTip(data);
                            return;
                        }
                        if (!MapFuncMenuManage.Inst.CheckCrossServerArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt,
                             data.GetSoldierInFormation(false)))
                        {
                            return;
                        }
                        // Sending against someone else's resource2 while protected asks for
                        // confirmation first. Both paths send the same request and run the same
                        // reply steps.
                        if (this.Type == MapInfoType.resource2 && !this.OwnerInfo.IsMe && PlayerModel.Inst.CheckIsProtectedState())
                        {
                            PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Army_Tip1"), "", "", delegate (object[] infos)
                            {
                                GameNetBase.getNet<MapNet>().ArmyToRes2(formationIndex, GetPosInt.ToString(), _TempType, delegate (object msg)
                                {
                                    Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
                                    MapFuncMenuManage.Inst.UseArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt,
           data.GetSoldierInFormation(false));
                                    FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
                                });
                            });
                            return;
                        }
                        GameNetBase.getNet<MapNet>().ArmyToRes2(formationIndex, GetPosInt.ToString(), _TempType, delegate (object msg)
                        {
                            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
                            MapFuncMenuManage.Inst.UseArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt,
           data.GetSoldierInFormation(false));
                            FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
                        });
                    }), this, mapView, MapFuncMenuManage.Inst.GetFuncNameWithType(type));
                    break;
                }
            case PlayerMapFunc.FangQiZiYuanDian:
                {
                    if (!OwnerInfo.IsMe)
                    {
                        return false;
                    }
                    // Ownership is checked twice: through OwnerInfo before the popup and through
                    // MapResCheckModel after the player confirms.
                    PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Army_Tip16"), "", "", delegate (object[] objs)
                    {
                        if (!MapResCheckModel.Inst.IsMineMapRes(this.GetPosInt))
                        {
                            PopViewManager.Instance.ShowFloatView(Lang.get("Map_Res_NotMine"));
                            return;
                        }
                        // On reply, a sound plays and the tile is removed from MapResCheckModel's
                        // list of held resources.
                        GameNetBase.getNet<MapNet>().GiveUpMapRes2(GetPosInt.ToString(), delegate (object msg)
                        {
                            GameAudioManager.Inst.PlaySoundWithConfigID(94);
                            MapResCheckModel.Inst.RemoveMapRes(GetPosInt.ToString());
                        });
                    });
                    break;
                }



            case PlayerMapFunc.ZhaoHuiZiYuanDian:
                {

                    // Does nothing unless a Collect_Def garrison is dispatched here. Otherwise it
                    // recalls armyData's army, passing the time and award providers only for
                    // non-resource2 tiles.
                    if (!MapFuncMenuManage.Inst.IsAarrisonDispatched(this.GetPosInt.ToString(), FormationState.Collect_Def))
                    {
                        break;
                    }
                    if (Type == MapInfoType.resource2)
                    {
                        FormationRecallModel.Instance.ShowRecallView(armyData.armySid, new CallBack<int>(MapModel.Inst.RecallFormation_Resource2Collect));
                    }
                    else
                    {
                        FormationRecallModel.Instance.ShowRecallView(armyData.armySid, new CallBack<int>(MapModel.Inst.RecallFormation_Resource2Collect),
                            MapModel.Inst.GetResourceCollect_Time, MapModel.Inst.GetResourceCollect_Award);
                    }
                }
                break;
            case PlayerMapFunc.ChaKanZiYuanDian:
                {
                    // Moves the map view to this tile using the menu-opening jump type.
                    MapViewController.JumpMapPoint(u, v, MapJumpType.OpenMenu);
                    break;
                }
            case PlayerMapFunc.GongZhan_KuaFuZiYuanC:
            case PlayerMapFunc.CaiJi_KuaFuZiYuanC:
                {
                    // Cross-server collect and attack share one flow: formation state check,
                    // army-out cost check, then ArmyToMonsterRes. This flow has no level, overflow
                    // or protection checks.
                    CallBack<int> tempInSureOccCallBack = new CallBack<int>(delegate (int formationIndex)
                    {
                        FormationData data = FormationManager.Instance.FormationDic[formationIndex];
                        MapFuncMenuManage.Inst.ForamtionStateCheck(data, type, delegate ()
                        {
                            if (!MapFuncMenuManage.Inst.CheckCrossServerArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt,
                                 data.GetSoldierInFormation(false)))
                            {
                                return;
                            }
                            GameNetBase.getNet<MapNet>().ArmyToMonsterRes(formationIndex, GetPosInt.ToString(), delegate (object msg)
                            {
                                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
                                MapFuncMenuManage.Inst.UseArmyOutCost(MapModel.Inst.MyCityPosInt, _dataTile.GetPosInt,
                                 data.GetSoldierInFormation(false));
                                FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
                            });
                        });
                    });
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectFormationWindow, true, tempInSureOccCallBack, this, mapView, funtionName, type);
                    break;
                }
        }

        return true;
    }


    public override bool IsMySociatyData
    {
        get
        {
            // Returns false when the player has no group or OwnerInfo is null. Otherwise it is
            // true only when the owner's army group uid equals mine.
            if (!SociatySystemModel.Inst.HasSociaty())
            {
                return false;
            }
            if (OwnerInfo == null)
            {
                return false;
            }
            return OwnerInfo.armyGroupUid == SociatySystemModel.Inst.GetMySociatyUid();
        }
    }

    /// <summary>
    /// Defender entries; InitNpcFormationInfoData replaces this list with a single NPC entry.
    /// </summary>
    public List<MapFormationInfoData> mapDefArmyDataList=new List<MapFormationInfoData>();


    /// <summary>
    /// 宗门领地多人驻防
    /// </summary>
    public int ArmyNum { get; set; }
    public int SimglePageNum { get; set; }


    ///驻守宗门
    public void GarrisonFunc()
    {
        // Same flow as ZhuShouZiYuanDian in UseMapTileFunction, with these differences: it skips
        // the OwnerInfo.IsMe check, always sends type 2, uses this tile's GetPosInt as the cost
        // target, and opens against MapFuncMenuManage's mapView2.
        if (!MapFuncMenuManage.Inst.CheckLocalArmyOutPvpEnough())
        {
            return;
        }
        ShowWindowManager.Instance.OpenUI(Def.eWindowType.SelectFormationWindow, true, new CallBack<int>(delegate (int formationIndex)
        {
            FormationData data = FormationManager.Instance.FormationDic[formationIndex];
            if (data.CurrentState != FormationState.Idle)
            {
                FormationManager.Instance.ShowFormationStateTip(data);
                return;
            }
            if (!MapFuncMenuManage.Inst.CheckCrossServerArmyOutCost(MapModel.Inst.MyCityPosInt, GetPosInt,
                 data.GetSoldierInFormation(false)))
            {
                return;
            }
            if (this.Type == MapInfoType.resource2 && !this.OwnerInfo.IsMe && PlayerModel.Inst.CheckIsProtectedState())
            {
                PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Army_Tip1"), "", "", delegate (object[] infos)
                {
                    GameNetBase.getNet<MapNet>().ArmyToRes2(formationIndex, GetPosInt.ToString(), 2, delegate (object msg)
                    {
                        Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
                        MapFuncMenuManage.Inst.UseArmyOutCost(MapModel.Inst.MyCityPosInt, GetPosInt,
       data.GetSoldierInFormation(false));
                        FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
                    });
                });
                return;
            }
            GameNetBase.getNet<MapNet>().ArmyToRes2(formationIndex, GetPosInt.ToString(), 2, delegate (object msg)
            {
                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.CloseSelectFormation);
                MapFuncMenuManage.Inst.UseArmyOutCost(MapModel.Inst.MyCityPosInt, GetPosInt,
       data.GetSoldierInFormation(false));
                FormationManager.Instance.FormationDic[formationIndex].UpdateState(FormationState.March);
            });
        }), this, MapFuncMenuManage.Inst.mapView2,
            MapFuncMenuManage.Inst.GetFuncNameWithType(PlayerMapFunc.ZhuShouZiYuanDian));
    }
    /// <summary>
    /// 撤离宗门
    /// </summary>
    public void RemovalFunc()
    {
        // Unlike ZhaoHuiZiYuanDian, which recalls only armyData, this gathers every army of mine
        // in Collect_Def on this tile and passes all their sids to one recall view.
        if (!MapFuncMenuManage.Inst.IsAarrisonDispatched(this.GetPosInt.ToString(), FormationState.Collect_Def))
        {
            return;
        }
        List<MapArmyData> mapArmyDataList = MapFuncMenuManage.Inst.GetMineArmyData(this.GetPosInt.ToString(), FormationState.Collect_Def);

        List<int> armyList = new List<int>();
        for (int i = 0; i < mapArmyDataList.Count; i++)
        {
            armyList.Add(mapArmyDataList[i].armySid);
        }

        if (Type == MapInfoType.resource2)
        {
            FormationRecallModel.Instance.ShowRecallView(armyList, new CallBack<int>(MapModel.Inst.RecallFormation_Resource2Collect));
        }
        else
        {
            FormationRecallModel.Instance.ShowRecallView(armyList, new CallBack<int>(MapModel.Inst.RecallFormation_Resource2Collect),
                MapModel.Inst.GetResourceCollect_Time, MapModel.Inst.GetResourceCollect_Award);
        }
    }
    /// <summary>
    /// 放弃宗门
    /// </summary>
    public void GiveUpFunc()
    {
        // Same as FangQiZiYuanDian but without the OwnerInfo.IsMe pre-check, so only
        // MapResCheckModel's ownership check after confirm guards the request.
        PopViewManager.Instance.ShowConfirmView(Lang.get("Map_Army_Tip16"), "", "", delegate (object[] objs)
        {
            if (!MapResCheckModel.Inst.IsMineMapRes(this.GetPosInt))
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Map_Res_NotMine"));
                return;
            }
            GameNetBase.getNet<MapNet>().GiveUpMapRes2(GetPosInt.ToString(), delegate (object msg)
            {
                GameAudioManager.Inst.PlaySoundWithConfigID(94);
                MapResCheckModel.Inst.RemoveMapRes(GetPosInt.ToString());
            });
        });
    }

    /// <summary>
    ///  宗门领地多人驻防
    ///  默认城池数据
    /// </summary>
    public void InitNpcFormationInfoData()
    {
        // Only for resource2 tiles. It resets the defender list to one NPC entry whose name comes
        // from the config level and name and whose MaxPower is RecommendSoliderNum. It also sets
        // ArmyNum to 1.
        if (this.Type != MapInfoType.resource2)
        {
            return;
        }
        mapDefArmyDataList = new List<MapFormationInfoData>();
        ArmyNum = 1;
        MapFormationInfoData mapFormationInfoData = new MapFormationInfoData();
        mapFormationInfoData.RoleName = Lang.get("Map_Res_Def", Lang.get("Map_Res_Npc", this.Config.Lv, this.Config.name));
        mapFormationInfoData.MaxPower = this.Config.RecommendSoliderNum;
        mapDefArmyDataList.Add(mapFormationInfoData);

        // An empty OwnerInfo is created so that code reading its fields, such as GetTileFuncList,
        // does not hit null.
        if (OwnerInfo == null)
        {
            OwnerInfo = new OtherPlayerInfoData();
        }
    }
}
